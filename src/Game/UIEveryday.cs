/*
 * Lists up to four daily world modes as buttons, each with its open state, countdown, first prize
 * and play count. init wires the close button, passes the sale item codes to the inventory and
 * starts _generateBtns, which clones a template button four times and then requests
 * "world/everyday". The response sets up the buttons and starts a countdown that ticks once a
 * second. A click is routed by the button's mode type: it changes scene, checks the play limit, or
 * opens the bingo flow (entry dialog, coin check, competition start), which fills the shared PVP
 * join data. hide is overridden to change to the story world scene instead of closing the window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Evrera;
using Evrera.Net;
using Api;
using System;

namespace Game
{
	public class UIEveryday : MonoWindow
	{
		/// <summary>
		/// A button component added at runtime to each clone. Most of its properties are write-only
		/// setters that update its child widgets.
		/// </summary>
		private class BtnEveryDay : ButtonForNGUI
		{
			private bool _open;

			private UILabel _txtOpenEnd;

			private UILabel _txtRemainTime;

			private UILabel _txtTitle;

			private UILabel _txtAmount;

			private UILabel _txtCount;

			private TimeSpan _timeSpan;

			private string _type;

			private UISprite _sprite;

			private UITexture _prizeTexture;

			/// <summary>
			/// One color per mode type; a type's enum value minus one selects its color.
			/// </summary>
			private Color[] _colors = {
				new Color(26.0f/255, 131.0f/255, 36.0f/255, 1),
				new Color(161.0f/255, 83.0f/255, 20.0f/255, 1),
				new Color(13.0f/255, 95.0f/255, 122/255.0f, 1),
				new Color(117.0f/255, 50.0f/255, 152.0f/255, 1)
			};
		
			protected override void _onAwake ()
			{
				_txtOpenEnd = Finder.findChild<UILabel> (transform, "txtOpenEnd");
				_txtRemainTime = Finder.findChild<UILabel> (transform, "txtRemainTime");
				_txtTitle = Finder.findChild<UILabel> (transform, "txtTitle");
				_prizeTexture = Finder.findChild<UITexture> (transform, "prizeTexture");
				_txtAmount = Finder.findChild<UILabel> (transform, "txtAmount");
				_txtCount = Finder.findChild<UILabel> (transform, "txtCount");
				_sprite = gameObject.GetComponent<UISprite> ();

				// The template's texts and texture are cleared so clones show nothing until the
				// server data is applied.
				_prizeTexture.mainTexture = null;
				_txtAmount.text = string.Empty;
				_txtOpenEnd.text = string.Empty;
				_txtRemainTime.text = string.Empty;
				_txtCount.text = string.Empty;
			}

			public string title
			{
				set
				{
					_txtTitle.text = value;
				}
			}

			public bool available
			{
				set
				{
					if (gameObject != null)
						gameObject.SetActive (value);
				}
			}

			private void _setChangeTextActiveStyle (UILabel label, Color color)
			{
				label.color = color;
				label.effectStyle = UILabel.Effect.Outline8;
				label.effectColor = Color.white;
				label.effectDistance = new Vector2 (3, 3);
			} 

			private void _setChagneTextEnActiveStyle (UILabel label)
			{
				label.effectStyle = UILabel.Effect.None;
				label.color = Color.white;
			}
			/// <summary>
			/// Sets the title from "EVERYDAY_TITLE_" plus the type. It then checks EnumEveryType
			/// values 1 to 4 for a name equal to the type; a match picks sprite "everyday_i" and
			/// color i-1. The styling depends on open, so open must be assigned first, as
			/// _onloadWorldEveryday does. A type with no match leaves the sprite and styles
			/// unchanged.
			/// </summary>
			public string type
			{
				get { return _type; }
				set
				{
					_type = value;
					_txtTitle.text = Languages.instance.find ("EVERYDAY_TITLE_" + _type);

					Color color = Color.gray;
					for (int i = 1; i < 5; i ++)
					{
						if (((EnumEveryType)i).ToString ().Equals (_type) == false)
							continue;
						
						_sprite.spriteName = "everyday_" + i;
						if (open) {
							color = _colors [i - 1];
							_sprite.color = Color.white;
							_setChangeTextActiveStyle (_txtOpenEnd, _colors [i - 1]);
							_setChangeTextActiveStyle (_txtCount, _colors [i - 1]);
							_setChangeTextActiveStyle (_txtTitle, _colors [i - 1]);
							_setChangeTextActiveStyle (_txtRemainTime, _colors [i - 1]);
						}
						else {
							_sprite.color = Color.gray;
							_setChagneTextEnActiveStyle (_txtOpenEnd);
							_setChagneTextEnActiveStyle (_txtCount);
							_setChagneTextEnActiveStyle (_txtTitle);
							_setChagneTextEnActiveStyle (_txtRemainTime);
						}
					}
				}
			}

			/// <summary>
			/// Enables or disables the BoxCollider, so a closed mode does not respond to clicks,
			/// and switches the caption before the countdown.
			/// </summary>
			public bool open
			{
				get { return _open; }
				set
				{
					_open = value;
					gameObject.GetComponent<BoxCollider> ().enabled = _open;

					if (value)
					{
						_txtOpenEnd.text = "Ends in";
					}
					else
					{
						_txtOpenEnd.text = "Open after";
					}
				}
			}

			/// <summary>
			/// Takes milliseconds and shows days, hours and minutes, dropping seconds. For example,
			/// 90,061,000 ms shows "1d 1h 1m". A negative value clears the label.
			/// </summary>
			public long time
			{
				set
				{
					if (0 > value)
					{
						_txtRemainTime.text = string.Empty;
						return;
					}

					_timeSpan = TimeSpan.FromMilliseconds (value);

					_txtRemainTime.text = _timeSpan.Days + "d "
						+ _timeSpan.Hours + "h " + _timeSpan.Minutes + "m";
				}
			}

			public string count
			{
				set
				{
					_txtCount.text = value.ToString ();
				}
			}

			/// <summary>
			/// A non-zero character id takes precedence over goodsType. An item code missing from
			/// the item table leaves the texture unchanged, and null is ignored entirely.
			/// </summary>
			public STPrize prize
			{
				set
				{
					if (value == null)
						return;

					_txtAmount.text = "x" + value.amount;

					if (value.character != 0)
					{
						_prizeTexture.mainTexture = AssetBundleManager.instance.loadFromFile<Texture2D> ("character/character_" + (int)value.character);
					}
					else if (value.goodsType != null)
					{
						MCsvItem item = ProductInspector.instance.findItemRow (value.goodsType);
						if (item != null)
						{
							_prizeTexture.mainTexture = AssetBundleManager.instance.loadFromFile<Texture2D> ("items/" + item.imgcode);
						}
					}
				}
			}
		}

		private BtnEveryDay[] _btns;

		/// <summary>
		/// The server's mode list, kept for the count lookups and the timer.
		/// </summary>
		private STEveryDayWorld[] _list;

		/// <summary>
		/// Remaining milliseconds per list entry, decreased by the timer each second.
		/// </summary>
		private long[] _milliSecs;

		private BattleItemInventory _inven;

		public UIEveryday ()
		{
		}

		public override void init ()
		{
			base.init ();

			Finder.findChild<ButtonForNGUI> (transform, "foundation/btnClose").onMouseClick = delegate (MouseEvent2D evt) {
				hide ();	
			};

			_inven = Finder.findChild<BattleItemInventory> (transform, "itemContainer00");

			// Item codes passed to the inventory's sale list.
			string[] saleItem = { "IT0001", "IT0004", "IT0005", "IT0002" };
			_inven.SetSaleItem (saleItem);

			StartCoroutine (_generateBtns ());
		}

		public override IEnumerator threadClose ()
		{
			hide();
			yield break;
		}

		public override void hide ()
		{
			SceneChanger.instance.change (SCENE.STORYWORLD, true, false);
		}
		/// <summary>
		/// Creates one clone per frame, stacking each 180 units below the previous one. All clones
		/// start hidden until the server response decides which modes exist.
		/// </summary>
		private IEnumerator _generateBtns ()
		{
			_btns = new BtnEveryDay[4];

			var btnOrigin = Finder.findChild (transform, "btnOrigin");

			for (int i = 0; i < 4; i++)
			{
				_btns[i] = Instantiate (btnOrigin.gameObject).AddComponent<BtnEveryDay> ();
				_btns[i].transform.parent = btnOrigin.transform.parent;
				_btns[i].transform.localPosition = new Vector3 (
					btnOrigin.transform.localPosition.x,
					btnOrigin.transform.localPosition.y - (180 * i),
					btnOrigin.transform.localPosition.z);
				_btns[i].transform.localScale = Vector3.one;
				_btns [i].onMouseClick = _onClickBtn;
				_btns [i].available = false;

				yield return null;
			}

			// The template is hidden only after all clones are made, because each clone copies its
			// active state.
			btnOrigin.gameObject.SetActive (false);

			_reqWorldEveryday ();

			_initialized = true;
		}

		private void _reqWorldEveryday ()
		{
			Http http = new Http ();
			http.send ("world/everyday", "get", _onloadWorldEveryday);
		}

		/// <summary>
		/// Buttons beyond the list length are hidden. A mode with end &lt;= 0 is closed and keeps a
		/// countdown of 0. A mode whose begin has passed the server time is open and counts down to
		/// end; otherwise it is closed and counts down to begin. Each difference is taken as now
		/// minus target and made positive at the end, e.g. now 1000 and end 61000 give -60000,
		/// which becomes 60000 ms.
		/// </summary>
		private void _onloadWorldEveryday (Response res)
		{
			_list = res.result.everyDayWorlds;
			_milliSecs = new long[_list.Length];

			for (int i = 0; i < _btns.Length; i ++)
			{
				if (i > _list.Length - 1)
				{
					_btns [i].available = false;
					continue;
				}

				_btns[i].available = true;

				if (_list [i].end <= 0)
				{
					_btns [i].open = false;
				}
				else if (_list [i].begin <= res.lastUpdateDtm)
				{
					_btns [i].open = true;
					_milliSecs [i] = res.lastUpdateDtm - _list [i].end;
				}
				else
				{
					_btns [i].open = false;
					_milliSecs [i] = res.lastUpdateDtm - _list [i].begin;
				}

				_btns[i].type = _list [i].everyDayWorldType;
				// Only the first prize of each mode is shown.
				if (0 < _list [i].prizeList.Length)
				{
					_btns [i].prize = _list [i].prizeList [0];
				}

				var maxCount = _getMaxCount (_list [i].everyDayWorldType);
				var playCount = _getPlayCount (_list [i].everyDayWorldType);
				// A max count below 1, which includes -1 for a type not found, leaves the count
				// label blank. Otherwise the localized format gets the play count and max count,
				// in that order.
				if (1 > maxCount) _btns [i].count = string.Empty;
				else {
					var format = Languages.instance.find ("AVAILABLE_COUNT");
					_btns [i].count = string.Format (format,
						playCount, maxCount);
				}

				_milliSecs [i] = Math.Abs (_milliSecs [i]);
			}

			_initialized = true;
			StartCoroutine (_routineTimer ());
		}

		/// <summary>
		/// Each tick removes one second from every entry. An entry that falls below zero stops
		/// updating, so its label keeps its last text; for end &lt;= 0 the 0 becomes -1000 on the
		/// first tick, so that label stays empty. The routine starts a fresh copy of itself after
		/// waiting one second.
		/// </summary>
		private IEnumerator _routineTimer ()
		{
			for (int i = 0; i < _list.Length; i ++)
			{
				_milliSecs [i] -= 1000;

				if (0 > _milliSecs [i])
				{
					continue;
				}

				_btns [i].time = _milliSecs [i];
			}

			yield return new WaitForSeconds (1);
			StartCoroutine (_routineTimer ());
		}

		/// <summary>
		/// Returns the max count of the first entry with this type, or -1 if no entry has it.
		/// </summary>
		private int _getMaxCount (string strType)
		{
			for (int i = 0; i < _list.Length; i++)
			{
				if (_list [i].everyDayWorldType == strType)
				{
					return _list [i].maxCount;
				}
			}

			return -1;
		}

		/// <summary>
		/// Returns the play count of the first entry with this type, or -1 if no entry has it.
		/// </summary>
		private int _getPlayCount (string strType)
		{
			for (int i = 0; i < _list.Length; i++)
			{
				if (_list [i].everyDayWorldType == strType)
				{
					return _list [i].playCount;
				}
			}

			return -1;
		}

		public void _showHeartShop (BaseModel m)
		{
			// Opens the shop on its heart tab only when the closing dialog reported "ok".
			if (Convert.ToBoolean (m ["ok"]))
			{
				WindowParam wp = new WindowParam ();
				wp.aniType = WindowAniType.THREAD_DROP;
				wp ["state"] = "heart";
				WindowsManager.instance.show<UIShop2018> ("ui/ui_shop_2018", wp, true, false);
			}
		}

		private void _onClickBtn (MouseEvent2D evt)
		{
			var comp = evt.target.GetComponent<BtnEveryDay> ();

			switch (comp.type)
			{
			case "MATCH_4P":
				// The limit message is shown when play count has reached max count. An unknown
				// type gives -1 for both, which also shows the message.
				if (_getMaxCount (comp.type) <= _getPlayCount (comp.type))
				{
					WindowsManager.instance.ShowMsgDialog (
						Languages.instance.find ("NOT_ENOUGH_EVERYDAY_COUNT"),
						null,
						WindowAniType.POP);
				}
				else
				{
					SceneChanger.instance.change (SCENE.BATTLEWORLD, true, false);
				}
				break;
			case "QUEST_WORLD_A":
				SceneChanger.instance.change (SCENE.QUESTWORLD, true, false);
				break;
			case "QUEST_WORLD_B":
				SceneChanger.instance.change (SCENE.QUESTWORLD, true, false);
				break;
			case "BINGO":
				new Http ().send ("world/reward/bingo/view", "get", _onLoadWorldRewardBingoView);
				break;
			case "NONE":
				break;
			}
		}

		/// <summary>
		/// Stops with a logged error when the reward list is missing or empty, or when the entrance
		/// coin is negative, so the entry dialog never opens with incomplete data.
		/// </summary>
		private void _onLoadWorldRewardBingoView (Response res)
		{
			if (res.result.bingoRewards == null || res.result.bingoRewards.Length == 0)
			{
				MonoConsole.error ("res.result.bingoRewards cannot be null");
				return;
			}

			if (res.result.bingoEntranceCoin < 0)
			{
				MonoConsole.error ("bingoEntranceCoin cannot be less than zero");
				return;
			}

			WindowParam winParam = new WindowParam ();
			winParam ["costCoin"] = res.result.bingoEntranceCoin;
			winParam ["rewards"] = res.result.bingoRewards;
			// When the entry dialog closes, its result goes to _competitionConsumptionDialogue.
			winParam.onClose = _competitionConsumptionDialogue;
			WindowsManager.instance.dialogue<UIEnterCompetition> ("storyworld/ui_enterCompetition", winParam, true);


		}

		private void _competitionConsumptionDialogue (BaseModel m)
		{
			if (!Convert.ToBoolean (m ["ok"]))
				return;

			// The player's coins are compared with GameConfig.competitonCoin. When short, an ask
			// dialog offers the coin shop; otherwise the competition start is requested.
			if (Player.instance.m.totalCoin < GameConfig.competitonCoin)
			{
				WindowParam winParam = new WindowParam ();
				winParam ["msg"] = Languages.instance.find ("COMPETITION_JOIN_COIN_SHORTAGE");
				winParam.onClose = _competitionShortageDialogue;
				winParam.aniType = WindowAniType.THREAD_DROP;
				WindowsManager.instance.ShowMsgAskDialog (winParam);
			}
			else
			{
				APIDelegator.RequestCompetitionStart (GameConfig.competitionUserLimit, _competitionStartCallBack);
			}
		}

		/// <summary>
		/// Copies every match join token field into the shared PVP data and records the story world
		/// as the scene to return to, before the competition window opens.
		/// </summary>
		private void _competitionStartCallBack (Api.Response res)
		{
			//set to Shared
			SharedPVPJoinData.instance.joinToken.matchKey = res.result.matchJoinToken.matchKey;
			SharedPVPJoinData.instance.joinToken.uri = res.result.matchJoinToken.uri;
			SharedPVPJoinData.instance.joinToken.token = res.result.matchJoinToken.token;
			SharedPVPJoinData.instance.joinToken.key = res.result.matchJoinToken.key;
			SharedPVPJoinData.instance.joinToken.host = res.result.matchJoinToken.host;

			SharedPVPJoinData.instance.joinToken.equipItems = res.result.matchJoinToken.itemSlots;

			SharedPVPJoinData.instance.pvpMode = SharedPVPJoinData.PVPMode.COMPETITION;

			SharedIngameData.instance.scene = SCENE.STORYWORLD;

			WindowParam wp = new WindowParam ();
			wp.aniType = WindowAniType.THREAD_DROP;
			WindowsManager.instance.show<CompetitionWindow> ("ui/ui_roomCompetitionWindow", wp, true, true);
		}

		private void _competitionShortageDialogue (BaseModel m)
		{
			if (!Convert.ToBoolean (m ["ok"]))
				return;

			WindowParam wp = new WindowParam ();
			// Opens the shop on its coin tab only when the shortage dialog reported "ok".
			wp ["state"] = "coin";
			wp.aniType = WindowAniType.THREAD_DROP;
			WindowsManager.instance.show<UIShop2018> ("ui/ui_shop_2018", wp, true, true);
		}
	}
}
