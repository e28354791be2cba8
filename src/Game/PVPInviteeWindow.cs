/*
 * Window that lists the friends the host can invite into one PVP slot. On awake it posts a friend
 * ranking request for entries 0 to 99. The response handler skips the player's own entry and keeps
 * only entries whose state is 1 or 2. For each kept friend it builds a BaseModel with the keys
 * that PVPInviteeItem.display reads, then gives the list to the endless scroll view, or shows the
 * empty placeholder when no friend is left. The reset button clears the list, requests it again,
 * and stays disabled for one second.
 */
using UnityEngine;
using System.Collections.Generic;

using Net = Evrera.Net;
using Evrera;

namespace Game
{
	public class PVPInviteeWindow: MonoWindow
	{	
		/// <summary>
		/// Slot index taken from the window param each time a response arrives, then copied into
		/// every row model so that all rows invite into the same slot.
		/// </summary>
		int _slotNum;
		private Evrera.EndlessScrollView2 _scrollview = null;
		private Evrera.ButtonForNGUI _btnClose = null;
		private Evrera.ButtonForNGUI _btnReset = null;
		
		Transform empty = null;
		private	UILabel				_txtFriendScarce = null;
		
		override protected void _onAwake()
		{
			base._onAwake();
			_getHttpData();  
		}
		
		override protected void _onDestroy()
		{
			base._onDestroy();
			
			_btnReset.enable = true;
		}

		override public void init()
		{
			base.init();

			_btnClose = Finder.findChild<Evrera.ButtonForNGUI>( transform, "Container_1/Container_WindowPanel/Button_Close" );
			_btnReset = Finder.findChild<Evrera.ButtonForNGUI>( transform, "Container_1/Button_Reset" );
			_txtFriendScarce = Finder.findChild<UILabel>( transform,"Container_1/empty/Label_Scarce" );			
			
			empty = Finder.findChild<Transform>( transform, "Container_1/empty" );
			empty.gameObject.SetActive(false);
						
			_scrollview = Finder.findChild<Evrera.EndlessScrollView2>( transform, "Container_1/scrollview" );
			// The scroll view builds its rows with this component type, 270 units apart, and the
			// itemOrigin object is hidden so it does not appear as a row itself.
			_scrollview.itemType = typeof(PVPInviteeItem);
			_scrollview.padding = 40.0f;
			_scrollview.cellSpaceY = 270.0f;
			_scrollview.itemOrigin = Finder.findChild( _scrollview.transform, "grid/itemOrigin");
			_scrollview.itemOrigin.gameObject.SetActive( false );
			
			_btnClose.onMouseClick = _onClickBtn;
			_btnReset.onMouseClick = _onClickBtn;
			
			_labelInitialized();
		}
		
		override public void hide()
		{
			base.hide();
		}
		
		private void _labelInitialized()
		{			
			UILabel labelReset = Finder.findChild<UILabel>( transform,"Container_1/Button_Reset/Lebel_Reset" );
			
			_txtFriendScarce.text = Languages.instance.find("FRIEND_SCARCE");
		}
		
		private void _getHttpData()
		{
			Evrera.Net.Http http = new Net.Http();
	
			http.addParam( new Api.STPvpRanking()
			{
				start = 0,
				count = 100,
			});
			
			http.send( "match/rank/friends", "post", _onResponseFriend );
			
		}
	
		List<Net.BaseModel> _friend = new List<Net.BaseModel> ();
		
		private void _onResponseFriend( Api.Response res )
		{
			// The window param key is "slotNum", while the row models use "slotnum". If the key is
			// missing, _slotNum keeps its previous value.
			if(param["slotNum"] != null) {
				_slotNum = System.Convert.ToInt32(param["slotNum"]);
			}
			else {
				MonoConsole.log("param null");
			}
			
			int _friend_cnt = 0;

			if( res.code == 200 ) {
				if( res.msg == "SUCCESS" ) {
					// When the result holds no rankings at all, the previous list and the
					// placeholder state are left unchanged.
					if(res.result.matchFriendRankings.Length != 0) {
						_friend.Clear();
						for(int i = 0; i < res.result.matchFriendRankings.Length; i ++) {
							if (res.result.matchFriendRankings[i].matchRanking.mine)
							{
								continue;
							}
							
							if (res.result.matchFriendRankings[i].state == 2 || res.result.matchFriendRankings[i].state == 1)
							{
							_friend.Add(new Net.BaseModel());
							// _friend_cnt starts at 0 on every response, so this relies on _friend
							// being cleared just before this loop.
							_friend[_friend_cnt]["slotnum"] = _slotNum;
							_friend[_friend_cnt]["name"] = res.result.matchFriendRankings[i].matchRanking.gameFriend.displayName;
							_friend[_friend_cnt]["picUrl"] = res.result.matchFriendRankings[i].matchRanking.gameFriend.pictureUrl;
							_friend[_friend_cnt]["mid"] = res.result.matchFriendRankings[i].matchRanking.gameFriend.mid;
							_friend[_friend_cnt]["characters"] = res.result.matchFriendRankings[i].matchRanking.character.character;
							_friend[_friend_cnt]["state"] = res.result.matchFriendRankings[i].state;
							_friend_cnt ++;
							}
						}
						if( _friend.Count == 0) {
							empty.gameObject.SetActive(true);
							}
						else {
							empty.gameObject.SetActive(false);
							_showList();
						}
					}
				}
				else {
					// A 200 code with a message other than SUCCESS shows the WIFI_ERROR dialog.
					// Codes other than 200 show nothing here.
					Evrera.WindowParam errorParam = new Evrera.WindowParam();
					errorParam [ "msg" ] = Languages.instance.find( "WIFI_ERROR" );
					errorParam.aniType = WindowAniType.THREAD_DROP;
					WindowsManager.instance.dialogue<DialogueBaseWindow>( "common/dialogueBaseWindow", errorParam, true );
					Debug.LogWarning ("Network is Unstable!! : WIFI_ERROR");
				}
			}
				
			_initialized = true;
		}
		
		void _showList()
		{	
			_scrollview.setModels( _friend );
			_scrollview.display(0);
		}
		
		void _onClickBtn( Evrera.MouseEvent2D evt )
		{
			if( evt.target == _btnClose ){
				hide ();
			}
			else if(evt.target == _btnReset) {
				// The button is turned back on by _dealay, which Invoke calls by its name string
				// after 1 second. Renaming that method would leave the button disabled.
				_btnReset.enable = false;
				
				_friend.Clear();
				_getHttpData();
				Invoke("_dealay", 1.0f);
			}
		}
		
		void _dealay() {
			_btnReset.enable = true;
		}
	}
}
