/*
 * Shows the result of a character draw or level-up, set up from the keys in the window's param.
 * init finds the child widgets, spawns the star and shockwave particles, then takes one of three
 * paths: no param hides the character details, a normal result fills the title, name, level and
 * skill labels at once, and a high-grade result first plays the high-grade window's intro and
 * fills the same labels from its end callback. The title sprite is picked by comparing the message
 * from _getPopupMessage with localized strings. _strSingleSKill holds the skill texts between
 * _getSkillData and _skillDataView.
 */
using UnityEngine;
using Evrera;
using Api;
using DG.Tweening;
using Character;

using UnityEngine.SceneManagement;

namespace Game
{
	//=========================
	// 뽑기 결과표
	//-------------------------
	public class UIGachaResult : MonoWindow
	{
		private const int SKILL_COUNT = 4;

		/// <summary>
		/// Tells _expAnimation how to animate the experience label and bar: a plain gain, a level
		/// up, or a level up with leftover experience.
		/// </summary>
		private enum GetExpState
		{
			NONE,
			EXP_UP,
			LEVEL_UP,
			LEVEL_UP_AND_EXP_UP,
			END
		}

		UIGachaResult.GetExpState _expState;

		//캐릭터스킬정
		private UILabel[] _labelCharacterStatus = new UILabel[4];
		/// <summary>
		/// Skill texts, one per status label; _skillDataView copies index i to label i.
		/// </summary>
		private string[] _strSingleSKill = new string[4];		

        // 캐릭터 이름
		private UILabel _txtName;
        // 캐릭터 레밸
		private UILabel _txtValue;
		//캐릭터의경험치
		private UILabel _txtExp;
		//나온경험치
		private UILabel _txtPlusExp;
		//다음레밸업 까지의 경험치
		private UILabel _txtNeedExp;
		private LabelAnimation _aniExp;
		private GradeViewer _containerStar;
		private UISprite _gradeIcon;
		private UISprite _expBar;
		// 타이틀
		private UISprite _titleImg;
		// 스파인
		private GameObject _spine;

		protected ButtonForNGUI _btnOK;
        private ButtonForNGUI _btnCamera;
		/// <summary>
		/// The experience values and bar fill fractions that _expAnimation reads; _expAnimation
		/// also rewrites _nPlusExp and _nNowExp when the character levels up.
		/// </summary>
		private int _nextLevelExp;
		private int _nPlusExp;
		private int _nNowExp;
		private float _startExpBar;
		private float _endExpBar;
		private bool _firstCharacter;
		private bool _highGrade;
		private STUserCharacter _oldChar;
		private STUserCharacter _newChar;
		/// <summary>
		/// Keeps the old character for _getPopupMessage. Unlike _oldChar, it is not cleared at the
		/// start of _paramSetting.
		/// </summary>
		private STUserCharacter _beforeChar;
		private ParticleSystem _shockwave;
		private GameObject _shockwaveObj;
		private GameObject _gachaStar;
		
		/// <summary>
		/// Parsed experience table, loaded once by _loadExpTable; it stays null when the table
		/// asset is missing.
		/// </summary>
		private CSVParser _csvExp;

		private Transform _objGacha;	// 기존 뽑기화면
		private CharacterHightAniControll _objHightGradeWindow;	// 리치그라운드
		private GameObject _effectPointNoraml;
		private GameObject _effectPointNew;
		protected override void _onAwake()
		{
			base._onAwake ();
		}

