/*
 * Controls one seat in the PVP room. The seat shows either an Invited view, with a looping waiting
 * label and an invite button, or a Player view, with a joined player's name, score, profile
 * picture and main character. reset switches to the Invited view and clears the player fields.
 * _playerSlotSetting switches to the Player view, fills it from a userInfo, and stores a
 * PlayerProfile in SharedIngameData as the local or the other player's profile, chosen by
 * comparing mid. The invite button opens PVPInviteeWindow with this seat's number, but only when
 * the join token marks the user as host. setSlotNum should therefore be called before that button
 * is clicked.
 */
using UnityEngine;
using System;

using Http = Evrera.Net.Http;
using Net = Evrera.Net;
using Json = Evrera.Net.Json;

namespace Game
{
    /// <summary>
    /// Background colors for a seat: the normal color is applied by reset and the local-player
    /// color by mySlotSet. Both are currently white.
    /// </summary>
    public static class battleAtlasPath
    {
        // 배틀 카울 기본 색.
        public static Color SP_PATH_COLOR_NORMAL = Color.white;
        // 배틀 카울 내 색
        public static Color SP_PATH_COLOR_ME = Color.white;
    }
    
	public class PVPRoomPlayerSlot : Evrera.MonoObject
	{
		private const	string				PROFILE_URL = "https://graph.facebook.com/";

		private int						_nSlotNum					= 0;
		public	bool						bHost							= false;
		
		// 셀 부분
		private UIWidget		 		_player						= null;
		private	UIWidget				_invited					= null;
		
		private	UISprite				_spBG								= null;
		private	UISprite				_spHost							= null;
		public	UITexture				spMainCharacter					= null;
		private	UITexture				_textureProfile					= null;
		
		private	UILabel				_txtName							= null;
		private	UILabel				_txtRecord						= null;
		
		private Evrera.ButtonForNGUI	_btnInvited				= null;
		
		private	TypewriterEffect	_waitAni = null;
		/// <summary>
		/// Longest length the waiting label may reach. Once the typewriter text grows past 10
		/// characters, _onUpdate restarts the effect, so it loops for as long as the Invited view
		/// is active.
		/// </summary>
		private int _originWaitLabelCnt = 10;
		
		override protected void _onAwake()
		{
			base._onAwake();
			
			// Runs before the widget fields are assigned, because it finds its label by a path
			// from the root transform.
			_labelInitialized();
			
			_player								= Finder.findChild<UIWidget>(transform,"Player");	
			_invited							= Finder.findChild<UIWidget>(transform,"Invited");
			
			_waitAni =			Finder.findChild<TypewriterEffect>( _invited.transform, "waiting");
			
			_spBG								= Finder.findChild<UISprite>(_player.transform,"SpBG");
			
			spMainCharacter						= Finder.findChild<UITexture>(transform,"Player/SpMainCharacter");
			_textureProfile						= Finder.findChild<UITexture>(transform,"Player/TextureProfile");
			
			_txtName							= Finder.findChild<UILabel>(_player.transform,"Name");
			_txtRecord							= Finder.findChild<UILabel>(_player.transform,"TxtRecord");
			
			_btnInvited							= Finder.findChild<Evrera.ButtonForNGUI>(_invited.transform, "BtnInvited");
			_btnInvited.onMouseClick			= _onClickBtn;
			
		}
		
		override protected void _onDestroy()
		{
			base._onDestroy();
			_btnInvited = null;
		}
		
		override protected void _onUpdate()
		{
			base._onUpdate ();

			if( _invited.gameObject.activeSelf && _waitAni != null &&
				_originWaitLabelCnt < _waitAni.GetComponent<UILabel>().text.Length){
				_waitAni.ResetToBeginning();
			}
		}

		private void _labelInitialized()
		{
			UILabel btnInvited = Finder.findChild<UILabel>(transform,"Invited/BtnInvited/Label");
			btnInvited.text = Languages.instance.find( "STAGE_LABEL_PLAYOTHERS_ROOM_INVITE" );
		}
			
		public void reset()
    	{
    		_invited.gameObject.SetActive(true);
    		_player.gameObject.SetActive(false);
			
			spMainCharacter.mainTexture		= null;
    		_spBG.color							= battleAtlasPath.SP_PATH_COLOR_NORMAL;
    		
    		_textureProfile.mainTexture		= null;
    		
    		_txtName.text						= string.Empty;
    		_txtRecord.text						= "0";
    		bHost							= false;
    	}
    	
