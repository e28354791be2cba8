/*
 * Shows one invitable friend as a row in a scroll list and sends a match invite to the server when
 * the row's yes button is clicked. display reads the keys mid, slotnum, name, picUrl and
 * characters from the row's param model, and the invite request later combines the stored mid and
 * slot with the match key from the shared join token. _onAwake looks up the child widgets that
 * display and enable use, so it has to run before them. The _initialized flag keeps a second awake
 * call from finding the widgets and hooking the button again.
 */
using UnityEngine;

using Net = Evrera.Net;

namespace Game
{
	public class PVPInviteeItem : Evrera.GridItemBase2
	{
		private UILabel _txtName = null;
		private UITexture _character_0 = null;
		private UITexture _profilePic = null;
		private bool _initialized = false;
		private bool _disabled = false;
		private Evrera.ButtonForNGUI _btnYes = null;
		private UISprite _spBG = null;
		/// <summary>
		/// Captured at awake so that odd-indexed rows can be put back to the prefab's own
		/// background color after even rows have been tinted.
		/// </summary>
		private Color _originBgColor;
		private int _slotNum;
		private string _mid;
		private bool _bOnInvitee;

		override protected void _onAwake ()
		{
			if( _initialized ){
				return;
			}
			base._onAwake ();
			_txtName = Finder.findChild<UILabel>( transform, "txtName" );
			_character_0 = Finder.findChild<UITexture>( transform, "character_0" );
			_profilePic = Finder.findChild<UITexture>( transform, "profilePic" );
			_btnYes = Finder.findChild<Evrera.ButtonForNGUI>( transform, "btnYes" );
			_spBG = Finder.findChild<UISprite> (transform, "spBG");
			_originBgColor = _spBG.color;
			
			_btnYes.onMouseEvent = _onBtnMouseEvent; 
			_initialized = true;
		}

		#region EVENT
		void _onBtnMouseEvent ( Evrera.MouseEvent2D evt )
		{
			if( evt.type != TouchState.MOUSE_CLICK ){
				return;
			}
			// A click is acted on only when onMouseEvent has been assigned and the click came from
			// the yes button.
			if( onMouseEvent != null && evt.target == _btnYes ){
				// This flag blocks further invites from this row until _onInviteResponse runs.
				if( _bOnInvitee ){
					return;
				}
				
				_bOnInvitee = true;
				
				Evrera.Net.Http http = new Net.Http();
								
				http.addParam( new Api.STMatchInvite()
				{
					matchKey = SharedPVPJoinData.instance.joinToken.matchKey,
					inviteeMid = _mid,
					position = _slotNum,
				});
				
				http.send( "match/invite", "get", _onInviteResponse);
			}	
		}
		
		void _onInviteResponse ( Api.Response res )
		{
			if(res.code == 200) {
				if( res.msg == "SUCCESS" ) {
					Evrera.WindowParam param = new Evrera.WindowParam();
					param [ "msg" ] = Languages.instance.find( "INVITE_SUCCESS" );
					param.onClose = _onInviteeSuccess;
					param.aniType = Evrera.WindowAniType.THREAD_DROP;
					WindowsManager.instance.ShowMsgDialog(param);
				}
			} else if(res.code == 957) {
			} else {
				Evrera.WindowParam param = new Evrera.WindowParam();
				param ["msg"] = Languages.instance.find( "WIFI_ERROR" );
				param.aniType = Evrera.WindowAniType.THREAD_DROP;
				WindowsManager.instance.ShowMsgDialog(param);
			}
			// Cleared for every response code, so once any answer arrives the row can send another
			// invite.
			_bOnInvitee = false;
		}
		
		void _onInviteeSuccess( Net.BaseModel m )
		{
		}
		
		#endregion
		
		override protected void _onSetModel()
		{
		}
		
		override public bool enable
		{
			set{
				base.enable = value;
				// Disabling the row also hides the yes button's game object, so a disabled row
				// cannot send an invite.
				_btnYes.gameObject.SetActive( value );
			}
		}
		
		override public void display()
		{
			if(param == null)
				return;

			_mid = param[ "mid" ].ToString();
			_slotNum = System.Convert.ToInt32( param["slotnum"] );
			_txtName.text = param[ "name" ].ToString();
			ProfileLoaderManager.instance.load( _mid, param[ "picUrl" ].ToString(), _profilePic );

			// MakePixelPerfect resizes the texture to its image, so the scale saved here is put
			// back afterwards to keep the row layout. Only the first character in the array is
			// shown.
			Vector3 origin_0 = _character_0.transform.localScale;

			Api.EnumCharacter[] character = param["characters"] as Api.EnumCharacter[];
			if( character != null && 0 < character.Length ){
				_character_0.mainTexture = CharacterInspector.instance.getTexture( character[0].ToString() );
				
				_character_0.MakePixelPerfect();
				_character_0.transform.localScale = origin_0;
			}
						
			// Example: rows with modelIndex 0, 2 or 4 get the tint (255, 235, 204), and rows 1 and
			// 3 keep the original color.
			if(modelIndex%2 == 0) {
				_spBG.color = new Color(1.0f, 235.0f/255.0f, 204.0f/255.0f);
			} else {
				_spBG.color = _originBgColor;
			}
		}
	}
}
