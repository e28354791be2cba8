/*
 * Popup showing a recommended friend's profile with two paid options, normal and VIP, each of
 * which asks for a new recommendation. The base class supplies _stGameFriend. init fills the name,
 * status and picture and prices the buttons from the player's normal and premium goods. It returns
 * early, leaving the window uninitialized, if the friend or either goods entry is missing. Each
 * option opens a confirm dialog; on OK a GET to social/destiny/spin is sent with premium false or
 * true. A non-null destiny in the reply closes this window and opens a new one for that friend.
 */
using Api;
using Evrera;
using Evrera.Net;
using UnityEngine;

namespace Game
{
	public class UIRecommenderFriends : UIBaseFriendInfo
	{
		/// <summary>
		/// Groups one purchase option's widgets so normal and VIP are set up the same way.
		/// </summary>
		private struct SelectButton
		{
			public ButtonForNGUI btn;
			public UISprite spIcon;
			public UILabel txtPrice;
			public UILabel txtStatic; 
		}
		
		#region components
		private UILabel _txtTitle;
		private UILabel _txtName;
		private UILabel _txtPopular;
		private UILabel _txtStatusMessage;
		private UITexture _texProfile;

		private ButtonForNGUI _btnFlowerPot;
		private UISprite _spFlowerPot;
		private ButtonForNGUI _btnClose;
		private ButtonForNGUI _btnInfo;

		private SelectButton _normal;
		private SelectButton _VIP;
		#endregion
		
		
		#region lifecycle
		protected override void _onAwake()
		{
			base._onAwake();
			_txtTitle      =       Finder.findChild<UILabel>( transform        , "titleBG/txtTitle" );
			_txtName				=				Finder.findChild<UILabel>( transform				, "txtName" );
			_txtPopular				=				Finder.findChild<UILabel>( transform				, "txtPopular" );
			_txtStatusMessage         = Finder.findChild<UILabel>( transform          , "txtStatusMessage" );
			_texProfile				=				Finder.findChild<UITexture>( transform				, "frame/picProfile" );
			_btnFlowerPot       =       Finder.findChild<ButtonForNGUI>( transform        , "flowerPot" );
			_btnFlowerPot.onMouseClick = _onFlowerPotBtn;
			// The same child is read both as a button and as its sprite.
			_spFlowerPot = Finder.findChild<UISprite> ( transform , "flowerPot" );
			_btnClose					= Finder.findChild<ButtonForNGUI>( transform				, "buttons/btnClose" );
			_btnInfo					=	Finder.findChild<ButtonForNGUI>( transform				, "buttons/btnInfo" );
			_normal.btn					= Finder.findChild<ButtonForNGUI>( transform				, "buttons/Normal/btn" );
			_normal.spIcon				=	Finder.findChild<UISprite>( _normal.btn.transform	, "spIcon" );
			_normal.txtPrice			=		Finder.findChild<UILabel>( _normal.btn.transform	, "txtPrice" );
			// txtStatic sits under the option's container, not under its button.
			_normal.txtStatic			=		Finder.findChild<UILabel>( transform				, "buttons/Normal/txtStatic" );
			_VIP.btn					= Finder.findChild<ButtonForNGUI>( transform				, "buttons/VIP/btn" );
			_VIP.spIcon					=	Finder.findChild<UISprite>( _VIP.btn.transform	, "spIcon" );
			_VIP.txtPrice				=		Finder.findChild<UILabel>( _VIP.btn.transform	, "txtPrice" );
			_VIP.txtStatic				=		Finder.findChild<UILabel>( transform				, "buttons/VIP/txtStatic" );
		}
		
		void _onFlowerPotBtn( MouseEvent2D evt ) {
			WindowParam param = new WindowParam ();
			param.aniType = WindowAniType.POP;
			WindowsManager.instance.show<UIPopularDescription> ( "ui/ui_popularDescription" , param );
		}

		public override void init()
		{
			base.init();
			// If the friend or either goods entry is null, nothing is filled and _initialized
			// stays false.
			if ( _stGameFriend == null ) {
				return;
			}
			
			if ( Player.instance.destinyNormalGoods == null || Player.instance.destinyPremiumGoods == null ) {
				return;
			}
			
			_txtTitle.text = Languages.instance.find("RECOMMENDER_FRIENDS_MSG_TITLE");
			_txtName.text = _stGameFriend.displayName;
			_updateTxtPopularity();
			
			// Null or empty status messages fall back to a default localized line.
			_txtStatusMessage.text = string.IsNullOrEmpty( _stGameFriend.statusMessage ) ? Languages.instance.find("DEFAULT_USERSTATUS_MSG") : _stGameFriend.statusMessage;
			
			// The manager loads the picture from pictureUrl into _texProfile, keyed by the
			// friend's mid.
			ProfileLoaderManager.instance.load ( _stGameFriend.mid, _stGameFriend.pictureUrl , _texProfile );
			
			_initButtons();
			_updateFriendButtons();
			_initialized = true;
		}

