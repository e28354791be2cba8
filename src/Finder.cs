/*
 * Looks up objects and components by name in the scene or under a transform, adding the component
 * when the object exists but lacks it. It also loads Unity resources, including single sprites
 * taken from a sheet, and textures from the local asset folder.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// Finder
/// 컴포넌트,자식 오브젝트,오브젝트등을 찾는다 스크립트에서는 반드시 이 클래스를 통해 레퍼런스를 얻는다.
/// </summary>
public class Finder {

	// 이름을 통해서 계층구조로 찾기
	public static T find<T>( string name ) {
		GameObject go = GameObject.Find(name);

		if (null == go) {
			// Convert.ChangeType(null, ...) yields null for a reference type.
			return (T)(System.Convert.ChangeType(null, typeof(T)));
		}

		if (null == go.GetComponent<T>()) {
			go.AddComponent(typeof(T));
		}

		return go.GetComponent<T>();
	}
	public static GameObject find( string name ) {
		return GameObject.Find(name);
	}

	// 리소스를 찾는다
	public static T loadInternalResource<T>(string sPath) {
		string directory = Path.GetDirectoryName(sPath);
		string filename = Path.GetFileName(sPath);

		// Sprites are found by loading every sprite in the folder and matching the last path part
		// against each sprite's name.
		if(typeof(T) == typeof(Sprite)) {
			Sprite[] arr = Resources.LoadAll<Sprite>(directory);
			for(int i = 0; i < arr.Length; ++i) {
				if(arr[i].name == filename)
					return (T)(System.Convert.ChangeType(arr[i], typeof(T)));
			}
		} else {
			return (T)(System.Convert.ChangeType( Resources.Load(sPath), typeof(T)));
		}

		return (T)(System.Convert.ChangeType(null, typeof(T)));
	}




	public static Texture2D loadExternalTexture2D(string sFileName)
	{
		// Reads from the local asset folder; the 1x1 texture is resized by LoadImage to the
		// decoded image.
		byte[] bytes = System.IO.File.ReadAllBytes(FilePath.localAssetPath+sFileName);

		Texture2D tex = new Texture2D(1,1);
		tex.LoadImage(bytes);

		return tex;
	}


	
	//trans의 부모계층 중 카메라가 있으면 찾는다.
	public static Camera findHostCamera( Transform trans ){

		Transform trans2 = trans;
		Camera retVal = null;
		// The walk starts at trans itself, so a camera on the object is returned before any
		// parent.
		for(;null != trans2 ; trans2 = trans2.parent ){
			retVal = trans2.GetComponent<Camera>();

			if(null != retVal){return retVal;}
		}
		
		return null;
	}

	// 차일드 찾기
	public static T findChild<T>( GameObject go, string name ) {
		return findChild<T>(go.transform, name);
	}
	public static T findChild<T>( Transform t, string name ) {
		Transform target = t.Find(name);

		if(null == target) {
			return (T)(System.Convert.ChangeType(null, typeof(T)));
		}

		if( null == target.GetComponent<T>() ) {
			target.gameObject.AddComponent(typeof(T));
		}

		return target.GetComponent<T>();
	}
	public static Transform findChild(Transform t, string name) {
		return t.Find(name);
	}
}