		//----------------------------------------------------------
		// 초기화
		//----------------------------------------------------------
		public override void init()
		{
			// The order matters: the particle objects and widget lookups must exist before
			// _paramSetting, which changes the title sprite, the label texts and _shockwaveObj's
			// children.
			base.init ();
			_effectPointNoraml = Finder.findChild(transform,"Gacha/EffectPointNormal").gameObject;
			_effectPointNew = Finder.findChild(transform,"Gacha/EffectPointNew").gameObject;
			_expState = GetExpState.NONE;
			_particleEffectSetting ();
			_commonSetting ();

			// Missing keys leave _firstCharacter and _highGrade false, so a param without them
			// takes the normal result path.
			if (param != null) {
				_preParamSetting ();

				// The high-grade path defers _paramSetting until the high-grade window reports
				// that its intro has ended.
				if (_highGrade) {
					_objGacha.gameObject.SetActive (false);
					_objHightGradeWindow.gameObject.SetActive (true);
					_showHightGradeEffect();
				} else {
					_objGacha.gameObject.SetActive (true);
					_objHightGradeWindow.gameObject.SetActive (false);

					_paramSetting ();
				}
			} else {
				_paramNullSetting ();
			}

			Scene currentScene = SceneManager.GetActiveScene ();

			_initialized = true;

			// Play is called after all setup, so any children _paramSetting activated under the
			// shockwave play along with it.
			_shockwave.Play ();
		}
	
		//이펙트들 세팅
		void _particleEffectSetting()
		{
			// Both prefabs come from the asset bundle and are instantiated fresh each time init
			// runs.
			_shockwaveObj = (GameObject)GameObject.Instantiate(AssetBundleManager.instance.loadFromFile<GameObject> ("ui/pref_spin_result_star"));
			_gachaStar = (GameObject)GameObject.Instantiate(AssetBundleManager.instance.loadFromFile<GameObject> ("ui/pref_gachaStars"));
			
			// Moves every particle system to the ParticleOnWindow sorting layer so the effects
			// draw over the window rather than behind it.
			ParticleSystem[] particleSystems = _shockwaveObj.GetComponentsInChildren<ParticleSystem> ();
			for (int i = 0; i < particleSystems.Length; i++) {            
				LayerManager.ChangeSortingLayer (particleSystems[i], LayerManager.SortingLayers.ParticleOnWindow);
			}

			ParticleSystem particleSystem = _gachaStar.GetComponent<ParticleSystem> ();
			
			if (particleSystem) {
				LayerManager.ChangeSortingLayer (particleSystem, LayerManager.SortingLayers.ParticleOnWindow);
			}

			// The shockwave is re-parented to the window and placed 100 units above its centre,
			// while the star effect sits at the centre.
			_shockwave = _shockwaveObj.GetComponent<ParticleSystem> ();
			_shockwave.transform.parent = transform;
			_shockwave.transform.localPosition = Vector3.up * 100;
			_shockwave.transform.localScale = Vector3.one;

			_gachaStar.transform.parent = transform;
			_gachaStar.transform.localPosition = Vector3.zero;
			_gachaStar.transform.localScale = Vector3.one;
		}

		//공용 세팅
		private void _commonSetting ()
		{
			// 경험치 테이블 로드
			_loadExpTable ();

			_objGacha = Finder.findChild<Transform> (transform, "Gacha");
			_expBar = Finder.findChild<UISprite> (transform, "Gacha/SpExp");
			_titleImg = Finder.findChild<UISprite> (transform, "Gacha/Title/Sprite");

			_txtName = Finder.findChild<UILabel> (transform, "Gacha/TxtName");
			_txtValue = Finder.findChild<UILabel> (transform, "Gacha/TxtValue");
			_txtPlusExp = Finder.findChild<UILabel> (_expBar.transform, "TxtExpPlus");
			_txtNeedExp = Finder.findChild<UILabel> (_expBar.transform, "TxtNeedExp");
			_txtExp = Finder.findChild<UILabel> (_expBar.transform, "TxtExp");

			_aniExp = Finder.findChild<LabelAnimation> (_expBar.transform, "TxtExp");

			// 스킬정보 1 ~ 4

			for (int i = 0; i < SKILL_COUNT; i++) {
				// Status labels are found by index suffix, labelStatus_0 to labelStatus_3,
				// matching SKILL_COUNT.
				_labelCharacterStatus[i] = Finder.findChild<UILabel> (transform, "Gacha/ContainerCharacterInfo/ContainerWindow/labelStatus_" + i);
			}

			_nPlusExp = 0;
			_nNowExp = 0;
			// Runs after the label lookups so it clears the labels that were just found.
			_txtInitialized ();

			_containerStar = Finder.findChild<GradeViewer> (transform, "Gacha/Title/Container_Star");
			_gradeIcon = Finder.findChild<UISprite> (_containerStar.transform, "GradeIcon");
			_spine = Finder.findChild (transform, "Gacha/spine").gameObject;
			// Gives the spine mesh a sorting order one above this window's panel, so the character
			// draws on top of the panel's widgets.
			_spine.GetComponent<MeshRenderer> ().sortingOrder = this.GetComponent<UIPanel> ().sortingOrder + 1;

			_btnOK = Finder.findChild<ButtonForNGUI> (transform, "Gacha/BtnOK");
			if (null != _btnOK) {
				_btnOK.onMouseClick = _onClickOK;
			}

            // Both buttons share _onClickOK, which tells them apart by the event target.
            _btnCamera = Finder.findChild<ButtonForNGUI>(transform, "Gacha/btnCamera");
            _btnCamera.onMouseClick = _onClickOK;

			_objHightGradeWindow = Finder.findChild<CharacterHightAniControll> (transform, "hightGradeWindow");
		}

