/*
 * Shows the end-of-competition result: the top ranker and the local player on two podium places,
 * plus the reward won. Closing it leaves the match socket and returns to the everyday scene. init
 * finds the widgets, wraps the two place transforms in PlaceData helpers, fills them from the
 * STCompetitionResult passed in param, and then starts _doAni. _doAni first hides everything it
 * will reveal. It then lands the first-place character, lands the player's character unless the
 * player is the top ranker, and finally pops in the reward title and the reward. _getRewardType
 * and _isMyTopRanker are read both while filling and while animating, so both stages agree on what
 * is shown.
 */
using System.Collections;
using Character;
using Evrera;
using UnityEngine;

namespace Game
{
    public class CompetitionResultWindow : MonoWindow
    {
        /// <summary>
        /// Selects which reward widget is shown, as decided by _getRewardType; a character reward
        /// wins over an item when both are set.
        /// </summary>
        public enum RewardType
        {
            None	= 0,
            Item	= 1,
            Character = 2
        }

        /// <summary>
        /// Wraps one podium place: rank text, name, profile picture, frame, Spine avatar, landing
        /// tween and smoke, all found under the given transform by fixed child paths. One instance
        /// is made for the first place and one for the player's place.
        /// </summary>
        private class PlaceData
        {
            /// <summary>
            /// Full landing length in seconds. coroutineLandingAnim splits it 25% / 25% / 50%, so
            /// with 0.4 the impact sound plays at 0.1 s, the smoke appears at 0.2 s and the
            /// coroutine ends at 0.4 s.
            /// </summary>
            private static readonly float TWEEN_DURATION = 0.4f;

            private UILabel						_txtRank;
            private UILabel 					_txtStaticRank;
            private UILabel						_txtName;
            private UITexture					_texProfile;
            private UISprite                    _spFrame;
            private Spine.Unity.SkeletonAnimation _spine;
            private TweenPosition				_tw;
            private GameObject					_smokeEffect;

            private Transform					_tr;

            public PlaceData( Transform tr)
            {
                _tr				= tr;

                _txtRank		= Finder.findChild<UILabel>( tr, "txtRank");
                _txtStaticRank	= Finder.findChild<UILabel>( tr, "txtRank/txtStaticRank");
                _txtName		= Finder.findChild<UILabel>( tr, "profile/txtName");
                _texProfile		= Finder.findChild<UITexture>( tr, "profile/texProfile");
                _spine			= Finder.findChild<Spine.Unity.SkeletonAnimation>( tr, "spine");
                // The tween sits on the same "spine" object as the avatar, so the landing moves
                // the avatar itself.
                _tw				= Finder.findChild<TweenPosition>( tr, "spine");
                _smokeEffect	= Finder.findChild( tr, "smokeEffect").gameObject;
                _spFrame		= Finder.findChild<UISprite>( tr, "profile/spProfileRound");
            }

            public string rank
            {
                get { return _txtRank.text; }
                set { _txtRank.text = value; }
            }

            public string staticRank
            {
                get { return _txtStaticRank.text; }
                set { _txtStaticRank.text = value; }
            }

            public string name
            {
                get { return _txtName.text; }
                set { _txtName.text = value; }
            }

            public Transform transform {
                get {return _tr;}
            }

            public void loadProfile( string strMid, string url)
            {
                ProfileLoaderManager.instance.load( strMid, url, _texProfile);
            }

            public void setCharSpine( Api.STUserCharacter userCharacter)
            {
                // The avatar is chosen by the character enum's name string.
                AvatarSystem.instance.change( _spine.gameObject, userCharacter.character.ToString(), false);
            }

            public void SetFrame( int nGrade )
            {
                // The frame sprite name is built from the grade, e.g. grade 3 gives
                // "profile_frame_grade_3", so the atlas needs a sprite for each grade the server
                // sends.
                _spFrame.spriteName = "profile_frame_grade_" + nGrade.ToString();
            }

