/*
 * Shows the player's referral progress as a bar with one goal mark per reward tier, and lets the
 * player claim reached tiers. init requests the tier table from social/refer/list. Its callback
 * scales the bar by the largest tier count, builds goal marks and guide lines in tier order, and
 * refreshes state. Each mark holds two flags: reached (goal ≤ current count) and rewarded (goal ≤
 * last rewarded count), which drive the receive button. Claiming calls social/refer/recv, shows
 * one popup per granted item and refreshes with the returned counts.
 */
using System.Collections.Generic;
using UnityEngine;
using Api;
using Evrera;
using Evrera.Net;

namespace Game
{
	public class UIRecommenderCodeReward : MonoWindow
	{

		#region components
		/// <summary>
		/// Added at runtime to an already activated clone of the goal mark template. Awake
		/// therefore runs inside AddComponent, and the child references exist before the goal,
		/// itemCode and amount setters use them.
		/// </summary>
		private class ItemGoalMark : MonoBehaviour
		{
			private UISprite _spGift;
			private GameObject _spRewardCheck;
			private UILabel _txtGoal;
			private UILabel _txtAmount;
			private GameObject _spBlack;
			private UISprite _spBG;
			private bool _isReward;
			private bool _isCondition;
			private int _goal;

			/// <summary>
			/// Write-only: stores the threshold that updateUI compares against and shows it as
			/// text.
			/// </summary>
			public int goal
			{
				set 
				{
					_goal = value;
					_txtGoal.text = _goal.ToString();
				}
			}

			public bool isReward
			{
				get { return _isReward; }
			}

			public bool isCondition 
			{
				get { return _isCondition; }
			}

			/// <summary>
			/// Looks up the item row for the code and shows its image; the code string itself is
			/// not kept.
			/// </summary>
			public string itemCode
			{
				set
				{
					MCsvItem item = ProductInspector.instance.findItemRow(value);
					_spGift.spriteName = item.imgcode;
				}
			}

			public int amount
			{
				set
				{
					{
						// For example, an amount of 3 shows as x3.
						_txtAmount.text = "x"+value;
					}
				}
			}

			void Awake()
			{
				_spGift         = Finder.findChild<UISprite> ( transform , "spGift" );
				_spRewardCheck  = Finder.findChild     ( transform , "spCheck" ).gameObject;
				_txtGoal        = Finder.findChild<UILabel>( transform , "txtGoal" );
				_txtAmount        = Finder.findChild<UILabel>( transform , "txtIconCount" );
				_spBlack        = Finder.findChild     ( transform , "spBlack" ).gameObject;
				_spBG           = Finder.findChild<UISprite> ( transform , "bg" );

				_spRewardCheck.SetActive ( false );
			}

			/// <summary>
			/// Example: goal 5, current count 7, last rewarded 3 gives a reached but unrewarded
			/// tier, with no check or dark overlay and a green background, so _canReceive returns
			/// true. With last rewarded 5 the check and overlay appear.
			/// </summary>
			public void updateUI(int currentProgress , int lastRewardedAchieveProgress)
			{
				_isReward = _goal <= lastRewardedAchieveProgress;
				_spRewardCheck.SetActive ( _isReward );
				_spBlack.SetActive       ( _isReward );

				_isCondition = _goal <= currentProgress;
				// A light green tint marks a reached tier; unreached tiers are reset to white.
				_spBG.color = _isCondition ? new Color(191/255f  , 255/255f  , 193/255f) : Color.white;
			}
			
		}

		/// <summary>
		/// Parallel lists: index i in both comes from _referRewards[i], and _updateGuideLine relies
		/// on that pairing.
		/// </summary>
		private List<ItemGoalMark> _itemGoalMarks = new List<ItemGoalMark>();
		private List<UISprite> _itemGuideLineChecks = new List<UISprite>();
		

		private ButtonForNGUI _btnClose;
		private ButtonForNGUI _btnReceive;
		private UILabel _txtReceive;
		private UISlider _progressbar;
		private UILabel _txtCount;
		private UILabel _txtUserCode;
		private ButtonForNGUI _btnCopy;


		private Transform _pfGoalMark;
		private Transform _pfGuideLine;
		
		/// <summary>
		/// Tiers from the list response; each count is the referral total needed for that tier's
		/// reward.
		/// </summary>
		private STReferReward[] _referRewards;

		/// <summary>
		/// Replaced from both the list and recv responses.
		/// </summary>
		private int _referCurrCount;
		private int _lastRecvReferCount;// 마지막 보상받았던 회수

		#endregion

