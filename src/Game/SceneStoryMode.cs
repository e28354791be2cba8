/*
 * On wake, initializes video ads and loads the story mode prefab from its asset bundle path. It
 * instantiates the prefab, adds a StoryMode component and resets it to unit scale at the origin.
 */
using UnityEngine;
using Evrera;

namespace Game
{
	public class SceneStoryMode : MonoBehaviour {
		
		
		#region 코루틴 인텐션
		public void Awake()
		{
            AdsMgr.Inst.InitVideoAds();

			string pref_storymode_main = "storyworld/pref_storyMode2018";
			
			GameObject go = AssetBundleManager.instance.loadFromFile<GameObject>(pref_storymode_main);
			StoryMode mode = GameObject.Instantiate(go).AddComponent<StoryMode>();
			mode.transform.localScale = Vector3.one;
			mode.transform.localPosition = Vector3.zero;
		}
		
		#endregion
	}
}
