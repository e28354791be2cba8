/*
 * Drives the battle league lobby screen. _onAwake finds the inventory, the league info panel, the
 * title label and the close button, then localizes the atlas. show starts the lobby music, enables
 * device input and opens the info panel on the normal league. Closing changes to the story world
 * scene.
 */
using Evrera;
using UnityEngine;

namespace Game
{
	public class UIBattleLeague : MonoObject
	{
		private ButtonForNGUI _btnClose;
		private BattleItemInventory _inven;
		private UIBattleLeagueInfo _info;
		private const string league_main = "league_main";
		private const string league_info = "league_info";
		private const string btnClase = "btnClose";
		public UIBattleLeague()
		{
		}

		protected override void _onAwake()
		{
			base._onAwake();
			this.initInstances();
			GameSystem.instance.localizeAtlas.ApplyLocalize();
		}

		private void initInstances()
		{
			this._inven = Finder.findChild<BattleItemInventory>(base.transform, "itemContainer00");
			this._info = Finder.findChild<UIBattleLeagueInfo>(base.transform, league_info);
			UILabel label = Finder.findChild<UILabel>(base.transform, "foundation/frame/spWindowTitle/spBg/Label_Title");
			label.text = Languages.instance.find("BATTLE_LABEL_TITLE");
			if (this._btnClose == null)
			{
				this._btnClose = Finder.findChild<ButtonForNGUI>(base.transform, "foundation/btnClose");
				this._btnClose.onMouseClick = new ButtonForNGUI.__onMouseEvent(this._onClickCloseBtn);
			}
		}

		public void show()
		{
			SoundManager.instance.play("bgm_battle_lobby", 0f, 1, 1f, -1f);
			DeviceInputManager.instance.enable = true;
			this._info.Show(MatchLeagueType.NORMAL);
		}

		public void hide()
		{
			// hide does not close this object; it leaves by changing scene, and the close button
			// triggers the same path.
			SceneChanger.instance.change(SCENE.STORYWORLD, true, false);
		}

		private void _onClickCloseBtn(MouseEvent2D evt)
		{
			this.hide();
		}
	}
}