            /// <summary>
            /// Replays the landing from the start on each call: smoke off, tween reset and played,
            /// then the timed waits. Callers yield on it, so the next place lands only after this
            /// one has finished.
            /// </summary>
            public IEnumerator coroutineLandingAnim()
            {
                _smokeEffect.SetActive( false);

                _tw.ResetToBeginning();
                _tw.PlayForward();
                _tw.duration = TWEEN_DURATION;

                // 찍히는 순간
                yield return new WaitForSeconds( TWEEN_DURATION*0.25f);
                SoundManager.instance.play( "se_84");

                // 먼지
                yield return new WaitForSeconds( TWEEN_DURATION*0.25f);
                _smokeEffect.SetActive( true);

                // 랜딩 에니메이션 끝날 때
                yield return new WaitForSeconds( TWEEN_DURATION*0.50f);
            }

            public void setActiveRank( bool value)
            {
                _txtRank.gameObject.SetActive( value);
            }
            public void setActiveSpine( bool value)
            {
                _spine.gameObject.SetActive( value);
            }
        }

        /// <summary>
        /// Read from param in _initCompetitionResult. It stays null if the param is missing or of
        /// another type; the places then keep their prefab text, and _getRewardType returns None.
        /// </summary>
        private Api.STCompetitionResult		_competitionResult;

        private ButtonForNGUI				_btnClose;
        private ButtonForNGUI				_btnOK;
        private ParticleSystem				_explosionEffect;
        private GameObject					_rewardTitle;
        
        private GameObject					_rewardItem;
        private GameObject					_rewardCharacter;

        private UISprite					_spRewardIcon;
        private UILabel						_txtRewardValue;

        /// <summary>
        /// Podium helpers built in init; _myData's block is hidden when the player is the top
        /// ranker.
        /// </summary>
        private PlaceData					_firstData;
        private PlaceData					_myData;
        
        //==================================================
        // MonoBehaviour
        //==================================================
        #region MonoBehaviour
        protected override void _onAwake()
        {
            base._onAwake();

            _createClearEffect();
        }

        /// <summary>
        /// Loads the clear particle prefab, parents it under this window at scale 640 and raised
        /// 640 units, and plays it once on awake. It is named "clearEffect" so the following lookup
        /// finds it by that name.
        /// </summary>
        private void _createClearEffect()
        {
            GameObject o	= Instantiate( AssetBundleManager.instance.loadFromFile<GameObject>( "ui/clearEffect"));
            o.transform.parent = this.transform;
            o.transform.localScale		= new Vector3( 640, 640, 640);
            o.transform.localPosition	= new Vector3( 0, 640, 0);
            o.name						= "clearEffect";

            ParticleSystem ps	= Finder.findChild<ParticleSystem>( transform, "clearEffect");
            ps.Play();
        }

        protected override void _onDestroy()
        {
            base._onDestroy();
            
            _btnClose.onMouseClick = null;
        }

        #endregion // MonoBehaviour

        //==================================================
        // MonoWindow
        //==================================================
        #region MonoWindow

        public override void init()
        {
            base.init();
            SoundManager.instance.play( "se_0");
            
            // Both the close and OK buttons lead to hide, which leaves the room and changes the
            // scene.
            _btnClose					= Finder.findChild<ButtonForNGUI>( this.transform, "foundation/btnClose");
            _btnClose.onMouseClick		= _onClickClose;

            _btnOK						= Finder.findChild<ButtonForNGUI>( this.transform, "btnOK");
            _btnOK.onMouseClick			= _onClickClose;

            // 보상 관련
            _rewardTitle				= Finder.findChild( transform, "reward/rewardTitle").gameObject;
            _rewardCharacter			= Finder.findChild( transform, "reward/character").gameObject;
            _rewardItem					= Finder.findChild( transform, "reward/item").gameObject;
            _spRewardIcon				= Finder.findChild<UISprite>( this.transform, "reward/item/spIcon");
            _txtRewardValue				= Finder.findChild<UILabel>( this.transform, "reward/item/txtValue");

            _firstData					= new PlaceData( Finder.findChild( this.transform, "firstPlace"));
            _myData						= new PlaceData( Finder.findChild( this.transform, "myPlace"));

            // Order matters: the result is filled before _doAni starts. _doAni's first step runs
            // synchronously inside StartCoroutine and hides the rank, avatar and reward objects
            // this call just turned on.
            _initCompetitionResult();
            _initExplosionEffect();
            _initialized				= true;

            StartCoroutine( _doAni());
        }

