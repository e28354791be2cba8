/*
 * Lists heart request posts in a scroll view with the sender's name, a request text, remaining
 * time and an OK button. Setup mirrors the gift list: HEART_REQUEST posts from post/listbytype are
 * stamped with the local arrival time, sorted by remainSec ascending and shown from index 0. OK
 * sends post/receive with the post's own type, and the response opens a HEART_SENT dialog whose
 * close removes the row. A row also removes itself when its countdown reaches zero, and
 * _callFromGridItem removes any post it finds by postId whatever other keys the row sent.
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
	public class PostHeartRequestScrollview : EndlessScrollView2
	{
		private class GridItem : GridItemBase2
		{
			private UILabel _txtNick;

			private UILabel _txtMsg;

			private UILabel _txtTime;

			private UILabel _txtBtn;

			private ButtonForNGUI _btnOK;

			private UITexture _spProfile;

			private STPost _post;

			private DateTime _setModelTime;

			private Coroutine _timerRoutine;

			protected override void _onAwake()
			{
				base._onAwake();
				this.initInstances();
			}

			private void initInstances()
			{
				this._txtNick = Finder.findChild<UILabel>(base.transform, "Label_Nick");
				this._txtMsg = Finder.findChild<UILabel>(base.transform, "Label_Msg");
				this._txtTime = Finder.findChild<UILabel>(base.transform, "txtRemainTime");
				this._txtBtn = Finder.findChild<UILabel>(base.transform, "Btn_Get/Label");
				this._btnOK = Finder.findChild<ButtonForNGUI>(base.transform, "Btn_Get");
				this._btnOK.SetText("txt", Languages.instance.find("BTN_OK"));
				this._btnOK.onMouseClick = new ButtonForNGUI.__onMouseEvent(this._onClickRead);
				this._btnOK.effect = BUTTON_EFFECT.NONE;
				this._spProfile = Finder.findChild<UITexture>(base.transform, "Sprite_Reward/Texture");
			}

			public override void display()
			{
				string displayName = this._post.senderProfile.displayName;
				this._txtNick.text = displayName;
				this._txtMsg.text = string.Format(Languages.instance.find("POST_REQ"), displayName);
				this._txtBtn.text = Languages.instance.find("WORLD_LABEL_RANKING_SENT");
				if (this.param["setModelTime"] != null)
				{
					this._setModelTime = Convert.ToDateTime(this.param["setModelTime"]);
				}
				// The previous coroutine is stopped before a new one starts, so a row keeps a
				// single countdown when display runs again.
				if (this._timerRoutine != null)
				{
					base.StopCoroutine(this._timerRoutine);
				}
				this._timerRoutine = base.StartCoroutine(this._remainTimer());
			}

			protected override void _onSetModel()
			{
				this._post = (this.param as STPost);
			}

			private void _onClickRead(MouseEvent2D evt)
			{
				// The numeric postType is cast to EnumPostType so the request carries its name.
				EnumPostType postType = (EnumPostType)this._post.postType;
				Http http = new Http();
				http["postId"] = this._post.postId;
				http["postType"] = postType.ToString();
				// No error callback is passed here, unlike the gift list's receive request.
				http.send("post/receive", "get", new Http.__CallBack(this._onLoadPostReceive));
			}

			private void _onLoadPostReceive(Response res)
			{
				WindowParam windowParam = new WindowParam();
				windowParam["msg"] = string.Format(Languages.instance.find("HEART_SENT"), this._post.senderProfile.displayName);
				// The row is removed only when the player closes the HEART_SENT dialog, through
				// _delete.
				windowParam.onClose = new WindowParam.__onClose(this._delete);
				windowParam.aniType = WindowAniType.POP;
				WindowsManager.instance.ShowMsgDialog(windowParam);
			}

			private void _delete(BaseModel m)
			{
				// Writes into the dialog's own close model and passes it on; _callFromGridItem
				// never reads isDelete and removes the post by postId alone.
				m["postId"] = this._post.postId;
				m["isDelete"] = true;
				if (this.callFromGridItem != null)
				{
					this.callFromGridItem(m);
				}
			}

			private IEnumerator _remainTimer()
			{
				while (true)
				{
					TimeSpan diffTime = DateTime.Now - this._setModelTime;
					// Same arithmetic as the gift rows: remainSec minus rounded elapsed seconds,
					// e.g. 600 after 61.6 s gives 600 - 62 = 538; refreshed each minute, and at
					// zero or below the row reports itself for removal.
					long remainTime = this._post.remainSec - (long)Mathf.RoundToInt((float)diffTime.TotalSeconds);
					MonoConsole.log(new object[]
					{
						"remainTimer diffTime",
						remainTime,
						this._post.remainSec,
						Mathf.RoundToInt((float)diffTime.TotalSeconds)
					});
					this._txtTime.text = GlobalUtils.prettyRemainTimeInMin(remainTime);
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
				baseModel["postId"] = this._post.postId;
				if (this.callFromGridItem != null)
				{
					this.callFromGridItem(baseModel);
				}
			}
		}

		private List<STPost> _postList;

		protected override void _onAwake()
		{
			base._onAwake();
			this.initInstances();
		}

		private void initInstances()
		{
			this.cellSpaceY = 130f;
			this.padding = 85f;
			this.itemType = typeof(PostHeartRequestScrollview.GridItem);
			this.callFromGridItem = new GridItemBase2.__callback(this._callFromGridItem);
			this._reqPostboxTypeList();
		}

		private void _reqPostboxTypeList()
		{
			Http http = new Http();
			http["postType"] = EnumPostType.HEART_REQUEST.ToString();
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
					// The arrival time goes into each post model, where the row's display reads it
					// as setModelTime.
					res.result.posts[i]["setModelTime"] = DateTime.Now;
					this._postList.Add(res.result.posts[i]);
				}
			}
			this._postList.Sort((STPost x, STPost y) => x.remainSec.CompareTo(y.remainSec));
			this.setModels(this._postList.ToArray());
			this.display(0);
		}

		private void _callFromGridItem(BaseModel m)
		{
			// An unknown postId only logs a warning; a found post is removed, and the remaining
			// list is set as models again before sync.
			STPost post = this._postList.Find((STPost x) => x.postId == m["postId"].ToString());
			if (post == null)
			{
				MonoConsole.warnning(new object[]
				{
					"post cannot be null"
				});
				return;
			}
			this._postList.Remove(post);
			this.setModels(this._postList.ToArray());
			this.sync();
		}
	}
}
