/*
 * Implements a friend-search window. The player types a user code and presses OK, the window
 * queries social/find, and a found user fills the nested FindFriend panel with name, profile
 * picture and character. _updateUIFriendInfo toggles that panel against an "empty" placeholder, so
 * only one of them is visible at a time. The panel gets the window itself in setData so that its
 * invite callback can write into the window's param. init must run before any click, because the
 * child lookups and button handlers are wired there.
 */
namespace Game
{
using System;
using UnityEngine;
using Api;
using Evrera;
using Evrera.Net;
using JsonFx.Json;


[AddComponentMenu("Game/UI/Friend/UIFindFriend")]
public class UIFindFriend : MonoWindow
{
	//----------------------------------------
	// Member variable.
	//----------------------------------------
	private ButtonForNGUI _btnClose;
	private ButtonForNGUI _btnOk;
	private UIInput _input;
	private FindFriend _findFriend;
	private GameObject _objEmpty;
	//----------------------------------------
	// Constructor.
	//----------------------------------------
	/// <summary>
	/// Constructor.
	/// </summary>
	public UIFindFriend() : base()
	{}
	/// <summary>
	/// Initialize.
	/// </summary>
	public override void init()
	{
		base.init();
		
		_btnClose 		= Finder.findChild<ButtonForNGUI>(transform, "btnClose");
		_btnOk			= Finder.findChild<ButtonForNGUI>(transform, "btnOk");
		_input			= Finder.findChild<UIInput>(transform, "inputBox");
		
		_btnClose.onMouseClick 	= _onClickClose;
		_btnOk.onMouseClick		= _onClickOk;
		
		// _findFriend is the nested panel component on the findFriend child and must be resolved
		// before _updateUIFriendInfo below uses it.
		_findFriend				= Finder.findChild<FindFriend>(transform, "findFriend");
		_objEmpty				= Finder.findChild(transform, "empty").gameObject;
		
		// The window starts with the placeholder shown and the result panel hidden until a search
		// succeeds.
		_updateUIFriendInfo(false);
		_localize();
		
		_initialized = true;
	}
	//----------------------------------------
	// Private - Instance Methods.
	//----------------------------------------
	private void _updateUIFriendInfo(bool isFindFriend)
	{
		// true shows the result panel and hides the placeholder; false does the reverse.
		_findFriend.gameObject.SetActive(isFindFriend);
		_objEmpty.gameObject.SetActive(!isFindFriend);
	}
	private void _localize()
	{
		UILabel title			= Finder.findChild<UILabel>(transform, "titleBG/Label_Title");
		title.text				= Languages.instance.find("FIND_FRIEND_TITLE");
		
		UILabel findIDLabel		= Finder.findChild<UILabel>(transform, "text/findIDLabel");
		findIDLabel.text		= Languages.instance.find("FIND_FRIEND_FIND_ID_LABEL");
		
		UILabel checkIDLable	= Finder.findChild<UILabel>(transform, "text/checkIDLabel");
		checkIDLable.text		= Languages.instance.find("FIND_FRIEND_CHECK_ID_LABEL");
		
		UILabel putInIDLabel	= Finder.findChild<UILabel>(transform, "inputBox/putinIDLabel");
		putInIDLabel.text		= Languages.instance.find("FIND_FRIEND_INPUT_PLACEHOLDER");
		
		UILabel emptyTxt		= Finder.findChild<UILabel>(transform, "empty/txtTip");
		emptyTxt.text			= Languages.instance.find("FIND_FRIEND_EMPTY_TXT");
	}
	//----------------------------------------
	// Private - Events.
	//----------------------------------------
	private void _onClickClose(MouseEvent2D evt)
	{
		hide();
	}
	private void _onClickOk(MouseEvent2D evt)
	{
		// Any previous result is hidden first, so a refused or empty search leaves only the
		// placeholder visible.
		_updateUIFriendInfo(false);
		
		// 내 친구코드 일때
		if(Player.instance.userCode == _input.value)
		{
			// Searching for the player's own code is refused locally with a message dialog and no
			// request is sent; the check is an exact string match against the raw input.
			WindowParam errorParam	= new WindowParam();
			errorParam["msg"]		= Languages.instance.find("FRIEND_CODE_IS_MY_CODE");
			WindowsManager.instance.ShowMsgDialog(errorParam);
			return;
		}
		
		// The typed code goes out as userCode, and the reply is handled asynchronously in
		// _onLoadFindFriend.
		Http http = new Http();
		http["userCode"] = _input.value;
		
		http.send("social/find", "get", _onLoadFindFriend);
	}
	private void _onLoadFindFriend(Response res)
	{
		// A null findUser is only logged, so the placeholder shown before the request stays
		// visible.
		STGameFriend friend = res.result.findUser;
		
		if(friend == null)
		{
			MonoConsole.error("user cannot be null");
			return;
		}
		
		_updateUIFriendInfo(true);
		_findFriend.setData(this, friend);
	}
	//----------------------------------------
	// Nested
	//----------------------------------------
	private class FindFriend : MonoObject
	{
		//----------------------------------------
		// Member variable.
		//----------------------------------------
		private UILabel				_txtName;
		private UITexture			_character_0;
		private UITexture			_profilePic;
		private ButtonForNGUI		_btnRequest;
		private GameObject			_objBtnRequestDis;
		private ButtonForNGUI		_btnProfile;
		