        #endregion // MonoWindow

        /// <summary>
        /// Maps a rank to display text. Ranks 1 to 3 use their own language keys; any other rank
        /// formats the "RANK_4" pattern with the number, e.g. rank 7 passes "7" into it.
        /// </summary>
        string getRankGrade(int nRank)
        {
            switch(nRank)
            {
                case 1:
                    return Languages.instance.find("RANK_1");
                case 2:
                    return Languages.instance.find("RANK_2");
                case 3:
                    return Languages.instance.find("RANK_3");
                default:
                    return string.Format(Languages.instance.find("RANK_4"), nRank.ToString());
            }
        }

        private void _initCompetitionResult()
        {
            // param is read twice: first a null check, then a type-checked cast. Either failure
            // returns before any widget is filled.
            if( param["competitionResult"] == null)
            {
                return;
            }

            _competitionResult		= param["competitionResult"] as Api.STCompetitionResult;
            if( _competitionResult == null)
            {
                return;
            }

            // When the player is first, the first-place block is moved to the local origin and the
            // player's block is hidden, so only one podium is shown.
            if( _isMyTopRanker())
            {
                _firstData.transform.localPosition	= Vector3.zero;
                _myData.transform.gameObject.SetActive(false);
            }

            // 1등 등수		: 오름차순이라서 고정
            _firstData.rank				= Languages.instance.find("RANK_1");
            _firstData.staticRank		= string.Empty;
            // 1등 이름		: 닉네임
            _firstData.name				= _competitionResult.topRanker.displayName;
            // 1등 프로필	: 사진
            _firstData.loadProfile( _competitionResult.topRanker.mid, _competitionResult.topRanker.pictureUrl);
            // 1등 캐릭터	: 아바타
            _firstData.setCharSpine( _competitionResult.topRanker.userCharacter);
            _firstData.SetFrame( _competitionResult.topRanker.leagueGrade);

            // 내 등수
            _myData.rank				= getRankGrade(_competitionResult.rank);
            _myData.staticRank			= string.Empty;
            // 내 이름		: 닉네임
            _myData.name				= _competitionResult.mine.displayName;
            // 내 프로필	: 사진
            _myData.loadProfile( _competitionResult.mine.mid, UnityEngine.WWW.UnEscapeURL(Player.instance.pictureUrl));
            // 내 캐릭터	: 아바타
            _myData.setCharSpine( _competitionResult.mine.userCharacter);
            _myData.SetFrame( _competitionResult.mine.leagueGrade);

            // 보상
            _rewardCharacter.SetActive( false);
            _rewardItem.SetActive( false);

            RewardType rewardType		= _getRewardType();
            if( rewardType == RewardType.Character)
            {
                _rewardCharacter.SetActive( true);
                AvatarSystem.instance.change( _rewardCharacter, _competitionResult.reward.character.ToString(), false);
            }

            else if( rewardType == RewardType.Item)
            {
                // The item row is looked up by the reward's goodsType. An unknown type returns
                // early and leaves the item reward hidden.
                MCsvItem item	= ProductInspector.instance.findItemRow( _competitionResult.reward.goodsType);
                if( item == null)
                {
                    return;
                }

                _rewardItem.SetActive( true);

                _spRewardIcon.spriteName	= item.imgcode;
                _txtRewardValue.text		= "x" + GlobalUtils.numberWithCommas( _competitionResult.reward.amount);
            }
        }

        // 나의 데이터가 1등인지 확인
        private bool _isMyTopRanker()
        {
            // Returns false when there is no result or no top ranker, so the player's place stays
            // visible in those cases.
            if( _competitionResult == null || _competitionResult.topRanker == null)
            {
                return false;
            }

            // The comparison is by mid against the local player's m.mid.
            return _competitionResult.topRanker.mid == Player.instance.m.mid;
        }

