/*
 * When the scene object wakes, loads the quest world prefab from the asset bundle and instantiates
 * it. It then attaches a QuestWorld component and resets the instance to unit scale at the local
 * origin.
 */
using UnityEngine;
using Game.QuestWorld;

namespace Game.QuestWorld
{
	public class SceneQuestWorld : MonoBehaviour {

		#region 코루틴 인텐션
		
		public void Awake() {
			GameObject go = AssetBundleManager.instance.loadFromFile<GameObject>("questworld/pref_questWorld2");
			QuestWorld world = GameObject.Instantiate(go).AddComponent<QuestWorld>();
			world.transform.localScale = Vector3.one;
			world.transform.localPosition = Vector3.zero;
		}
		
		#endregion
	}
}