		//----------------------------------------------------------
		// txt 초기화
		//----------------------------------------------------------
		private void _txtInitialized()
		{
			if (_txtName != null) {
				_txtName.text = string.Empty;
			}

			if (_txtValue != null) {
				_txtValue.text = string.Empty;
			}

			if (_txtExp != null) {
				_txtExp.text = "0";
			}

			if (_txtPlusExp != null) {
				_txtPlusExp.text = "0";
			}

			// Emptying _strSingleSKill means a slot _getSkillData never fills shows a blank label.
			for (int i = 0; i < SKILL_COUNT; i++) {
				if (_labelCharacterStatus[i] != null) {
					_labelCharacterStatus[i].text = string.Empty;
				}

				_strSingleSKill[i] = string.Empty;
			}
		}
		//----------------------------------------------------------
		// 경험치 테이블 로드
		//----------------------------------------------------------
		private void _loadExpTable()
		{
			// Returns early when the table is already cached, so repeated init calls parse it only
			// once.
			if (_csvExp != null) return;

			TextAsset file = AssetBundleManager.instance.loadFromFile<TextAsset>("table/gradeExp");
			if (null != file) {
				_csvExp = new CSVParser().parse(file.text);
			} else {				
				_csvExp = null;
			}
		}
		/// <summary>
		/// With no param there is no character to show, so the name, grade icon, level and
		/// experience bar are hidden.
		/// </summary>
		private void _paramNullSetting()
		{
			_txtName.gameObject.SetActive(false);
			_gradeIcon.gameObject.SetActive(false);
			_txtValue.gameObject.SetActive(false);
			_expBar.gameObject.SetActive(false);
		}

		private void _preParamSetting()
		{
			if(param!= null)
			{
				if(param["firstChar"]!= null)
				{
					// bool.Parse accepts only "true" or "false" text (case-insensitive) and throws
					// a FormatException on anything else.
					_firstCharacter = bool.Parse(param["firstChar"].ToString());
				}
				if(param["highGrade"]!= null)
				{
					_highGrade = bool.Parse(param["highGrade"].ToString());
				}
			}
		}