		#region lifecycle
		protected override void _onAwake ()
		{
			base._onAwake ();
			_btnClose = Finder.findChild<ButtonForNGUI>(transform,"btnClose");
			_btnClose.onMouseClick = _onCloseBtn;
			_btnReceive = Finder.findChild<ButtonForNGUI>(transform,"btnReceive");
			_btnReceive.onMouseClick = _onReceiveBtn;
			// The button starts disabled with placeholder text until the list reply lets
			// _updateBtnReceive decide.
			_btnReceive.spriteNameDisable = "btn_dis_achi_02";
			_btnReceive.enable = false;
			_txtReceive = Finder.findChild<UILabel>(_btnReceive.transform,"txt");
			_txtReceive.text = "-";
			_progressbar = Finder.findChild<UISlider> ( transform , "progressbar" );
			_txtCount = Finder.findChild<UILabel> ( _progressbar.transform , "txtCount");

			_pfGoalMark = Finder.findChild ( transform , "goalMarkOrigin" );
			// Templates stay hidden; _createGoalMark and _generateGuideLine activate only their
			// clones.
			_pfGoalMark.gameObject.SetActive ( false );
			
			_pfGuideLine    = Finder.findChild (  transform        , "guideLineOrigin" );
			_pfGuideLine.gameObject.SetActive( false );

			_txtUserCode = Finder.findChild<UILabel>(transform,"content/txtUserCode");
			_txtUserCode.text = Player.instance.userCode;
			_btnCopy = Finder.findChild<ButtonForNGUI>(transform,"content/btnCopy");
			_btnCopy.onMouseClick = _onCopyBtn;
			_localize ();
		}
		/// <summary>
		/// On any other OS value nothing is copied and no notice is shown.
		/// </summary>
		void _onCopyBtn (MouseEvent2D evt) {
			if ( GameConfig.os == OSType.EDITOR ) {
				
				GUIUtility.systemCopyBuffer = Player.instance.userCode;

				_notifyCopyBtn(true);
				
			} else if ( GameConfig.os == OSType.ANDROID ) {
				
				bool success = AndroidBridge.instance.setClipBoard(Player.instance.userCode);
				_notifyCopyBtn(success);
				
			} else if ( GameConfig.os == OSType.IOS ) {
				
				bool ioSuccess = IOSBridge.instance.setClipBoard(Player.instance.userCode);
				_notifyCopyBtn(ioSuccess);
			}
		}
		void _notifyCopyBtn ( bool success ) {
			if ( success ) {
				WindowsManager.instance.notify(Languages.instance.find("CLIPBOARD_MSG_SUCCESS"));
			} else {
				WindowsManager.instance.notify(Languages.instance.find("CLIPBOARD_MSG_FAILED"));
			}
		}
		void _localize() {
			UILabel title = Finder.findChild<UILabel>(transform,"etc/SpWindowTitleL/Label");
			title.text = Languages.instance.find("RECOMMENDER_CODE_REWARD_TITLE");
			
			UILabel tip = Finder.findChild<UILabel>(transform,"content/txtTip");
			tip.text = Languages.instance.find("RECOMMENDER_CODE_REWARD_TIP");
			
			UILabel tipDetail = Finder.findChild<UILabel>(transform,"content/txtTipDetail");
			tipDetail.text = Languages.instance.find("RECOMMENDER_CODE_REWARD_TIP_DETAIL");
			
			UILabel textCode = Finder.findChild<UILabel>(transform,"content/txtStaticfUserCode");
			textCode.text = Languages.instance.find("RECOMMENDER_CODE_REWARD_TIP_USERCODE");
		}
		void _onReceiveBtn( MouseEvent2D evt ) {
			_reqReferRecv ();
		}
		void _reqReferRecv() {
			Http http = new Http();
			http.send ( "social/refer/recv" , "get" , _onReferRecv );
		}
		/// <summary>
		/// Overwrites the counts with the server values. referRewarded holds the items granted by
		/// this claim, and each is shown in its own popup with a fixed title. The tiers and marks
		/// are not rebuilt, only re-evaluated by _updateUI.
		/// </summary>
		void _onReferRecv(Response res ) {

			STGoodsList[] referRewarded = res.result.referRewarded;
			_referCurrCount = res.result.referCount;
			_lastRecvReferCount = res.result.lastRecvReferCount;

			for ( int i = 0 ; i < referRewarded.Length ; i ++ ) {
				List<STGoodsList> rewardeds = new List<STGoodsList> ();
				rewardeds.Add ( referRewarded[i] );
				ProductInspector.instance.showRewardPop ( "추천인 보상" , string.Empty , 1 , rewardeds , true );
			}

			_updateUI ();

		}

		void _onCloseBtn(MouseEvent2D evt) {
			hide ();
		}
		public override void init ()
		{
			base.init ();
			_reqReferList ();
		}
		void _reqReferList() {
			Http http = new Http();
			http.send( "social/refer/list" , "get" , _onLoadReferList );     
		}
		void _onLoadReferList( Response res ) {
			_referRewards = res.result.referRewards;
			_referCurrCount = res.result.referCount;
			_lastRecvReferCount = res.result.lastRecvReferCount;
			
			_txtReceive.text  = "보상\n받기";
			// Fill is the current count over the largest tier count: with tiers 1, 3 and 5 and 4
			// referrals, the value is 4/5 = 0.8.
			_progressbar.value = _referCurrCount /(float)(_getMaxProgress());
			// The NGUI color tag tints only the current count, as in 4/5 with the 4 colored.
			_txtCount.text = string.Format( "[88CCFFFF]{0}[-]/{1}" , _referCurrCount , _getMaxProgress() );
			_generateGoalMark ();

			_generateGuideLine ();

			_updateUI ();


			// With every tier rewarded, the label changes to a completion text and the button
			// stays disabled.
			if ( _isAllReward () ) {
				_btnReceive.enable = false;
				_txtReceive.text = "완료";
			}
			// The window counts as initialized only once the server reply has been applied, not
			// when init returns.
			_initialized = true;
		}
		void _updateUI() {
			_updateGoalMark ();
			_updateGuideLine ();
			_updateBtnReceive ();
		}
		#endregion

