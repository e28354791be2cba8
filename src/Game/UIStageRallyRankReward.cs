/*
 * Shows the player's stage-rally finishing rank and the reward for it in a popup. _onAwake finds
 * the child widgets by path and wires the OK button to hide. init then calls SetComponent, which
 * reads "rank" and "reward" from the window parameters. Ranks 1 to 3 get their own crown and car
 * sprites, and any other rank gets a fallback car with no crown. It then shows the first reward's
 * item icon and amount. SetComponent uses the widgets found in _onAwake, so it depends on _onAwake
 * having run first.
 */
using UnityEngine;
using Evrera;
using System;

namespace Game
{
	public class UIStageRallyRankReward : MonoWindow
	{
		/// <summary>
		/// The crown sprites map to ranks 1, 2 and 3 in order. The car sprites below cover ranks 1
		/// to 3, plus a fourth one used for every other rank.
		/// </summary>
		static string STR_CROWN1 = "ic_crown_02";
		static string STR_CROWN2 = "ic_crown_03";
		static string STR_CROWN3 = "ic_crown_04";
		static string STR_CAR1 = "im_car_01";
		static string STR_CAR2 = "im_car_02";
		static string STR_CAR3 = "im_car_03";
		static string STR_CAR4 = "im_car_04";

		//보상 닫기 버튼
		private ButtonForNGUI _btnClose;

		private UISprite _sprCrown;
		private UISprite _sprCar;

		private UISprite sprReward;
		private UILabel labelRewardAmount;
		private UILabel labelRanking;

		private UIPanel carUI;
		private GameObject _spine;

		private int nMyRanking;
		/// <summary>
		/// Only element 0 is ever read. The as cast turns a "reward" value of any other type into
		/// null.
		/// </summary>
		private Api.STGoodsList[] stageRallyReward;

		protected override void _onAwake()
		{
			base._onAwake ();

			_btnClose = Finder.findChild<ButtonForNGUI>(transform, "btnOk");

			labelRanking = Finder.findChild<UILabel>(transform, "RankLabel");
			_sprCrown = Finder.findChild<UISprite>(transform, "iconCrown");
			_sprCar = Finder.findChild<UISprite>(transform, "imCar/imCar");

			carUI = Finder.findChild<UIPanel>(transform, "imCar");

			sprReward = Finder.findChild<UISprite>(transform, "itemReward");
			labelRewardAmount = Finder.findChild<UILabel>(transform, "itemReward/Label");

			_spine = Finder.findChild(transform, "Item_Char").gameObject;

			_btnClose.onMouseClick = _onClickCloseBtn;
		}

		public override void init ()
		{
			base.init ();

			SetComponent ();

			_initialized = true;
		}

		private void SetComponent()
		{
			// UIPanel보다 그리는 순서가 앞에 있다면 캐릭터가 앞으로 나오기때문에 임시방편. 스파인 바뀌면 ㄴㄴ..
			carUI.sortingOrder = this.gameObject.GetComponent<UIPanel>().sortingOrder + 3;
			// The car panel is drawn 3 steps above this window's panel and the spine character 2
			// steps above it, so the car stays in front of the character.
			_spine.GetComponent<MeshRenderer>().sortingOrder = this.gameObject.GetComponent<UIPanel>().sortingOrder + 2;

			Character.AvatarSystem.instance.equipMyCharacterParts(this._spine, null, "idle", true, 1.0f);

			// Convert.ToInt32 returns 0 for a null value, which falls into the else branch below.
			// A non-numeric string throws.
			nMyRanking = Convert.ToInt32(param["rank"]);

			stageRallyReward = param["reward"] as Api.STGoodsList[];

			labelRanking.text = string.Format("{0}위", nMyRanking);

			if (nMyRanking == 1)
			{
				_sprCrown.gameObject.SetActive(true);
				_sprCrown.spriteName = STR_CROWN1;
				_sprCar.spriteName = STR_CAR1;
			}
			else if (nMyRanking == 2)
			{
				_sprCrown.gameObject.SetActive(true);
				_sprCrown.spriteName = STR_CROWN2;
				_sprCar.spriteName = STR_CAR2;
			}
			else if (nMyRanking == 3)
			{
				_sprCrown.gameObject.SetActive(true);
				_sprCrown.spriteName = STR_CROWN3;
				_sprCar.spriteName = STR_CAR3;
			}
			else
			{
				// Any rank outside 1 to 3, including 0 or a negative value, hides the crown and
				// uses the generic car.
				_sprCrown.gameObject.SetActive(false);
				_sprCar.spriteName = STR_CAR4;
			}

			// The item table row for the first reward's goods type supplies the icon name. An
			// amount of 50 is shown as "x50".
			MCsvItem m = ProductInspector.instance.findItemRow(stageRallyReward[0].goodsType);
			sprReward.spriteName = string.Format("{0}", m.imgcode);
			labelRewardAmount.text = string.Format("x{0}", (stageRallyReward[0].amount));
		}

		private void _onClickCloseBtn(MouseEvent2D evt)
		{
			hide();
		}

	}
}
