/*
 * Shows the local player's card in the competition lobby: name, score, profile picture and main
 * character texture. Awake sets the localized captions, finds the widgets and clears them with
 * onInit. CompetitionWindow then calls setUserInfo each time it decrypts this player's entry.
 * setUserInfo also writes the display name into SharedPVPJoinData, a shared instance outside this
 * class.
 */
using Evrera;
using UnityEngine;
using Evrera.Net;
using Character;
using Api;

namespace Game
{    
    public class CompetitionSlot : MonoBehaviour
    {
        // Profile api url
        private const string PROFILE_URL							= "https://graph.facebook.com/";
        
        //========================================
        // private variable
        //========================================
        private UIWidget						_containerInfo;
        private UITexture                       _textureProfile;
        public UITexture						_spMainCharacter;
        private UILabel							_txtName;
        private UILabel							_txtScore;
        private UILabel							_txtWin;
        private UILabel							_txtLose;

        /// <summary>
        /// Set to true by CompetitionWindow when this player sits at index 0 of the match's player
        /// list; this class never resets it.
        /// </summary>
        public bool             bHost           = false;

        //==================================================
        /// <summary>
        /// MonoBehaviour
        /// </summary>
        //==================================================
        #region MonoBehaviour
        private void OnDestroy()
        {
        }

        private void Awake()
        {
            // Captions are filled before the data widgets are looked up; they are separate labels
            // nested under the record, win and lose labels.
            _labelInitialized();

            _containerInfo							= Finder.findChild<UIWidget>( transform, "ContainerInfo");
            _textureProfile							= Finder.findChild<UITexture>( transform, "ContainerInfo/TextureProfile");
            _spMainCharacter						= Finder.findChild<UITexture>( transform, "ContainerInfo/SpMainCharacter");
            _txtName								= Finder.findChild<UILabel>( transform, "ContainerInfo/TxtName");
            _txtScore								= Finder.findChild<UILabel>( transform, "ContainerInfo/TxtRecord");
            _txtWin                                 = Finder.findChild<UILabel>( transform, "ContainerInfo/TxtWin");
            _txtLose                                = Finder.findChild<UILabel>( transform, "ContainerInfo/TxtLose");
            
            onInit();
        }

        private void _labelInitialized()
        {
            UILabel label_rank								= Finder.findChild<UILabel>( transform, "ContainerInfo/TxtRecord/lbRank");
            label_rank.text									= Languages.instance.find( "LABEL_BOARD_RANK_TEXT");
            UILabel label_win								= Finder.findChild<UILabel>( transform, "ContainerInfo/TxtWin/lbWin");
            label_win.text									= Languages.instance.find( "LABEL_BOARD_WIN_TEXT");
            UILabel label_lose								= Finder.findChild<UILabel>( transform, "ContainerInfo/TxtLose/lbLose");
            label_lose.text									= Languages.instance.find( "LABEL_BOARD_LOSE_TEXT");
        }
        #endregion // MonoBehaviour

        #region Public Method

        /// <summary>
        /// Clears the picture, character, name and score but not the container's visibility.
        /// CompetitionWindow calls it on a player-change message, before new data arrives.
        /// </summary>
        public void onInit()
        {
            _textureProfile.mainTexture					= null;
            _spMainCharacter.mainTexture				= null;
            _txtName.text								= string.Empty;
            _txtScore.text								= string.Empty;
        }

        public void setUserInfo(userInfo data)
        {
            // Null data leaves the slot exactly as it is.
            if (data == null)
            {
                return;
            }

            // Without matchRanking, the shared display name becomes "no_Name", the name label is
            // blanked and the score shows 0.
            if (data.matchRanking != null)
            {
                SharedPVPJoinData.instance.displayName	= data.name;
                _txtName.text							= data.name;
                _txtScore.text							= data.matchRanking.score.ToString();
            }
            else
            {
                SharedPVPJoinData.instance.displayName	= "no_Name";
                _txtName.text							= string.Empty;
                _txtScore.text							= "0";
            }

            // profileURL 
            if (data.matchRanking == null || data.matchRanking.gameFriend.pictureUrl == string.Empty || data.matchRanking.gameFriend.pictureUrl == null )
            {
                _textureProfile.mainTexture = Resources.Load<Texture>( "common_profile_none");
            }
            else
            {
                ProfileLoaderManager.instance.load( data.matchRanking.gameFriend.mid, data.matchRanking.gameFriend.pictureUrl, _textureProfile);
            }

            if (data.matchRanking != null)
            {
                // The character field must be a numeric string, since int.Parse throws on anything
                // else. For example, "3" becomes EnumCharacter value 3, and that value's name
                // selects the texture.
                EnumCharacter mainCharacter							= (EnumCharacter)int.Parse( data.matchRanking.character.character);
                _spMainCharacter.mainTexture						= CharacterInspector.instance.getTexture( mainCharacter.ToString());
            }
                        
            _containerInfo.gameObject.SetActive( true);
        }

        #endregion // Public Method
    }
}
