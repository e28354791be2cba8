/*
 * On wake, instantiates the in-game puzzle prefab and makes sure the instance has ScenePuzzle and
 * SocketPassage components. Components already on the prefab are reused and only missing ones are
 * added. It then sets ButtonForNGUI.globalEnable.
 */
using UnityEngine;
using Evrera;

namespace Game
{
	public class ScenePuzzleInter : MonoBehaviour {
		
		#region 코루틴 인텐션
		
		public void Awake() {
			GameObject go = AssetBundleManager.instance.loadFromFile<GameObject> ("ingame/pref_ingamePuzzle");
			GameObject comp = GameObject.Instantiate (go) as GameObject;
			ScenePuzzle p = comp.GetComponent<ScenePuzzle> ();
			if (p == null)
				p = comp.AddComponent<ScenePuzzle> ();
			p.transform.localScale = Vector3.one;
			p.transform.localPosition = Vector3.zero;
			SocketPassage socket= comp.GetComponent<SocketPassage>();
			if(socket == null)
				socket = comp.AddComponent<SocketPassage>();
			ButtonForNGUI.globalEnable = true;
		}
		
		#endregion
	}
}
