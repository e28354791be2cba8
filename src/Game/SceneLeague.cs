using UnityEngine;

namespace Game
{
	/// <summary>
	/// Scene of the battle league lobby. The lobby is the same asset that the league info popup
	/// returns to; closing it changes the scene back to the story world.
	/// </summary>
	public class SceneLeague : MonoBehaviour {

		public void Start() {
			GameObject go = AssetBundleManager.instance.loadFromFile<GameObject>("ui/ui_battleleague");
			UIBattleLeague lobby = (GameObject.Instantiate(go) as GameObject).AddComponent<UIBattleLeague>();
			lobby.transform.localScale = Vector3.one;
			lobby.transform.localPosition = Vector3.zero;
			// Instantiate names the copy "ui_battleleague(Clone)". This restores the plain name.
			lobby.name = "ui_battleleague";
			lobby.show();
			PreLoader.instance.hide();
		}
	}
}