		//----------------------------------------------------------
		// 파람세팅
		//----------------------------------------------------------
		private void _paramSetting()
		{
			// Both references are cleared first, so a key missing from param leaves its character
			// null instead of holding a stale value.
			_newChar = null;
			_oldChar = null;

			if(param != null)
			{
                // param must contain "target"; the shop path resolves the character through
                // CharacterInspector and passes its code to the avatar system, while the other
                // path passes the character id string directly.
                if(param["target"].ToString() == "shop")
                {
                    if (param["newChar"] != null)
                    {
                        _newChar = param["newChar"] as STUserCharacter;
                        MCharacter tempCharacter = CharacterInspector.instance.findCharacter(_newChar.character.ToString());
                        if (tempCharacter != null)
                        {
                            Character.AvatarSystem.instance.change(_spine, tempCharacter.code, false);
                            Character.AvatarSystem.instance.play(_spine, "win", true, 1f);
                        }
                    }
                    

                    //상점에서 레벨업이 있으면 이펙트 보여줌.. 근데 이펙트말고는 파람으로 넘겨줄 구조체가 없어서 일단 이렇게 처리함
                    if (param["oldChar"] != null)
                    {
                        _oldChar = param["oldChar"] as STUserCharacter;

                        _beforeChar = _oldChar;
                    }
                }
                else
                {
					if(param["newChar"]!= null)
					{
						_newChar= param["newChar"] as STUserCharacter;
						Character.AvatarSystem.instance.change(_spine, _newChar.character.ToString(), false);
						Character.AvatarSystem.instance.play (_spine, "win", true, 1f);
                    }

                    if (param["oldChar"] != null)
                    {
                        _oldChar = param["oldChar"] as STUserCharacter;

                        _beforeChar = _oldChar;
                    }
                }
			}

            // _getPopupMessage always returns three entries, so the block below always runs.
            string[] strMessageSet = _getPopupMessage(_firstCharacter, _beforeChar, _newChar);
			_effectPointNoraml.gameObject.SetActive(true);
			_effectPointNew.gameObject.SetActive(false);
			
			if(strMessageSet != null && strMessageSet.Length > 0)
			{
				string s = strMessageSet[0];

			 	// A new character swaps the normal effect point for the new one and hides the
			 	// shockwave while turning on its heart child.
			 	if(s == Languages.instance.find("NEW_CHARACTER"))
				{
					_effectPointNew.gameObject.SetActive(true);
					_effectPointNoraml.gameObject.SetActive(false);
					_shockwaveObj.gameObject.SetActive(false);
					_titleImg.spriteName = "txt_new2";
					_shockwaveObj.transform.Find("spin_result_heart").gameObject.SetActive(true);
				}
				else if(s == Languages.instance.find("CHARACTER_AWAKEUP"))
				{
					_titleImg.spriteName = "txt_upgrade";
					_shockwaveObj.transform.Find("spin_result_star").gameObject.SetActive(true);
				}
				else if(s == Languages.instance.find("CHARACTER_LEVELUP"))
				{
					_titleImg.spriteName = "txt_levelup";
					_shockwaveObj.transform.Find("spin_result_arrow").gameObject.SetActive(true);
				}
				else
				{
					// Reached when the first entry is empty, which happens when the character is
					// neither new nor levelled up; this shows the experience-up title.
					_titleImg.spriteName = "txt_expup";
					_shockwaveObj.transform.Find("spin_result_arrow").gameObject.SetActive(true);
				}
				
				_txtName.text = strMessageSet[1];
				_txtValue.text = strMessageSet[2];
				_titleImg.MakePixelPerfect();
			}

			// A first draw has no earlier experience to show, so the bar is hidden.
			if(_firstCharacter)
				{
					_expBar.gameObject.SetActive(false);
				}
				else
				{
					_expBar.gameObject.SetActive(true);
				}

			// Skill labels are only filled when a new character is present.
			if (_newChar != null) {
				_getSkillData (_newChar, _oldChar);
				_skillDataView ();
			}
			SoundManager.instance.play("se_33");	// 등급업 사운드 재생요청
		}

		private void _showHightGradeEffect()
		{
			_newChar = null;
			_oldChar = null;
			if (param != null)
			{
				// "spinChar" wins over "newChar" when both are present.
				if (param["spinChar"] != null)
				{
					_newChar = param["spinChar"] as STUserCharacter;
				}
				else if(param["newChar"] != null)
				{
					_newChar = param["newChar"] as STUserCharacter;
				}
				
				if (param["oldChar"] != null)
				{
					_oldChar = param["oldChar"] as STUserCharacter;
				}
			}
			// _newChar must be set by one of the keys above, since its character id is looked up
			// here.
			MCharacter tempChar = CharacterInspector.instance.findCharacter (_newChar.character.ToString ());

			// 캐릭터 정보 셋팅, 캐릭터 이름, 등급 셋팅
			_objHightGradeWindow.setParamInfo (tempChar.name, _newChar, _oldChar);		// CharacterHightAniControll.cs 를 이용하여 리치등급 연출에 대한 내용 수행
			// 오픈 연출 끝나면 콜백 호출되는 델리게이트 셋팅
			_objHightGradeWindow.onHightAniEnd = _hightGradeEffectEnd;

			// 윈도우가 모달로 출력되면 서버에서 보내준 캐릭터 정보를 담은 가라 윈도우 배경에 지정한 텍스처를 활성화 한다. 전역파라미터값 체크해서 출력여부 판단
			if (param != null) {
				// Hides the high-grade window's background whenever a param is present.
				_objHightGradeWindow.HightGradeBGActive (false);
			}
		}

