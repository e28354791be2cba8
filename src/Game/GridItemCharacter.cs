/*
 * Draws one cell of a character grid: portrait, name, grade background, level badge, ownership
 * gauge and, for some skills, a timed production gauge. _onAwake finds and caches the child
 * widgets once and builds five star sprites. display then reads the cell's "code" and "selected"
 * params and fills the widgets from CharacterInspector, Player and LocalCache data. The production
 * gauge is a SkillProduceGet child whose onComplete calls back here to reset it after a reward is
 * collected.
 */
using UnityEngine;
using System;
using DG.Tweening;
using Evrera;

namespace Game
{
    //=================================================================================
    internal class GridItemCharacter : GridItemBase2
    {
        protected UITexture _textureCharacter;      // 캐릭터
        protected UISprite[] _stars = null;          // 한개짜리준비.
        private UILabel _txtName;
        private UILabel _txtLevel;
        private bool _initialized = false;
        private Vector3 _originTextureScale;
        protected float _fStarSpace = 20.0f;
        private float _starCenterPos;
        private Transform _boxSelect;
        private GameObject _locked;
        private SkillProduceGet _characterGuage;

        private UISprite m_sprBG = null;
        private GameObject _lockico;

        private GameObject _iconNew = null;
        public UISprite _spLevelBG = null;

        // 캐릭터 보유 수
        private UISlider _gaugeHave = null;
        private UISprite _spGreen = null;
        private UISprite _spBlue = null;
        private UILabel _txtHave = null;
        /// <summary>
        /// Outline colours for the level label, indexed by grade minus one in display.
        /// </summary>
        private Color[] _arrColor = new Color[]
        {
            new Color(154/255f, 74/255f, 22/255f),
            new Color(124/255f, 124/255f, 124/255f),
            new Color(214/255f, 99/255f, 17/255f),
            new Color(200/255f, 53/255f, 98/255f)
        };

        // 장미받기 서버시간 비교
        private long _lLastServerTime;

        // 등급 표시
        private int _grade
        {
            // The setter only swaps the background sprite for the given grade; there is no getter.
            set
            {
                float pos = _fStarSpace * (value - 1) / 2.0f;

                if (null != m_sprBG)
                {
                    // 1(구매전), 2(일반), 3(희귀), 4(영웅), 5(전설)
                    m_sprBG.spriteName = CharacterInspector.instance.findGradeBG(value);
                }
            }
        }

        //-----------------------------------------------------------------------------
        protected override void _onAwake()
        {
            // The guard makes repeated calls harmless, so widgets are looked up and stars cloned
            // only once.
            if (_initialized)
                return;

            base._onAwake();

            _textureCharacter = Finder.findChild<UITexture>(transform, "textureCharacter");
            _txtName = Finder.findChild<UILabel>(transform, "txtName");
            _txtLevel = Finder.findChild<UILabel>(transform, "txtLevel");
            _originTextureScale = _textureCharacter.transform.localScale;
            _locked = Finder.findChild(transform, "locked").gameObject;
            _boxSelect = Finder.findChild(transform, "boxSelect");
            _lockico = Finder.findChild(transform, "lockico").gameObject;
            _lockico.SetActive(false);

            _iconNew = Finder.findChild(transform, "iconN").gameObject;
            _iconNew.SetActive(false);
            _spLevelBG = Finder.findChild<UISprite>(transform, "splevelcharacter");

            _lock(false);

            // Slot 0 is the "spStar" child from the prefab and slots 1 to 4 are copies of it under
            // the same parent, each one depth higher so later stars draw above earlier ones; all
            // start hidden.
            _stars = new UISprite[5];
            for (int a = 0; a < 5; a++)
            {
                if (0 == a)
                {
                    _stars[a] = Finder.findChild<UISprite>(transform, "spStar");
                    _starCenterPos = _stars[a].transform.localPosition.x;
                } else
                    _stars[a] = Instantiate<UISprite>(_stars[0]);

                _stars[a].gameObject.SetActive(false);

                _stars[a].name = "star_" + a;
                _stars[a].transform.parent = _stars[0].transform.parent;
                _stars[a].depth = _stars[0].depth + a;
                _stars[a].transform.localScale = Vector3.one;
            }

            _select(false);

            // Hooking onComplete here lets a collected production reward reset the gauge through
            // _onCompleteProduce.
            _characterGuage = Finder.findChild<SkillProduceGet>(transform, "characterGauge");
            _characterGuage.onComplete = _onCompleteProduce;
            _characterGuage.gameObject.SetActive(false);

            m_sprBG = Finder.findChild<UISprite>(transform, "bgCharacter");
            _gaugeHave = Finder.findChild<UISlider>(transform, "gaugeHave");
            _spGreen = Finder.findChild<UISprite>(_gaugeHave.transform, "spGreen");
            _spBlue = Finder.findChild<UISprite>(_gaugeHave.transform, "spBlue");
            _txtHave = Finder.findChild<UILabel>(_gaugeHave.transform, "txt");

            _initialized = true;
        }

