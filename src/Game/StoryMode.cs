using UnityEngine;
using Evrera;
using Evrera.Net;
using ConstDefine;

namespace Game
{
	/// <summary>
	/// The story world. It asks the server for the stages open to the player, then builds the world
	/// menu from the story mode UI, shows the player's goods and plays the world's music. Touch
	/// stays off until the world is built.
	/// </summary>
	public class StoryMode : MonoBehaviour
	{
		private const string BGM = "bgm_0";
		private const string MENU_PATH = "ui/camera/worldMapMenu";

		private StoryWorldMenu _menu;

		public void Awake()
		{
			TouchConfig.enable = false;
			new Http().send("world/stages", "get", _onLoadStageData);
		}

		/// <summary>
		/// The active stage is held to the highest stage the server makes available.
		/// </summary>
		private void _onLoadStageData(Api.Response res)
		{
			if (null != Player.instance.m && Player.instance.m.activeStage > res.result.availableMaxStage)
			{
				Player.instance.m.activeStage = res.result.availableMaxStage;
			}
			GameConfig.maxWorldNums = res.result.availableMaxStage / 15;
			if (null != res.result.clearGrades)
			{
				Player.instance.clearGrades = res.result.clearGrades;
			}
			StageIcons.stageClearRewards = res.result.stageClearRewards;

			_generateMenu();
		}

		private void _generateMenu()
		{
			GameObject prefMenu = Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>(AliasDefine.uiStoryModeNames)) as GameObject;
			prefMenu.transform.localPosition = Vector3.zero;
			prefMenu.transform.localScale = Vector3.one;

			_menu = Finder.findChild<StoryWorldMenu>(prefMenu.transform, MENU_PATH);
			_menu._storymode = this;

			UserStatusUI.load();
			SoundManager.instance.play(BGM);
			PreLoader.instance.hide();

			TouchConfig.enable = true;

			// Back from the battle of the battle tutorial, the character shop tutorial follows.
			if (TutorialManager.instance.GetCurrentPlayingTutorial() == TutorialStep.CHARACTERSHOP)
			{
				startUICharacterShop();
			}
		}

		/// <summary>
		/// Shows the battle tutorial, after which the battle world opens. False when the tutorial is
		/// already done.
		/// </summary>
		public bool startBattleTutorial()
		{
			if (TutorialManager.instance.isComplete(TutorialStep.BATTLE))
			{
				return false;
			}

			TutorialManager.instance.StartTutorialStep(TutorialStep.BATTLE);
			TutorialManager.instance.tutorial(TutorialStep.BATTLE, _onCloseBattleTutorial);
			return true;
		}

		/// <summary>
		/// Opens the character shop. False before the menu is built.
		/// </summary>
		public bool startUICharacterShop()
		{
			if (null == _menu)
			{
				return false;
			}

			_menu.showUICharacterShop();
			return true;
		}

		/// <summary>
		/// While a menu of the world is open the world itself takes no touch.
		/// </summary>
		public void Modedisable()
		{
			MonoTouch.instance.enable = false;
		}

		public void ModeEnable()
		{
			MonoTouch.instance.enable = true;
		}

		private void _onCloseBattleTutorial(BaseModel m)
		{
			_menu.changeMenu(StoryWorldMenu.EnumMenu.BATTLEWORLD);
		}
	}
}