		// 고등급 캐릭터 등장 이펙트 종료 콜백
		private void _hightGradeEffectEnd()
		{
			// Called by the high-grade window when its intro ends; it switches back to the normal
			// result view and fills it.
			_objHightGradeWindow.gameObject.SetActive (false);
			_objGacha.gameObject.SetActive(true);
			
			_paramSetting ();
		}

		
		//기존의 스킬
		private void _getSkillData(STUserCharacter character, STUserCharacter OldCharacter)
		{
			//레밸업의 경우 스킬데이터가 없다.
			if (OldCharacter == null) {
				//CharacterInspector에서 = 이름 : 레밸 : 파워 : 내성  순서로 들어온다고함
				string[] strSkill = CharacterInspector.instance.findSkillStrings (character);
				// Without an old character the whole array is replaced by the lookup's result, so
				// its length decides how many labels _skillDataView fills.
				_strSingleSKill = strSkill;
			} else {
				string[] strSkill = CharacterInspector.instance.findSkillStrings (character);
				// With an old character only the first slot is refreshed; the other slots keep the
				// empty strings set by _txtInitialized.
				_strSingleSKill [0] = strSkill[0];
			}
		}

		// 다음 경험치량 set
		private void _setTxtNeedExp( int exp )
		{
			// Formats with thousands separators, so 12345 becomes "/ 12,345".
			string sNeedExp = "/ " + exp.ToString ("#,##0");
			_txtNeedExp.text = sNeedExp;
		}

		//경험치 애니메이션 셋팅
		private void  _expAnimation()
		{
			// NONE and END start no animation.
			switch (_expState) {
			case GetExpState.EXP_UP:
				StartCoroutine (_aniExp.aniPlay (_txtExp, (float)_nNowExp));
				StartCoroutine (_aniExp.onlyCharacterLevelAniPlay (_expBar, _startExpBar, _endExpBar));
				break;
			case GetExpState.LEVEL_UP:
				_nPlusExp = 0;
				_nNowExp = 0;
				StartCoroutine (_aniExp.aniPlay (_txtExp, (float)_nNowExp));
				StartCoroutine (_aniExp.onlyCharacterLevelAniPlay (_expBar, _startExpBar, _endExpBar));
				break;
			case GetExpState.LEVEL_UP_AND_EXP_UP:
				// Carries the overflow into the next level: now 80, plus 50, next level 100 gives
				// 80 + 50 - 100 = 30 left over, and the current value restarts at 0.
				_nPlusExp = _nNowExp + _nPlusExp - _nextLevelExp;
				_nNowExp = 0;
				StartCoroutine (_aniExp.aniPlay (_txtExp, (float)_nNowExp));
				StartCoroutine (_aniExp.onlyCharacterLevelAniPlay (_expBar, _startExpBar, _endExpBar));
				break;
			}
		}

		//----------------------------------------------------------
		// 버튼클릭
		//----------------------------------------------------------
		void _onClickOK( MouseEvent2D evt )
		{
			// Only the OK button closes the window; the camera button shows the not-yet-available
			// notice.
			if (evt.target == _btnOK) {
				hide ();
			} else if (evt.target == _btnCamera) {
                WindowsManager.instance.beingDeveloped();
            }
		}

