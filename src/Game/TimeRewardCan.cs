/*
 * Shows one time-reward prize in a window, playing a Spine animation before the item icon, amount,
 * effect and OK button appear. init reads the prize and the name of the Spine child from the
 * window parameters, so it must run before show. show starts the animation and hides the info
 * group. The animation's Complete callback then reveals the group and hides the Spine object, and
 * its named events play sounds of the same name.
 */
using Evrera;
using Evrera.Net;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Game
{
	public class TimeRewardCan : MonoWindow
	{
		private Api.STPrize _prizeItemResult;
		private ButtonForNGUI _btnClose;
		private UISprite _spItem;
		private UILabel _txtItem;
		private GameObject _objSpine;
		private GameObject _objEff;
		public TimeRewardCan()
		{
		}

		protected override void _onAwake()
		{
			base._onAwake();
		}

		public override void init()
		{
			base.init();
			this.initInstances();
			this._initialized = true;
		}

		public override void show()
		{
			base.show();
			this.PlayAniRewardStart();
			this.EnableInfoGroup(false);
		}

		private void PlayAniRewardStart()
		{
			this._objSpine.SetActive(true);
			SkeletonAnimation component = this._objSpine.GetComponent<SkeletonAnimation>();
			MeshRenderer component2 = this._objSpine.GetComponent<MeshRenderer>();
			// Completion of the single non-looping track is what reveals the prize info; without
			// it the OK button would stay hidden.
			component.state.Complete += delegate(TrackEntry trackEntry)
			{
				this.onComplete();
			};
			component.state.Event += new global::Spine.AnimationState.TrackEntryEventDelegate(this.HandleEvent);
			component.state.SetAnimation(0, "animation", false);
			string spriteName = ProductInspector.instance.ItemIcon(this._prizeItemResult.goodsType);
			this._spItem.spriteName = spriteName;
			// N0 adds group separators and no decimals, e.g. 12500 becomes "x 12,500" under an
			// en-US culture.
			this._txtItem.text = "x " + this._prizeItemResult.amount.ToString("N0");
		}

		private void initInstances()
		{
			if (this.param["prizeResult"] != null)
			{
				this._prizeItemResult = (this.param["prizeResult"] as Api.STPrize);
			}
			this._btnClose = Finder.findChild<ButtonForNGUI>(base.transform, "btnClose");
			this._btnClose.SetText("Label", Languages.instance.find("BTN_OK"));
			this._btnClose.onMouseClick += new ButtonForNGUI.__onMouseEvent(this.onClickBtn);
			this._spItem = Finder.findChild<UISprite>(base.transform, "spItem");
			this._txtItem = Finder.findChild<UILabel>(base.transform, "spItem/txtItem");
			// The useSpine parameter names the child that holds the animation, so the caller picks
			// which animation object this window plays.
			string text = this.param["useSpine"].ToString();
			this._objSpine = Finder.findChild(base.transform, text).gameObject;
			this._objSpine.GetComponent<MeshRenderer>().sortingLayerName = "ParticleOnWindow";
			this._objEff = Finder.findChild(base.transform, "Effect").gameObject;
			this.EnableInfoGroup(false);
			LayerManager.ChangeLayers(base.transform, "UI");
			UILabel label = Finder.findChild<UILabel>(base.transform, "txtMsg");
			label.text = Languages.instance.find("TIME_REWARD");
		}

		private void HandleEvent(TrackEntry entry, global::Spine.Event e)
		{
			if (e == null)
			{
				return;
			}
			if (e.data == null)
			{
				return;
			}
			// Event names double as sound names, so a Spine event only needs a sound's name to
			// trigger it.
			if (!string.IsNullOrEmpty(e.Data.Name))
			{
				Debug.Log("Playsound :" + e.Data.Name);
				SoundManager.instance.play(e.Data.Name, 0f, 1, 1f, -1f);
			}
		}

		private void EnableInfoGroup(bool isEnable)
		{
			if (this._spItem != null)
			{
				this._spItem.gameObject.SetActive(isEnable);
			}
			if (this._objEff != null)
			{
				this._objEff.SetActive(isEnable);
			}
			if (this._txtItem != null)
			{
				this._txtItem.gameObject.SetActive(isEnable);
			}
			if (this._btnClose != null)
			{
				this._btnClose.gameObject.SetActive(isEnable);
			}
		}

		private void onComplete()
		{
			this.EnableInfoGroup(true);
			this._objSpine.SetActive(false);
		}

		private void onClickBtn(MouseEvent2D evt)
		{
			if (evt.target == this._btnClose)
			{
				this.hide();
				return;
			}
		}
	}
}