		void _updateTxtPopularity () {
		}
		
		void _initButtons() {
			_btnClose.onMouseClick = _onClickCloseBtn;
			_btnInfo.onMouseClick = _onClickInfoBtn;
			
			_normal.btn.onMouseClick = _onClickNormalBtn;
			// The icon and price are read from the player's goods once here; _updateFriendButtons
			// does not reset them.
			_normal.spIcon.spriteName = ProductInspector.instance.GetSpriteNameByPurchaseMethod ( (int)Player.instance.destinyNormalGoods.purchaseMethod );
			_normal.txtPrice.text = Player.instance.destinyNormalGoods.price.ToString();
			_normal.txtStatic.text = Languages.instance.find("RECOMMENDER_FRIENDS_MSG_NORMAL");
			
			_VIP.btn.onMouseClick = _onClickVIPBtn;
			_VIP.spIcon.spriteName = ProductInspector.instance.GetSpriteNameByPurchaseMethod ( (int)Player.instance.destinyPremiumGoods.purchaseMethod );
			_VIP.txtPrice.text = Player.instance.destinyPremiumGoods.price.ToString();
			_VIP.txtStatic.text = Languages.instance.find("RECOMMENDER_FRIENDS_MSG_VIP");
		}		
		#endregion
		
		#region top Buttons
		private void _onClickCloseBtn(MouseEvent2D evt)
		{
			hide();
		}
		
		private void _onClickInfoBtn(MouseEvent2D evt)
		{
			WindowParam param = new WindowParam();
			param.aniType = WindowAniType.POP;
			// Passes the friend this window was opened with, under the same gameFriend key the
			// window reads.
			param["gameFriend"] = _stGameFriend;
			param.onClose = _onCloseMiniProfile;
			WindowsManager.instance.show<UIMiniProfile_Couple>("ui/ui_miniProfile_new", param);
		}


		private void _onCloseMiniProfile( BaseModel m )
		{
			_updateTxtPopularity ();
			_updateFriendButtons ();
		}
		#endregion
		
		#region buttons
		private void _onClickNormalBtn(MouseEvent2D evt)
		{

			// The confirm text is formatted with the currency name for the purchase method and the
			// price.
			string msg = Languages.instance.find("RECOMMENDER_FRIENDS_MSG_NORMAL_CONFIRM" , ProductInspector.instance.GetLanguageByPurchaseMethod( (int)Player.instance.destinyNormalGoods.purchaseMethod ) , Player.instance.destinyNormalGoods.price );
			
			WindowParam param = new WindowParam();
			param["msg"] = msg;
			param.onClose = _onCloseConfirmNormal;
			param.aniType = WindowAniType.THREAD_DROP;
			WindowsManager.instance.ShowMsgAskDialog(param);

		}
		
		private void _onClickVIPBtn(MouseEvent2D evt)
		{
			string msg = Languages.instance.find("RECOMMENDER_FRIENDS_MSG_VIP_CONFIRM" , ProductInspector.instance.GetLanguageByPurchaseMethod( (int)Player.instance.destinyPremiumGoods.purchaseMethod ) , Player.instance.destinyPremiumGoods.price );
			
			WindowParam param = new WindowParam();
			param["msg"] = msg;
			param.onClose = _onCloseConfirmVIP;
			param.aniType = WindowAniType.THREAD_DROP;
			WindowsManager.instance.ShowMsgAskDialog(param);
		}
		
		private void _onCloseConfirmNormal ( BaseModel m )
		{
			// The dialog's answer arrives as m["ok"]; anything that converts to false cancels the
			// spin.
			if ( !System.Convert.ToBoolean( m["ok"] ) ) {
				return;
			}
			Http http = new Http();http["premium"] = false;
			http.send( "social/destiny/spin" , "get" , _onLoadSocialDestinySpin);     
		}
		
		private void _onCloseConfirmVIP ( BaseModel m )
		{
			if ( !System.Convert.ToBoolean( m["ok"] ) ) {
				return;
			}
			Http http = new Http();http["premium"] = true;
			http.send( "social/destiny/spin" , "get" , _onLoadSocialDestinySpin);     
		}
		
		private void _onLoadSocialDestinySpin(Response res)
		{
			// A null destiny logs an error and leaves this window open.
			if ( res.result.destiny == null ) {
				MonoConsole.error( "destiny cannot be null" );
				return;
			}

			// Hides itself first, then shows a fresh instance with the new friend passed as
			// gameFriend.
			hide ();
			WindowParam param = new WindowParam ();
			param.aniType = WindowAniType.POP;
			param["gameFriend"] = res.result.destiny;
			WindowsManager.instance.show<UIRecommenderFriends>("ui/ui_recommenderFriends" , param);
		}

		/// <summary>
		/// After the base class handles the like response, the popularity text is refreshed.
		/// </summary>
		protected override void _onLoadSocialLike(Response res) {
			base._onLoadSocialLike (res);
			_updateTxtPopularity ();
		}
		#endregion
	}
}