		//디스플레이 뷰
		private void _skillDataView()
		{
			int listLength = 0;
			for (int i = 0; i < _labelCharacterStatus.Length; ++i) {
				_labelCharacterStatus [i].text = _strSingleSKill[i];
				// Only non-empty texts are counted, and RearrangeList positions the first
				// listLength labels, so the filled entries must come before the empty ones.
				if (_strSingleSKill [i] != string.Empty && _strSingleSKill[i] != null) {
					listLength++;
				}
			}
			// The list is centred on the window's local origin.
			RearrangeList (listLength, new Vector3 (0, 0, 0));

		}

		//알아서 재정렬됌
		//ngui에 GridList대용으로 사용되는 기능(단지 여기선 글자가 정렬됌)
		private void RearrangeList(int nListLength, Vector3 originPos )
		{
			// Each case puts the first label (n - 1) × 35 above originPos and moves 70 down per
			// label, centring the group; a count of 0 moves no label.
			float itemSpace = 35;
			if(nListLength == 1)			//높이/2 하면 딱 중간.. originPos로 세팅해줌
			{
				for(int i=0;i<nListLength;++i)
				{
					_labelCharacterStatus[i].transform.localPosition = originPos; 
				}
			}
			else if(nListLength == 2)	
			{											//itemSpace*2 /2 = itemSpace 
				for(int i=0;i<nListLength;++i)//35-(35*2 * 0) = 35(1)    35-(35*2 * 1) = -35 (2)
				{
					_labelCharacterStatus[i].transform.localPosition = originPos+new Vector3( -0f, itemSpace-(itemSpace*2*i), 0); 
				}
			}
			else if(nListLength == 3)
			{											//(itemSpace*4)/2 = itemSpace*2 
				for(int i=0;i<nListLength;++i)//35*2-(35*2*0) = 70 (1)  35*2-(35*2*1) = 0 (2) 35*2-(35*2*2) = -70 (3)
				{
					_labelCharacterStatus[i].transform.localPosition = originPos+new Vector3( -0f, itemSpace*2-(itemSpace*2*i), 0); 
				}
			}
			else if(nListLength == 4)
			{											//(itemSpace*6)/2 = itemSpace*3
				for(int i=0;i<nListLength;++i)//35*3-(35*2*0) = 105 (1)  35*3-(35*2*1) = 35  (2) 35*3-(35*2*2) = -35 (3) 35*3-(35*2*3) = -105 (4)
				{
					_labelCharacterStatus[i].transform.localPosition = originPos+new Vector3( -0f, itemSpace*3-(itemSpace*2*i), 0); 
				}
			}
		}
		// 팝업 메시지 구해옴
		private string[] _getPopupMessage(bool isFirstGacha, STUserCharacter oldChar, STUserCharacter newChar)
		{
			// Always returns three entries: [0] title text, [1] name, [2] level. Only a first draw
			// or a level up fills [0] and [2]; otherwise they stay empty.
			if (oldChar == null)
			{
				MonoConsole.log(new object[]{"oldChar is null"});
			}
			if (newChar == null)
			{
				MonoConsole.log(new object[]{"newChar is null"});
			}

			// Entries start empty so callers can read all three entries even when newChar is null.
			string[] retArray = {string.Empty, string.Empty, string.Empty};

			if(newChar != null)
			{
				MCharacter character = CharacterInspector.instance.findCharacter(newChar.character);
		 		// A first draw is always reported as level 1, whatever newChar.level holds.
		 		if(isFirstGacha)
				 {
					 //처음 캐릭터가 나옴
	                 retArray[0] = Languages.instance.find("NEW_CHARACTER");
	                 retArray[2] = string.Format("LV.  1");
				}
				else if (oldChar != null && oldChar.level < newChar.level)
				{
					// A level up is reported only when an old character exists and its level is
					// strictly lower.
					retArray[0] = Languages.instance.find("CHARACTER_LEVELUP");
					retArray[2] = string.Format("LV.  {0}", newChar.level);
				}
                // The name is filled whenever newChar is present, even when no title applies.
                retArray[1] = character.name;
			}

			return retArray;
        }

	}
}
