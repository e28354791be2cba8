/*
 * Shows a character won from the star reward. init reads the prize from param["prizeResult"],
 * loads that character's Spine skeleton by name and fills the name and amount labels. On show, the
 * intro animation named by param["useSpine"] plays while the actor, effect, labels and close
 * button are hidden. When it completes, those parts appear and the intro object is hidden. Events
 * fired by the animation play sounds named after them.
 */
using UnityEngine;
using Evrera;
using Api;
using Spine.Unity;
using Spine;

namespace Game
{
	public class UIStarActorReward : MonoWindow
	{
		private STUserCharacter _prizeItemResult;

		private ButtonForNGUI _btnClose;
		private UILabel _txtName;
		private UILabel _txtCount;

		private GameObject _objSpine;
		private GameObject _objEff;

		private SkeletonAnimation _objActor; 

		protected override void _onAwake()
		{
			base._onAwake();
		}
	
		public override void init()
		{
			base.init();
		
			initInstances();
			_initialized = true;
		}

		public override void show()
		{
			base.show();

			PlayAniRewardStart();
			EnableInfoGroup(false);
		}

		/// <summary>
		/// Plays the intro animation once on track 0 without looping. Completion calls onComplete,
		/// and each event is passed to HandleEvent.
		/// </summary>
		void PlayAniRewardStart()
		{
			_objSpine.SetActive(true);

			SkeletonAnimation skeletonAnimationSpine = _objSpine.GetComponent<SkeletonAnimation>();
			MeshRenderer mesh = _objSpine.GetComponent<MeshRenderer>();

			skeletonAnimationSpine.state.Complete += delegate {
				onComplete();
			};

			skeletonAnimationSpine.state.Event += HandleEvent;			
			skeletonAnimationSpine.state.SetAnimation(0, "animation", false);
		}

		private void initInstances()
		{
			// The prize must be present as an STUserCharacter, since its character and amount are
			// read below without a null check.
			if(param["prizeResult"] != null )
			{
				_prizeItemResult = param["prizeResult"] as STUserCharacter;
			}

			_btnClose = Finder.findChild<ButtonForNGUI>(transform, "btnClose");
			_btnClose.SetText("Label", Languages.instance.find("BTN_OK"));
			_btnClose.onMouseClick += onClickBtn;

			//actor 데이터에서 actor 이름 추출
			string actorName = _prizeItemResult.character.ToString();

			//actor spine 데이터경로 조합
			string dataName = "character/spine_" + actorName.ToLower() + "/" + actorName.ToLower() + "_SkeletonData";

			// The path uses the lower-cased character name twice, so a character Foo loads
			// character/spine_foo/foo_SkeletonData.
			SkeletonDataAsset sSkeletonDataAsset = AssetBundleManager.instance.loadFromFile<SkeletonDataAsset>(dataName);

			_objActor = Finder.findChild<SkeletonAnimation>(transform, "itemOrigin/spine");
			// The actor's skeleton is set and initialized on the win animation here, before
			// EnableInfoGroup hides it.
			_objActor.skeletonDataAsset = sSkeletonDataAsset;
			_objActor.AnimationName = "win";
			_objActor.Initialize(true);

			MCharacter charData = CharacterInspector.instance.findCharacter(actorName);

			_txtName = Finder.findChild<UILabel>(transform, "itemOrigin/txt");
			_txtCount = Finder.findChild<UILabel>(transform, "itemOrigin/cnt");

			_txtName.text = charData.name;
			_txtCount.text = "x " + _prizeItemResult.amount;

			string useSpine = param["useSpine"].ToString();
			_objSpine = Finder.findChild(transform, useSpine).gameObject;
			_objSpine.GetComponent<MeshRenderer>().sortingLayerName = "ParticleOnWindow";
			_objEff = Finder.findChild(transform, "Effect").gameObject;

			EnableInfoGroup(false);

			LayerManager.ChangeLayers(transform, "UI");

			UILabel getKeepLabel = Finder.findChild<UILabel>(transform, "txtMsg");
			
			getKeepLabel.text = Languages.instance.find("STAR_REWARD");
		}


		/// <summary>
		/// Ignores events with no data. Otherwise it plays the sound whose name equals the event's
		/// name.
		/// </summary>
		void HandleEvent(TrackEntry entry, Spine.Event e)
		{
			if(e == null)
				return;

			if(e.data == null)
				return;
				
			if(!string.IsNullOrEmpty(e.Data.Name))
			{
				//play SE
				Debug.Log("Playsound :" + e.Data.Name);
				SoundManager.instance.play(e.Data.Name);
			}
		}

		/// <summary>
		/// Each part is null-checked, so this can run before initInstances has found them all.
		/// </summary>
		private void EnableInfoGroup(bool isEnable)
		{
			if(_objActor != null)
				_objActor.gameObject.SetActive(isEnable);

			if(_objEff != null)
				_objEff.SetActive(isEnable);

			if(_txtName != null)
				_txtName.gameObject.SetActive(isEnable);

			if(_txtCount != null)
				_txtCount.gameObject.SetActive(isEnable);

			if(_btnClose != null)
				_btnClose.gameObject.SetActive(isEnable);
		}

		/// <summary>
		/// Runs when the intro animation completes. It reveals the reward info and hides the intro
		/// object.
		/// </summary>
		void onComplete()
		{
			EnableInfoGroup(true);
			_objSpine.SetActive(false);
		}

		/// <summary>
		/// Only the close button hides the window. Clicks from any other target do nothing.
		/// </summary>
		private void onClickBtn(MouseEvent2D evt)
		{
			if( evt.target == _btnClose )
			{
				hide();
				return;

			}
		}
	}
}