    	public void setInviteeBtn(bool bActivation)
    	{
    		_btnInvited.gameObject.SetActive(bActivation);
    	}
    	
		/// <summary>
		/// mySlotSetting and joinPlayerSetting do the same thing: both hand straight to
		/// _playerSlotSetting.
		/// </summary>
		public void mySlotSetting( userInfo data )
		{
			_playerSlotSetting(data);
		}
		
		public void joinPlayerSetting( userInfo data )
		{
			_playerSlotSetting(data);
		}

		private void _playerSlotSetting( userInfo data )
    	{
    		_player.gameObject.SetActive(true);
    		_invited.gameObject.SetActive(false);
    		
    		// The view has already switched to Player at this point, so a null data leaves
    		// whatever name, score and textures were set before.
    		if(data == null)
				return;

    		if(string.IsNullOrEmpty(data.name))
    		{
    			_txtName.text = string.Empty;	
    		}
    		else
    		{	
				_txtName.text = data.name;	
    		}
    		
			_txtRecord.text = data.matchRanking.score.ToString();
    		
    		// An empty or null picture URL loads the common_profile_none texture from Resources
    		// instead of calling the loader.
    		if(data.matchRanking.gameFriend.pictureUrl == string.Empty || data.matchRanking.gameFriend.pictureUrl == null)
			{
				_textureProfile.mainTexture = Resources.Load<Texture>("common_profile_none");
			}
			else
			{
                ProfileLoaderManager.instance.load( data.matchRanking.gameFriend.mid, data.matchRanking.gameFriend.pictureUrl, _textureProfile);
			}

			PlayerProfile profile		= new PlayerProfile();
			profile.displayName			= data.name;
			profile.ProfileURL			= data.matchRanking.gameFriend.pictureUrl;
			profile.mid					= data.mid;

			// Only the player whose mid matches the logged-in player's mid becomes playerProfile;
			// any other player overwrites anotherPlayerProfile.
			if(data.mid == Player.instance.m.mid) {
				SharedIngameData.instance.playerProfile = profile;
			}
			else {
				SharedIngameData.instance.anotherPlayerProfile = profile;
			}
			string[] character				= new string [2] { "0", "0" };

            character[0] =  data.matchRanking.character.character;
       
			Api.EnumCharacter[] charIndex	= new Api.EnumCharacter[2];
			// Enum.Parse throws when the character string is null or matches no EnumCharacter name
			// or value, and the main texture is then not set. Only index 0 of both two-element
			// arrays is filled and used.
			charIndex[0]					= (Api.EnumCharacter)Enum.Parse(typeof(Api.EnumCharacter), character[0]);

			// 메인 캐릭터를 보여줌
			spMainCharacter.mainTexture		= CharacterInspector.instance.getTexture( charIndex[0].ToString() );
    	}
		
		private void _onClickBtn( Evrera.MouseEvent2D evt )
		{
			if( evt.target == _btnInvited ){
				// Clicks from a player who is not the host are ignored.
				if( !SharedPVPJoinData.instance.joinToken.host ){
					return;
				}
				
				Evrera.WindowParam param = new Evrera.WindowParam();
				param.aniType = Evrera.WindowAniType.THREAD_DROP;
				param[ "slotNum" ] = _nSlotNum;
				WindowsManager.instance.show<PVPInviteeWindow>( "ui/ui_pvpInviteWindow", param, true, true );
			}
		}
    	
    	public void mySlotSet()
    	{
    		_spBG.color							= battleAtlasPath.SP_PATH_COLOR_ME;
    	}
    	
    	public void setSlotNum(int nNum)
    	{
    		_nSlotNum							= nNum;
    	}
    	
		public int getSlotNum()
		{
    		return _nSlotNum;
    	}
	}

	/// <summary>
	/// Holds the player data a seat is filled from. The seat reads only mid, name and matchRanking
	/// (score, character, gameFriend picture URL and mid).
	/// </summary>
	public class userInfo
	{
		public string mid { get; set; }
		public string name { get; set; }
		public int win { get; set; }
		public int lose { get; set; }
		public int rank { get; set; }
		public bool mine { get; set; }
		public bool npc { get; set; }
		public Api.MMatchRanking matchRanking { get; set; }
	}
}
