/*
 * Lists the player's gift posts in a scroll view, each row with its attachments, reward icon,
 * remaining time and a Get button. _onAwake sets the cell layout and row type, hooks
 * _callFromGridItem as the row callback and requests GIFT posts from post/listbytype. The response
 * stamps every post with the local time, sorts by remainSec ascending and displays from index 0. A
 * row reports its postId when its timer runs out, when Get succeeds or when Get fails with code
 * 920. The view then removes that post, rebuilds the models and syncs, first showing a
 * notification for received gifts.
 */
using Api;
using Evrera;
using Evrera.Net;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public class PostGiftScrollview : EndlessScrollView2
	{
		private class GridItem : GridItemBase2
		{
			private UILabel _txtTitle;

			private UILabel _txtMsg;

			private UILabel _txtRewardAmount;

			private UILabel _txtRemainTime;

			private UISprite _spRewardIcon;

			private ButtonForNGUI _btnGet;

			private STPost _post;

			private UISprite _spBG;

			private Color _originBgColor;

			/// <summary>
			/// Local time the post list arrived, read from the post's setModelTime entry; the
			/// countdown measures elapsed time from it, and a post without that entry keeps the
			/// earlier value.
			/// </summary>
			private DateTime _setModelTime;

			private Coroutine _timerRoutine;

			protected override void _onAwake()
			{
				base._onAwake();
				this._txtTitle = Finder.findChild<UILabel>(base.transform, "Label_Title");
				this._txtMsg = Finder.findChild<UILabel>(base.transform, "Label_Msg");
				this._txtRewardAmount = Finder.findChild<UILabel>(base.transform, "Sprite_Reward/Label_Amount");
				this._txtRemainTime = Finder.findChild<UILabel>(base.transform, "txtRemainTime");
				this._spRewardIcon = Finder.findChild<UISprite>(base.transform, "Sprite_Reward/Sprite_Icon");
				this._btnGet = Finder.findChild<ButtonForNGUI>(base.transform, "Btn_Get");
				this._btnGet.onMouseClick = new ButtonForNGUI.__onMouseEvent(this._onClickReceive);
				this._btnGet.effect = BUTTON_EFFECT.NONE;
				UILabel uILabel = Finder.findChild<UILabel>(base.transform, "Btn_Get/Label");
				uILabel.text = Languages.instance.find("WORLD_LABEL_MAILBOX_GET");
				this._spBG = Finder.findChild<UISprite>(base.transform, "spBG");
				this._originBgColor = this._spBG.color;
			}

			protected override void _onSetModel()
			{
				this._post = (this.param as STPost);
			}

			public override void display()
			{
				this._txtTitle.text = Languages.instance.find("POST_" + this._post.reason.ToString());
				string text = string.Empty;
				// Each attachment becomes a POST_ITEM text with the item name and an amount with
				// group separators, joined by commas; two attachments give two texts with one
				// comma between, and none leaves the message empty.
				for (int i = 0; i < this._post.postAttachments.Length; i++)
				{
					STPostAttachment sTPostAttachment = this._post.postAttachments[i];
					text += Languages.instance.exchange(Languages.instance.find("POST_ITEM"), new object[]
					{
						Languages.instance.findItemName(sTPostAttachment.attachmentType),
						sTPostAttachment.amount.ToString("N0")
					});
					if (i != this._post.postAttachments.Length - 1)
					{
						text += ",";
					}
				}
				this._txtMsg.text = text;
				// Only a single attachment gets its own icon and amount; zero or several fall back
				// to ic_gift with no amount, and an item missing from the table also shows
				// ic_gift.
				if (this._post.postAttachments.Length == 1)
				{
					MCsvItem mCsvItem = ProductInspector.instance.findItemRow(this._post.postAttachments[0].attachmentType);
					if (mCsvItem != null)
					{
						this._spRewardIcon.spriteName = mCsvItem.imgcode;
					}
					else
					{
						this._spRewardIcon.spriteName = "ic_gift";
					}
					this._txtRewardAmount.text = this._post.postAttachments[0].amount.ToString();
				}
				else
				{
					this._spRewardIcon.spriteName = "ic_gift";
					this._txtRewardAmount.text = string.Empty;
				}
				// Even rows get a fixed tint, odd rows the color captured in _onAwake, so a tint
				// from an earlier display of this row object is undone.
				if (this.modelIndex % 2 == 0)
				{
					this._spBG.color = new Color(1f, 0.92156863f, 0.8f);
				}
				else
				{
					this._spBG.color = this._originBgColor;
				}
				if (this.param["setModelTime"] != null)
				{
					this._setModelTime = Convert.ToDateTime(this.param["setModelTime"]);
				}
				// Stopping the previous coroutine keeps a single countdown per row when display
				// runs again.
				if (this._timerRoutine != null)
				{
					base.StopCoroutine(this._timerRoutine);
				}
				this._timerRoutine = base.StartCoroutine(this._remainTimer());
			}

			private IEnumerator _remainTimer()
			{
				while (true)
				{
					TimeSpan diffTime = DateTime.Now - this._setModelTime;
					// Remaining seconds are remainSec minus the rounded seconds since
					// setModelTime, e.g. remainSec 3600 after 125.4 s gives 3600 - 125 = 3475; the
					// text refreshes once a minute, and at zero or below the loop ends and the row
					// removes itself.
					long remainTime = this._post.remainSec - (long)Mathf.RoundToInt((float)diffTime.TotalSeconds);
					MonoConsole.log(new object[]
					{
						"remainTimer diffTime",
						remainTime,
						this._post.remainSec,
						Mathf.RoundToInt((float)diffTime.TotalSeconds)
					});
					this._txtRemainTime.text = GlobalUtils.prettyRemainTimeInMin(remainTime);
					if (remainTime <= 0L)
					{
						break;
					}
					yield return new WaitForSeconds(60f);
				}
				this._removeMySelf();
				yield break;
			}

			private void _removeMySelf()
			{
				BaseModel baseModel = new BaseModel();
				// Only postId is sent, with no isReceive, so the view drops the post without a
				// notification.
				baseModel["postId"] = this._post.postId;
				if (this.callFromGridItem != null)
				{
					this.callFromGridItem(baseModel);
				}
			}

			private void _onClickReceive(MouseEvent2D evt)
			{
				Http http = new Http();
				http["postType"] = "GIFT";
				http["postId"] = this._post.postId;
				// Success passes the rewards and isReceive true up to the view; error code 920
				// removes the row as an expiry does, and other errors do nothing.
				http.send("post/receive", "get", new Http.__CallBack(this._onResponseReceive), new Http.__CallBack(this._onLoadErrorPostReceive));
			}

			private void _onResponseReceive(Response res)
			{
				BaseModel baseModel = new BaseModel();
				baseModel["postId"] = this._post.postId;
				baseModel["postRewards"] = res.result.postRewards;
				baseModel["isReceive"] = true;
				if (this.callFromGridItem != null)
				{
					this.callFromGridItem(baseModel);
				}
			}

			private void _onLoadErrorPostReceive(Response res)
			{
				if (res.code == 920)
				{
					this._removeMySelf();
				}
			}
		}

		private List<STPost> _postList;

		protected override void _onAwake()
		{
			base._onAwake();
			this.cellSpaceY = 130f;
			this.padding = 85f;
			this.itemType = typeof(PostGiftScrollview.GridItem);
			this.callFromGridItem = new GridItemBase2.__callback(this._callFromGridItem);
			this._reqPostboxTypeList();
		}

		private void _callFromGridItem(BaseModel m)
		{
			// A postId not in the list, such as a second callback for a post already removed, only
			// logs a warning.
			STPost post = this._postList.Find((STPost x) => x.postId == m["postId"].ToString());
			if (post == null)
			{
				MonoConsole.warnning(new object[]
				{
					"post cannot be null"
				});
				return;
			}
			// The notification names the item only for a single attachment found in the item
			// table; otherwise it uses the many-gift text or an empty name.
			if (this._isShowNotifyGet(m, post))
			{
				WindowParam windowParam = new WindowParam();
				if (post.postAttachments.Length == 1)
				{
					MCsvItem mCsvItem = ProductInspector.instance.findItemRow(post.postAttachments[0].attachmentType);
					if (mCsvItem != null)
					{
						windowParam["msg"] = string.Format(Languages.instance.find("POST_GIFT_MSG"), Languages.instance.findItemName(post.postAttachments[0].attachmentType));
					}
					else
					{
						windowParam["msg"] = string.Format(Languages.instance.find("POST_GIFT_MSG"), string.Empty);
					}
				}
				else
				{
					windowParam["msg"] = Languages.instance.find("POST_GIFT_MANY_MSG");
				}
				WindowsManager.instance.notify<UINotification>("ui/ui_notifyWindow", windowParam);
				this._checkPostRewards(m["postRewards"] as STPrize[]);
			}
			// Every callback that passes the lookup removes the post, received or expired, and the
			// shortened list is handed to setModels again before sync.
			this._postList.Remove(post);
			this.setModels(this._postList.ToArray());
			this.sync();
		}

		private bool _isShowNotifyGet(BaseModel m, STPost post)
		{
			if (post.postAttachments == null || post.postAttachments.Length == 0)
			{
				return false;
			}
			for (int i = 0; i < post.postAttachments.Length; i++)
			{
				string attachmentType = post.postAttachments[i].attachmentType;
				if (attachmentType == "IT9001" || attachmentType == "IT9002" || attachmentType == "IT9003")
				{
					return false;
				}
			}
			// The three listed attachment types suppress the notification and reward check even
			// for a received post; otherwise only an isReceive of true shows them, so expiry
			// callbacks never do.
			return m["isReceive"] != null && Convert.ToBoolean(m["isReceive"]);
		}

		private void _checkPostRewards(STPrize[] postRewards)
		{
			if (postRewards == null)
			{
				MonoConsole.error(new object[]
				{
					"postRewards cannot be null"
				});
				return;
			}
			for (int i = 0; i < postRewards.Length; i++)
			{
				// Opens the gacha result window once, for the first reward whose goodsType is
				// CH1001; break stops a second window for later matches.
				if (postRewards[i].goodsType == "CH1001")
				{
					WindowParam windowParam = new WindowParam();
					windowParam.aniType = WindowAniType.THREAD_DROP;
					windowParam["target"] = "result";
					WindowsManager.instance.show<UIGachaResult>("charactershop/ui_gachaResult", windowParam, true, true);
					break;
				}
			}
		}

		private void _reqPostboxTypeList()
		{
			Http http = new Http();
			http.addParam(new STPostType
			{
				postType = EnumPostType.GIFT.ToString()
			});
			http.send("post/listbytype", "get", new Http.__CallBack(this._onLoadPostboxTypeList));
		}

		private void _onLoadPostboxTypeList(Response res)
		{
			if (this._postList == null)
			{
				this._postList = new List<STPost>();
			}
			this._postList.Clear();
			if (res.result.posts != null)
			{
				for (int i = 0; i < res.result.posts.Length; i++)
				{
					// The arrival time is written into each post model so rows can read it through
					// param as setModelTime.
					res.result.posts[i]["setModelTime"] = DateTime.Now;
					this._postList.Add(res.result.posts[i]);
				}
			}
			// Ascending remainSec puts the posts that expire soonest first.
			this._postList.Sort((STPost x, STPost y) => x.remainSec.CompareTo(y.remainSec));
			this.setModels(this._postList.ToArray());
			this.display(0);
		}
	}
}
