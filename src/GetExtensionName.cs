using UnityEngine;

public class GetExtensionName{
	//파일명에서 확장자를 얻어온다.
	public static string get_extention_name(string name){
		char []seperator = {'.'};
		string[] s = name.Split(seperator);
		if(0 == s.Length) {
			return null;
		}
		// A name without a dot returns the whole name: "readme" gives "readme", and "a.tar.gz"
		// gives "gz".
		return s[s.Length-1]; // 파일 이름의 마지막이 확장자
	}
}
