/*
 * Sets up the scene in a coroutine. It starts the background music and instantiates the everyday
 * prefab at unit scale and origin. After one yield it opens the UIEveryday window without dimming
 * and hides the preloader.
 */
using UnityEngine;
using System.Collections;
using Evrera;

namespace Game
{
	public class SceneEveryday : MonoBehaviour {
		
		public IEnumerator Start() {
			SoundManager.instance.play ("bgm_world_3", 0f, 1, 1f, -1f);
			GameObject go = AssetBundleManager.instance.loadFromFile<GameObject>("battleworld/pref_everyday");
			GameObject lobby = GameObject.Instantiate(go) as GameObject;
			
			lobby.transform.localScale = Vector3.one;
			lobby.transform.localPosition = Vector3.zero;

			// Nothing below runs until the coroutine resumes after this yield.
			yield return 0.5f;

			WindowParam prm = new WindowParam();
			prm.aniType = WindowAniType.NONE;
			prm["isUseDimned"] = false;
			WindowsManager.instance.show<UIEveryday>("storyworld/ui_everyday", prm, true, true);
			PreLoader.instance.hide();
		}
	}
}