        private void _onCompleteProduce()
        {
            _characterGuage.reset();
        }

        private void _select(bool isSelect)
        {
            if (null != _boxSelect)
            {
                _boxSelect.gameObject.SetActive(isSelect);

                // 한번 새로생김을 봤으면 해제해준다
                getNoticed(isSelect);
            }
        }

        /// <summary>
        /// Runs only when the cell becomes selected while the new icon is showing: it records the
        /// code in LocalCache as noticed and hides the icon, so later display calls leave it
        /// hidden.
        /// </summary>
        private void getNoticed(bool isSelect)
        {
            if (isSelect == false)
                return;

            if (_iconNew.activeSelf == false)
                return;

            string code = param["code"].ToString();
            LocalCache.instance.SetNoticedGetCharacter(code);
            _iconNew.SetActive(false);
        }

        //-----------------------------------------------------------------------------
        protected override void _onSetModel()
        {
        }

        //-----------------------------------------------------------------------------
        public override void display()
        {
            // Nothing is drawn without a code, nor when CharacterInspector has no character record
            // for it.
            if (null == param["code"])
                return;

            string code = param["code"].ToString();

            // get character specification(status).
            Api.STCharacterMeta specMeta = CharacterInspector.instance.findCharacterMeta(code);

            // 관리자 붙여오기를 했을 경우, 그에 대한 정보가 없기 때문에
            MCharacter varCharacter = CharacterInspector.instance.findCharacter(code);
            if (varCharacter == null)
                return;
          
            bool isBlankChar = false;
            // These two codes are drawn as a closed placeholder: fixed "close" name, shop box
            // background, no stars and no portrait, with the lock icon shown below.
            if (code == "CHARACTER_11" || code == "CHARACTER_17")
            {
                isBlankChar = true;
                _txtName.text = "close";                                
                m_sprBG.spriteName = "box_charactershop";

                for (int i = 0; i < 5; ++i)
                {
                    _stars[i].gameObject.SetActive(false);
                }

                _textureCharacter.mainTexture = null;
            }

            // 닫기 상태는 자물쇠가 보여야 한다
            _lockico.SetActive(isBlankChar);

            if (isBlankChar == false)
            {
                // fix character's name.
                _txtName.text = Languages.instance.findCharacterName(varCharacter.code);

                // update texture.
                _textureCharacter.mainTexture = CharacterInspector.instance.getTexture(code);
                // MakePixelPerfect resizes to the new texture, and the saved prefab scale is then
                // put back so every portrait keeps the same scale.
                _textureCharacter.MakePixelPerfect();
                _textureCharacter.transform.localScale = _originTextureScale;
            }
           
            // get own character.
            Api.STUserCharacter ownCharacter = CharacterInspector.instance.findOwnCharacter(code);

            // 등급이상 체크
            int grade = CharacterInspector.instance.findCharacterMeta(code).grade;
            if (isBlankChar == false)
                _grade = grade;

            // fix disp level.
            _spLevelBG.spriteName = "box_grade" + grade;
            // The grade is capped at the colour table size before taking one off, so grade 5 uses
            // index 3, the same colour as grade 4.
            _txtLevel.effectColor = _arrColor[Mathf.Min(grade, _arrColor.Length) - 1];
            _txtLevel.color = Color.white;
            
            // 캐릭터 보유수 상태
            if (ownCharacter == null)
            {                
                // 한번 확인여부부터 해야하므로
                _iconNew.SetActive(false);

                // Not owned: locked overlay on, level badge hidden, and neither gauge shown.
                _lock(true);
                _txtLevel.text = string.Empty;

                _gaugeHave.gameObject.SetActive(false);
                _characterGuage.gameObject.SetActive(false);
            }
            else
            {
                bool bNotice = LocalCache.instance.IsNoticedGetCharacter(code);
                if (bNotice == false)
                {
                    _iconNew.SetActive(true);
                }

				_lock (false);                
				_txtLevel.text = ownCharacter.level.ToString();

				_gaugeHave.gameObject.SetActive(true);
				Api.STUserCharacter userchar = CharacterInspector.instance.findOwnCharacter (ownCharacter.character.ToString ());
				
				int charIndex = (int)userchar.character;
				
				int maxAmount = Player.instance.GetCharNextLevelRequires(charIndex.ToString ());
				
				// A requirement of -1 is shown as "MAX" with the blue fill on and the slider value
				// left as it was.
				if(maxAmount == -1)
				{
					_txtHave.text = "MAX";
					_spBlue.enabled = true;				
				}
				else
				{
					_txtHave.text = userchar.amount + "/" + maxAmount;
					
					//캐릭터 레벨업 조건 만족 불만족..
					if(maxAmount <= userchar.amount)
					{
						_spBlue.enabled = true;
					}
					else
					{
						_spBlue.enabled = false;
					}
					
					// Ownership ratio, for example 3 held with 10 required gives 0.3 with the blue
					// fill off, while 10 of 10 turns the blue fill on.
					_gaugeHave.value = (float)((float)userchar.amount / (float)maxAmount);
				}

                // 캐릭터 장미 생성주기
                Api.STSkillData skillData = CharacterInspector.instance.findSkillData(specMeta.skills[0].skill);

                // Only these three skill codes get the production gauge; other owned characters
                // have it hidden.
                if (skillData.code.Equals("SK016")
                    || skillData.code.Equals("SK017")
                    || skillData.code.Equals("SK018"))
                {
                    _characterGuage.gameObject.SetActive(true);

                    string strItemCode = CharacterInspector.instance.FindSkillItemCode(skillData.code);


                    bool bGet = CharacterInspector.instance.hasCharacter(code);
                    Api.STSkillInfo charSkillInfo = CharacterInspector.instance.findSkillInfo(code);
                    Api.EnumCharacter enCode = (Api.EnumCharacter)Enum.Parse(typeof(Api.EnumCharacter), code);
                    int nCode = (int)enCode;

                    // Production info is keyed by the character's enum value as a decimal string.
                    if (Player.instance.assetProduceInfo.ContainsKey(nCode.ToString()))
                    {
                        Api.STAssetProduceInfo info = Player.instance.assetProduceInfo[nCode.ToString()];
                        if (info != null)
                        {
                            // The timer is restarted only when the player's last server update is
                            // newer than the one this cell last used, so a redraw with the same
                            // server time keeps the running countdown.
                            if (_lLastServerTime < Player.instance.g_LastUpdateDtm)
                            {
                                _lLastServerTime = Player.instance.g_LastUpdateDtm;
                                _characterGuage.setComponent(bGet, info.rewards[0].goodsType, code, info.beginDtm, info.endDtm, Player.instance.g_LastUpdateDtm);
                            }
                        }
                    }
                }
                else
                    _characterGuage.gameObject.SetActive(false);
            }
            // A missing "selected" param converts to false, which hides the selection box.
            _select(System.Convert.ToBoolean(param["selected"]));
        }

        //-----------------------------------------------------------------------------
        private void _lock(bool isLock)
        {
            // The lock overlay and the level badge are never shown together.
            _locked.SetActive(isLock);
            _spLevelBG.gameObject.SetActive(!isLock);
        }
    }
}