		private STGameFriend		_friend;
		private UIFindFriend		_uiFindFriend;
		//----------------------------------------
		// Constructor.
		//----------------------------------------
		/// <summary>
		/// Constructor.
		/// </summary>
		public FindFriend()
		{}	
		protected override void _onAwake()
		{
			base._onAwake();
			
			_txtName				= Finder.findChild<UILabel>(transform, "txtName");
			_character_0			= Finder.findChild<UITexture>(transform, "character_0");
			_profilePic				= Finder.findChild<UITexture>(transform, "profilePic");
			// The profile button sits on the same profilePic child as the picture texture, so
			// tapping the picture opens the mini profile.
			_btnProfile				= Finder.findChild<ButtonForNGUI>(transform, "profilePic");
			_btnRequest				= Finder.findChild<ButtonForNGUI>(transform, "btnRequest");
			_objBtnRequestDis		= Finder.findChild(transform, "btnRequestDis").gameObject;
			
			_btnRequest.onMouseClick	= _onClickReqRequest;
			_btnProfile.onMouseClick	= _onClickProfile;
		}
		/// <summary>
		/// Set the data.
		/// </summary>
		/// <param name="friend">Friend.</param>
		public void setData(UIFindFriend uiFindFriend, STGameFriend friend)
		{
			// The owning window is kept so that _onLoadRequestFriend can write into its param.
			_uiFindFriend			= uiFindFriend;
			_friend					= friend;
			
			_txtName.text			= _friend.displayName;
			ProfileLoaderManager.instance.load(_friend.mid, 
				_friend.pictureUrl, 
				_profilePic);
			
			_updateCharacter();
			_updateRequestBtn();
		}
		//----------------------------------------
		// Private - Instance Methods.
		//----------------------------------------
		private void _updateCharacter()
		{
			// Users without character data keep whatever texture the panel already shows.
			if(_friend.userCharacter == null)
			{
				return;
			}
			
			// The scale captured here is written back after MakePixelPerfect, so only the texture
			// changes and not the layout scale.
			Vector3 originScale			= _character_0.transform.localScale;
			
			EnumCharacter character 	= _friend.userCharacter.character;
			_character_0.mainTexture    = CharacterInspector.instance.getTexture(character.ToString());
			_character_0.MakePixelPerfect ();
			_character_0.transform.localScale	= originScale;
		}
		private void _updateRequestBtn()
		{
			MonoConsole.log("_updateRequestBtn");
		}
		//----------------------------------------
		// Private - Events.
		//----------------------------------------
		private void _onClickProfile(MouseEvent2D evt)
		{
			WindowsManager.instance.showMiniProfile(_friend, null);
		}
		private void _onClickReqRequest(MouseEvent2D evt)
		{
			Http http 				= new Http();
			// The displayed user's mid is sent as inviteeMid; setData must have run first so that
			// _friend is set.
			http["inviteeMid"] 		= _friend.mid;
			
			http.send("social/friends/game/invite", "get", _onLoadRequestFriend);
		}
		private void _onLoadRequestFriend(Response res)
		{
			// The invited mid is stored in the owning window's param under requestMid.
			_uiFindFriend.param["requestMid"]	= _friend.mid;
			
			WindowParam notifyParam				= new WindowParam();
			// REQUEST_ADD_FRIEND is looked up with the user's display name as its format argument.
			notifyParam["msg"]					= Languages.instance.find(
				"REQUEST_ADD_FRIEND", new System.Object[] {_friend.displayName});
			WindowsManager.instance.notify<UINotification>("ui/ui_notifyWindow", notifyParam);
			
			_updateRequestBtn();
		}
	}
}	
}