		#region logic functions

		/// <summary>
		/// Returns the largest tier count regardless of order; an empty tier array gives 0.
		/// </summary>
		int _getMaxProgress() {
			int max = 0;
			for ( int i = 0 ; i < _referRewards.Length ; i ++ ) {

				if ( max <= _referRewards[i].count ) {
					max = _referRewards[i].count;
				}
			}
			return max;
		}
		
		void _generateGoalMark() {
			
			UIGrid grid = Finder.findChild<UIGrid> ( transform , "grid" );
			for ( int i = 0 ; i < _referRewards.Length ; i ++ ) {
				ItemGoalMark itemGoalMark = _createGoalMark( grid.transform , _referRewards[i] );
				_itemGoalMarks.Add(itemGoalMark);
			}
			
			// The grid lays out the clones after all are parented, so their places come from the
			// grid order.
			grid.Reposition ();
		}
		
		ItemGoalMark _createGoalMark( Transform parent , STReferReward reward ) {
			int goal = reward.count;
			float ratio = (goal / (float)(_getMaxProgress()));
			GameObject go = GameObject.Instantiate ( _pfGoalMark.gameObject ) as GameObject;
			go.transform.parent = parent;
			go.transform.localScale     = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			
			go.SetActive ( true );
			ItemGoalMark comp = go.AddComponent<ItemGoalMark> ();
			comp.goal = goal;
			comp.itemCode = reward.reward.goodsType;
			comp.amount = reward.reward.amount;
			return comp;
		}
		
		/// <summary>
		/// Places a guide line for each tier along the bar. x is interpolated between the startPos
		/// and endPos markers by goal/max, so tier 3 of max 5 sits 60% of the way across; y comes
		/// from startPos.
		/// </summary>
		void _generateGuideLine() {
			
			Vector3 startPos = Finder.findChild( transform , "startPos" ).localPosition;
			Vector3 endPos   = Finder.findChild( transform , "endPos" ).localPosition;
			
			for ( int i = 0 ; i < _referRewards.Length ; i ++ ) {
				int goal = _referRewards[i].count;
				float ratio = (goal / (float)(_getMaxProgress()));

				GameObject go;
				go = GameObject.Instantiate ( _pfGuideLine.gameObject ) as GameObject;
				go.transform.parent = transform;
				go.transform.localScale = Vector3.one;
				go.transform.localPosition = new Vector3 ( Mathf.Lerp( startPos.x , endPos.x , ratio) , startPos.y , 0 );
				
				go.SetActive( true );
				
				// Only the child named check is kept, and it is toggled to show whether the tier
				// is reached.
				UISprite spCheck = go.transform.Find("check").GetComponent<UISprite>();

				_itemGuideLineChecks.Add ( spCheck );

			}
			
		}
		
		void _updateGoalMark() {
			
			for ( int i = 0 ; i < _itemGoalMarks.Count ; i ++ ) {
				_itemGoalMarks[i].updateUI ( _referCurrCount , _lastRecvReferCount );
			}
			
		}
		
		void _updateGuideLine() {

			for ( int i = 0 ; i < _itemGuideLineChecks.Count ; i ++ ) {
				// Uses the same i in _itemGoalMarks, so both lists must be built from the same
				// tier array in the same order.
				_itemGuideLineChecks[i].enabled = _itemGoalMarks[i].isCondition;
			}
			
		}

		void _updateBtnReceive() {
			_btnReceive.enable = _canReceive ();
			// The label outline is green when a claim is possible and grey-blue otherwise.
			_txtReceive.effectColor = _canReceive() ? GlobalUtils.newColorWith255 ( 33 , 145 , 45 , 255 ) : GlobalUtils.newColorWith255 ( 104 , 154 , 158 , 255 );
		}
		
		/// <summary>
		/// True when at least one tier is reached but not yet rewarded.
		/// </summary>
		bool _canReceive() {
			for ( int i = 0 ; i < _itemGoalMarks.Count ; i ++ ) {
				if ( _itemGoalMarks[i].isReward ) continue; // 이미 받은거면 패치.
				if ( _itemGoalMarks[i].isCondition ) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Also true when there are no marks at all.
		/// </summary>
		bool _isAllReward() {
			for ( int i = 0 ; i < _itemGoalMarks.Count ; i ++ ) {
				if ( !_itemGoalMarks[i].isReward ) {
					return false;
				}
			}
			return true;
		}
		#endregion
		
	}
}