        // 어떤 보상인지
        private RewardType _getRewardType()
        {
            // Checks run in this order: a missing reward gives None; a character other than NONE
            // gives Character even if goodsType is also set; otherwise a non-null goodsType gives
            // Item.
            if( _competitionResult == null || _competitionResult.reward == null)
            {
                return RewardType.None;
            }

            if( _competitionResult.reward.character != Api.EnumCharacter.NONE)
            {
                return RewardType.Character;
            }

            if( _competitionResult.reward.goodsType != null)
            {
                return RewardType.Item;
            }

            return RewardType.None;
        }
        
        // 폭발 이펙트 초기화
        private void _initExplosionEffect()
        {
            // Instantiates the bonus explosion particle and places it at zero local position and
            // unit scale under the transform found at "reward/spIcon".
            GameObject o	= AssetBundleManager.instance.loadFromFile<GameObject>( "ui/bounsExplosion 1");
            _explosionEffect				= Instantiate( o).GetComponent<ParticleSystem>();
            _explosionEffect.transform.parent = transform.Find( "reward/spIcon");
            _explosionEffect.transform.localPosition	= Vector3.zero;
            _explosionEffect.transform.localScale		= Vector3.one;
        }

        /// <summary>
        /// Reveal timeline: at 0.6 s the first place lands (0.4 s), then the player's place if the
        /// player is not the top ranker (0.4 s). At 1.4 s the title pops from 3x to 1x over 0.2 s,
        /// a sound plays at 1.6 s, the reward pops at 1.8 s, and a second sound plays at 2.0 s.
        /// </summary>
        private IEnumerator _doAni()
        {
            _preDoAniHideObj();

            yield return new WaitForSeconds( 0.6f);

            _firstData.setActiveRank( true);
            _firstData.setActiveSpine( true);
            // Yielding on the nested coroutine makes the second landing wait until the first has
            // finished.
            yield return StartCoroutine( _firstData.coroutineLandingAnim());
            
            if( _isMyTopRanker() == false)
            {
                _myData.setActiveRank( true);
                _myData.setActiveSpine( true);
                yield return StartCoroutine( _myData.coroutineLandingAnim());
            }

            _rewardTitle.SetActive( true);
            // TweenScale.Begin targets scale 1; setting from afterwards makes the title shrink
            // from 3x rather than from its current scale.
            TweenScale ts	= TweenScale.Begin( _rewardTitle, 0.2f, Vector3.one);
            ts.from			= Vector3.one * 3.0f;

            yield return new WaitForSeconds( 0.2f);

            SoundManager.instance.play( "se_DA02066");

            yield return new WaitForSeconds( 0.2f);

            // The reward type is read again so it matches what _initCompetitionResult set up. With
            // None nothing pops in, but the closing sound still plays.
            RewardType rewardType		= _getRewardType();
            if( rewardType == RewardType.Character)
            {
                _rewardCharacter.SetActive( true);
                ts	= TweenScale.Begin( _rewardCharacter, 0.2f, Vector3.one);
                ts.from			= Vector3.one * 3.0f;
            }
            else if( rewardType == RewardType.Item)
            {
                _rewardItem.SetActive( true);
                ts	= TweenScale.Begin( _rewardItem, 0.2f, Vector3.one);
                ts.from			= Vector3.one * 3.0f;
            }

            yield return new WaitForSeconds( 0.2f);

            SoundManager.instance.play( "se_DA02066");
        }

        /// <summary>
        /// Turns off everything _doAni reveals, including the reward objects that
        /// _initCompetitionResult may have switched on.
        /// </summary>
        private void _preDoAniHideObj()
        {
            _firstData.setActiveRank( false);
            _firstData.setActiveSpine( false);
            _myData.setActiveRank( false);
            _myData.setActiveSpine( false);

            _rewardTitle.SetActive( false);
            _rewardCharacter.SetActive( false);
            _rewardItem.SetActive( false);
        }

        //==================================================
        // Override Method
        //==================================================
        public override void hide()
        {
            // Closing also leaves the websocket room, hides the socket client and switches to the
            // everyday scene.
            base.hide();
            
            WebSocketClient.instance.sendLeave();
            WebSocketClient.instance.hide();

            SceneChanger.instance.change( SCENE.EVERYDAY);
        }

        //==================================================
        // Event Handler
        //==================================================
        private void _onClickClose( MouseEvent2D evt)
        {
            hide();
        }
    }
}
