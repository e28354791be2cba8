/*
 * Shows one slot of the cooperation room: an invite view while empty and a player card once data
 * arrives. Awake sets the localized captions, finds the widgets, wires the invite button and calls
 * _onInit to reset to the invite view. setUserInfo switches to the player view, fills the name,
 * score, picture and main character texture, and stores a PlayerProfile in SharedIngameData. That
 * profile is stored as either this player's or the other player's. The slot number and the "me"
 * color are set by callers and are only stored or shown here.
 */
using Evrera;
using UnityEngine;
using Evrera.Net;
using Character;
using Api;
using System;

namespace Game
{    
    public class CooperationSlot : MonoBehaviour
    {
        // Profile api url
        private const string PROFILE_URL							= "https://graph.facebook.com/";
        
        //========================================
        // private variable
        //========================================
        private UIWidget						_containerInvite;
        private UIWidget						_containerInfo;
        
        private ButtonForNGUI					_btnInvite;

        private UITexture						_spMainCharacter;
        private UISprite						_spHost;            
        private UISprite						_spBG;

        private UITexture                       _textureProfile;
        private UILabel							_txtName;
        private UILabel							_txtWin;
        private UILabel							_txtLose;
        private UILabel							_txtRecord;
        /// <summary>
        /// Only stored and returned by setSlotNum and getSlotNum; it defaults to 0.
        /// </summary>
        private int                             _nSlotNum = 0;

        /// <summary>
        /// Public flags set from outside; nothing in this class reads them.
        /// </summary>
        public bool             bHost       = false;
        public bool             bMine       = false;

        #region MonoBehaviour

        private void OnDestroy()
        {
            // Drops the click handler that Awake set.
            _btnInvite.onMouseClick			= null;
        }

        private void Awake()
        {
            _labelInitialized();
            _containerInvite					= Finder.findChild<UIWidget>( transform, "Invited");
            _containerInfo						= Finder.findChild<UIWidget>( transform, "Player");
            _spMainCharacter					= Finder.findChild<UITexture>( transform, "Player/SpMainCharacter");
            _spBG								= Finder.findChild<UISprite>( transform, "Player/SpBG");
            _spHost								= Finder.findChild<UISprite>( transform, "Player/SpHost");
            _textureProfile						= Finder.findChild<UITexture>( transform, "Player/TextureProfile");
            _txtName							= Finder.findChild<UILabel>( _containerInfo.transform, "Name");
            _txtWin                             = Finder.findChild<UILabel>( _containerInfo.transform, "TxtWin");
            _txtLose                            = Finder.findChild<UILabel>( _containerInfo.transform, "TxtLose");
            _txtRecord                          = Finder.findChild<UILabel>( _containerInfo.transform, "TxtRecord");
            _btnInvite							= Finder.findChild<ButtonForNGUI>( _containerInvite.transform, "BtnInvited");
            _btnInvite.onMouseClick				= _onClickBtn;

            _onInit();
        }
        #endregion // MonoBehaviour

        #region Public Method

        /// <summary>
        /// Puts the slot back in invite mode: invite view on, player view off, character and name
        /// cleared, and the background set to the normal color, which also undoes setSlotMe.
        /// </summary>
        public void _onInit()
        {
            _containerInvite.gameObject.SetActive(true);
            _containerInfo.gameObject.SetActive(false);
            
            _spMainCharacter.mainTexture		= null;
            _spBG.color							= battleAtlasPath.SP_PATH_COLOR_NORMAL;
            _txtName.text						= string.Empty;
        }

        private void _labelInitialized()
        {
            UILabel label_btnInvited					= Finder.findChild<UILabel>( this.transform, "Invited/BtnInvited/Label");
            label_btnInvited.text						= Languages.instance.find( "STAGE_LABEL_PLAYOTHERS_ROOM_INVITE");

            UILabel label_rank							= Finder.findChild<UILabel>( this.transform, "Player/TxtRecord/lbRank");
            label_rank.text								= Languages.instance.find( "LABEL_BOARD_RANK_TEXT");
            UILabel label_win							= Finder.findChild<UILabel>( this.transform, "Player/TxtWin/lbWin");
            label_win.text								= Languages.instance.find( "LABEL_BOARD_WIN_TEXT");
            UILabel label_lose							= Finder.findChild<UILabel>( this.transform, "Player/TxtLose/lbLose");
            label_lose.text								= Languages.instance.find( "LABEL_BOARD_LOSE_TEXT");
        }

        private void _onClickBtn( MouseEvent2D evt)
        {
            if( evt.target == _btnInvite)
            {
                // The invite button only calls WindowsManager.beingDeveloped.
                WindowsManager.instance.beingDeveloped();
            }
        }

        public void setUserInfo( userInfo data)
        {
            // Null data leaves the slot in its current view.
            if ( data == null)
            {
                return;
            }

            _containerInvite.gameObject.SetActive(false);
            _containerInfo.gameObject.SetActive(true);

            // name
            if ( string.IsNullOrEmpty( data.name))
            {
                _txtName.text               = string.Empty;
            }
            else
            {
                _txtName.text               = data.name;
            }

            // matchRanking and its gameFriend are read without null checks, so the data passed in
            // must carry them.
            _txtRecord.text                 = data.matchRanking.score.ToString();

            // profileURL 
            if (data.matchRanking.gameFriend.pictureUrl == string.Empty || data.matchRanking.gameFriend.pictureUrl == null )
            {
                _textureProfile.mainTexture = Resources.Load<Texture>( "common_profile_none");
            }
            else
            {
                ProfileLoaderManager.instance.load( data.matchRanking.gameFriend.mid, data.matchRanking.gameFriend.pictureUrl, _textureProfile);
            }

            // The profile is routed by mid: the local player's entry goes to playerProfile and any
            // other to anotherPlayerProfile. A later slot with a different mid replaces the
            // earlier other profile.
            PlayerProfile playerProfile     = new PlayerProfile();
            playerProfile.displayName       = data.name;
            playerProfile.ProfileURL        = data.matchRanking.gameFriend.pictureUrl;
            playerProfile.mid               = data.mid;
            
            if (data.mid == Player.instance.m.mid)
            {
                SharedIngameData.instance.playerProfile = playerProfile;
            }
            else
            {
                SharedIngameData.instance.anotherPlayerProfile = playerProfile;
            }

            string[] mainCharacterName      = {"0", "0"};                        //주 캐릭터이름, 서브 캐릭터이름
            mainCharacterName[0]            = data.matchRanking.character.character;
            
            EnumCharacter[] mainCharacter   = new EnumCharacter[2];    
            // Enum.Parse accepts either a member name or a numeric string such as "3", and throws
            // on a value that matches neither.
            mainCharacter[0]                = (EnumCharacter)Enum.Parse( typeof(EnumCharacter), mainCharacterName[0]);	//스트링 enum으로 변경
            
            _spMainCharacter.mainTexture                        = CharacterInspector.instance.getTexture( mainCharacter[0].ToString());								// 스트링으로 캐릭터 매칭시켜서 던져줌.
        }

        public void setSlotNum( int nNum)
        {
            _nSlotNum = nNum;
        }

        public int getSlotNum()
        {
            return _nSlotNum;
        }

        /// <summary>
        /// Marks the slot as the local player's by its background color; _onInit resets it.
        /// </summary>
        public void setSlotMe()
        {
            _spBG.color = battleAtlasPath.SP_PATH_COLOR_ME;
        }

        #endregion // Public Method
    }
}
