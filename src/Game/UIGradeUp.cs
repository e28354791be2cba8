/*
 * Runs the window that announces a character's grade-up. init looks up the widgets, spawns the
 * grade-up effect prefab and a result-star particle, and hides the title group. When a param is
 * supplied, init fills the name, level and first-skill text from its "newChar" entry. An animation
 * event placed 0.5 s before the end of the effect's first clip calls _onEnableCharInfo, which
 * plays the "win" animation and reveals the title, the OK button, the effect point and the stars.
 * The window also holds a coroutine timeline that spins, shrinks and regrows the avatar before
 * calling _displayResult, plus helpers that build skill-up text and stack the skill labels
 * vertically. OK hides the window.
 */
using System.Collections;
using UnityEngine;
using JsonFx.Json;
using Evrera;
using System.Collections.Generic;
using Character;
using Api;
using DG.Tweening;
using Game;

namespace Game
{
	public class UIGradeUp : MonoWindow 
	{
		private GameObject 		_titleContaner;
		private UILabel 		_txtTitle;
		private UILabel 		_txtName;
		private UILabel 		_txtValue;
		private GradeViewer     _containerStar;
		private UISprite        _gradeIcon;
		private UISprite        _titleImg;
		private GameObject 		_spine;
		private GameObject 		_spineContainer;
		protected ButtonForNGUI _btnOK;
		/// <summary>
		/// Read from the param. _paramSetting and _setCharacterStarGrade both dereference _newChar,
		/// so the param must supply it.
		/// </summary>
		private Api.STUserCharacter 	_oldChar; 	//option
		private Api.STUserCharacter		_newChar; 	//option

		#region parameter who will be relocate
		private GameObject		_effectBack;
		private GameObject		_color;
		private GameObject 		_lampAni;
		private GameObject 		_EffectPoint;
		private GameObject		_objResultStar;
		#endregion
		
		enum TabState
		{
			SINGLE = 0,
			BATTLE = 1
		}

		/// <summary>
		/// Sets the size of both the status-label array and the skill-string array.
		/// </summary>
		private const int SKILL_COUNT = 4;
		private const string _sTabPath = "battle_btn_tab";

		private UILabel[]		_labelCharacterStatus = new UILabel[SKILL_COUNT];
		private string[]		_strSingleSKill       = new string[SKILL_COUNT];
		private UIGrid			_StarGrid;
		private List<GameObject> _listStars = new List<GameObject>();

		#region ABOUT_UI
		protected override void _onAwake ()
		{
			base._onAwake ();
		}
		protected override void _onDestroy ()
		{
			base._onDestroy ();
			StopCoroutine(_sequenceUpgradeAnimation());
		}
		
		/// <summary>
		/// initInstances must run first, because _paramSetting writes to labels and the spine that
		/// it finds.
		/// </summary>
		public override void init ()
		{
			base.init ();

			initInstances ();
			if (param != null) {
				_paramSetting ();
				_setCharacterStarGrade ();
			} else {
				_paramNullSetting ();
			}
			_commonSetting ();
			
			_initialized = true;
		}

		#endregion

		#region SET_UP
		private void initInstances ()
		{
			// _effectBack and _EffectPoint both resolve to the same EffectPoint child.
			_effectBack 			= transform.Find ("EffectPoint").gameObject;
			
			_titleContaner 			= transform.Find ("Title").gameObject;
			
			_titleImg				= Finder.findChild<UISprite>(transform, "Title/Sprite");
			_txtTitle				= Finder.findChild<UILabel>(transform, "Title/spLevelup");
			_txtName 				= Finder.findChild<UILabel>(transform, "Title/TxtName");
			_txtValue 				= Finder.findChild<UILabel>(transform, "Title/TxtValue");
			
			_EffectPoint 			= Finder.findChild(transform, "EffectPoint").gameObject;
			
			_btnOK 					= Finder.findChild<ButtonForNGUI>(transform, "Title/BtnOK");
			_btnOK.onMouseClick 	= _onClickOK;
			for(int i=0; i<SKILL_COUNT; i++)
			{
				_labelCharacterStatus[i] = Finder.findChild<UILabel>(transform, "Title/ContainerCharacterInfo/ContainerWindow/labelStatus_" + i);
			}
			for(int i=0; i<SKILL_COUNT; i++)
			{
				// The null check lets a missing labelStatus_i child be skipped while the labels
				// are cleared.
				if(_labelCharacterStatus[i] != null)
				{
					_labelCharacterStatus[i].text = string.Empty;
				}
				_strSingleSKill[i] = string.Empty;
			}
			
			// Loaded from the asset bundle, then parented to this window with its local transform
			// reset. _getCharacterImg reads _lampAni, so that call has to come after this one.
			_lampAni = Instantiate(AssetBundleManager.instance.loadFromFile ("charactershop/pref_characterGradeUpEffect")) as GameObject;
			if (_lampAni != null) {
				_lampAni.transform.parent = transform;
				_lampAni.transform.localPosition = Vector3.zero;
				_lampAni.transform.localScale = Vector3.one;
				_lampAni.transform.localRotation = Quaternion.identity;
			}
			_getCharacterImg ();

			_objResultStar = Instantiate (AssetBundleManager.instance.loadFromFile<GameObject>("ui/pref_spin_result_star"));

			// Every particle system in the result prefab moves to the ParticleOnWindow sorting
			// layer so it draws above the window.
			ParticleSystem[] tmps = _objResultStar.GetComponentsInChildren<ParticleSystem>();
			for(int i = 0; i < tmps.Length; ++i)
			{
				LayerManager.ChangeSortingLayer(tmps[i], LayerManager.SortingLayers.ParticleOnWindow, 0);
			}
			
			ParticleSystem ps = _objResultStar.GetComponent<ParticleSystem>();
			ps.transform.parent = transform;
			// Placed 100 units above the window centre and started right away, then hidden by
			// SetEnableGroup(false) until the reveal.
			ps.transform.localPosition =  Vector3.up * 100.0f;
			ps.transform.localScale = Vector3.one;
			
			ps.Play();

			SetEnableGroup (false);
		}
		/// <summary>
		/// Turns the title, effect point, OK button and result star on or off together. The "se_33"
		/// sound plays only when they are enabled.
		/// </summary>
		private void SetEnableGroup(bool isEnable)
		{
			if (_titleContaner != null) {
				_titleContaner.SetActive (isEnable);
			}

			if (_EffectPoint != null) {
				_EffectPoint.SetActive (isEnable);
			}

			if (_btnOK != null) {
				_btnOK.gameObject.SetActive (isEnable);
			}

			if (isEnable) {
				SoundManager.instance.play("se_33");
			}

			if (_objResultStar != null) {
				_objResultStar.gameObject.SetActive(isEnable);
			}
		}
		private void _commonSetting ()
		{
		}
		#endregion
		private void _getCharacterImg ()
		{
			Animator anim				= _lampAni.GetComponent<Animator>();
			// Placed on the same GameObject as the Animator so the clip's animation event can
			// reach EndEvent.
			EndAnimation ani			= _lampAni.AddComponent<EndAnimation>();
			
			ani.AddAniEvent(_onEnableCharInfo);
			
			_spineContainer				= Finder.findChild (_lampAni.transform, "spineContainer").gameObject;
			_spine 						= Finder.findChild (_spineContainer.transform, "spine").gameObject;
			
			// Sorted one above this window's panel so the spine draws over its widgets.
			_spine.GetComponent<MeshRenderer>().sortingOrder = GetComponent<UIPanel>().sortingOrder + 1;
		}

		/// <summary>
		/// Runs from the animation event near the end of the effect clip and performs the reveal.
		/// </summary>
		private void _onEnableCharInfo()
		{
			MonoConsole.log("End play animation");
			AvatarSystem.instance.play(_spine, "win");
			
			SetEnableGroup(true);
		}
		
		/// <summary>
		/// A fixed timeline whose waits add up to 6.7 s: 2 + 0.3 + 0.8 + 1.5 + 0.5 + 1.3 + 0.3.
		/// Each DOKill stops the container's running tweens so a new phase does not blend with the
		/// old one.
		/// </summary>
		private IEnumerator _sequenceUpgradeAnimation()
		{
			SoundManager.instance.play("se_62");
			
			yield return new WaitForSeconds(2.0f);
			
			SoundManager.instance.play("se_63");
			
			_spineContainer.transform.DOKill(false);
			_spineContainer.transform.DOShakePosition(0.4f, 50.0f, 20, 90.0f, false).SetEase(Ease.InOutQuad);
			
			yield return new WaitForSeconds(0.3f);
			
			_spineContainer.transform.DOKill(false);
			_spineContainer.transform.DOLocalMoveY (56.0f, 0.8f, false).SetEase(Ease.InOutQuad);
			// 3600 degrees is ten turns. Over the same 0.8 s the container shrinks to 0.1 and
			// rises to y 56.
			_spineContainer.transform.DOLocalRotate (new Vector3(0.0f, 0.0f, 3600.0f), 0.8f, RotateMode.FastBeyond360).SetEase(Ease.InOutQuad);
			_spineContainer.transform.DOScale (new Vector3(0.1f, 0.1f, 0.1f), 0.8f).SetEase(Ease.InOutQuad);
			
			yield return new WaitForSeconds(0.8f);
			
			_spineContainer.SetActive(false);
			
			SoundManager.instance.play("se_64");
			
			yield return new WaitForSeconds(1.5f);
			
			SoundManager.instance.play("se_67");
			
			_spineContainer.SetActive(true);
			
			_spineContainer.transform.DOKill(false);
			// Five turns back as the container grows to 1.8 and returns to y 0, with an InBack
			// overshoot.
			_spineContainer.transform.DOLocalRotate (new Vector3(0.0f, 0.0f, 1800.0f), 0.5f, RotateMode.FastBeyond360).SetEase(Ease.InBack);
			_spineContainer.transform.DOScale (new Vector3(1.8f, 1.8f, 1.8f), 0.5f).SetEase(Ease.InBack);
			_spineContainer.transform.DOLocalMoveY (0.0f, 0.5f, false).SetEase(Ease.InBack);
			
			// A speed of 0 freezes the spine animation until "win" plays.
			AvatarSystem.instance.setSpeed(_spine, 0);
			
			yield return new WaitForSeconds(0.5f);
			
			SoundManager.instance.play("se_65");
			
			yield return new WaitForSeconds(1.3f);
			
			_spineContainer.transform.DOKill(false);
			_spineContainer.transform.DOScale (new Vector3(1.0f, 1.0f, 1.0f), 0.5f);
			
			_spineContainer.transform.DOLocalMoveY (30.0f, 0.5f, false);
			
			_color.SetActive(true);
			
			// The overlay fades to black at 0.8 alpha over 0.3 s, matching the wait that follows.
			TweenColor.Begin(_color, 0.3f, new Color(0.0f, 0.0f, 0.0f, 0.8f));
			
			yield return new WaitForSeconds(0.3f);
			
			AvatarSystem.instance.play(_spine, "win");
			
			SoundManager.instance.play("se_33");
			
			_displayResult();
			
			yield return null;
		}
		private void _paramNullSetting ()
		{
			_titleContaner.SetActive(false);
		}
		private void _paramSetting ()
		{
			// titleText is optional. Without it, the label keeps its prefab text.
			if (param["titleText"] != null) {
				_txtTitle.text = param["titleText"].ToString();
			}
			if(param["code"] != null)
			{
			}
			if (param ["oldChar"] != null) {
				_oldChar = param["oldChar"] as Api.STUserCharacter;
			}
			if (param ["newChar"] != null) {
				_newChar = param["newChar"] as Api.STUserCharacter;
			}
			MCharacter charInfo = CharacterInspector.instance.findCharacter(_newChar.character);
			AvatarSystem.instance.change(_spine, charInfo.code, false);
			_txtName.text		= Languages.instance.findCharacterName(_newChar.character.ToString ());
			_txtValue.text		= "LV." + _newChar.level.ToString ();
			// The stored skill strings are later read by _skillDataView. Only label 0 is written
			// here.
			string[] arraySkill = CharacterInspector.instance.findSkillStrings(_newChar);
			_strSingleSKill = arraySkill;

			float keyFactor = Player.instance.GetCharacterSkillFactor(_newChar.character);
			STSkillData skillData = CharacterInspector.instance.findSkillData(_newChar.character);
			_labelCharacterStatus[0].text = string.Format(Languages.instance.findSkillDesc(skillData.code), keyFactor);

			_setCharacterStarGrade();
		}

		/// <summary>
		/// With no old character, the skill strings are stored unchanged. Otherwise the first
		/// string gains the level-up gain in an NGUI colour tag. For example, unit "%" with factor
		/// 1.5 gives "desc ([00E83BFF]▲1.50%[-])", while other units use the factor's default
		/// formatting.
		/// </summary>
		private void _getSkillData(Api.STUserCharacter character, Api.STUserCharacter OldCharacter)
		{
			if(OldCharacter == null )
			{
				string[] arraySkill = CharacterInspector.instance.findSkillStrings(character);
				_strSingleSKill = arraySkill;
				return;
			}
		
			string[] arraySkillNew = CharacterInspector.instance.findSkillStrings(character);
			float skillLevelUpFactor = CharacterInspector.instance.getSkillLevelFactor(character.character);			
			//레벨 차이가 없는 경우는 0임
			if(skillLevelUpFactor > 0)
			{
				Api.STSkillData skillData= CharacterInspector.instance.findSkillData(character.character);
				
				string unitType 		= skillData.unit_type;
				string skillString 		= "{0} ([00E83BFF]▲{1}{2}[-])";
				if(unitType == "%")
				{
					skillString 		= "{0} ([00E83BFF]▲{1:f2}{2}[-])";
				}
				_strSingleSKill[0] 		= string.Format (skillString, arraySkillNew[0], skillLevelUpFactor, unitType);			
			}
			else
			{
				_strSingleSKill[0] 		= arraySkillNew[0];			
			}
		}
		
		/// <summary>
		/// Finds the star grid and grade icon, hides any stars listed in _listStars, re-lays out
		/// the grid and hides the icon.
		/// </summary>
		private void _setCharacterStarGrade ()
		{
			_StarGrid					= Finder.findChild<UIGrid>(transform, "Title/Container_Star");
			_gradeIcon			    	= Finder.findChild<UISprite>(_StarGrid.transform, "GradeIcon");
			
			int 	nMaxGrade  			= CharacterInspector.instance.findCharacterMeta(_newChar.character.ToString()).grade;
			
			for(int i = 0; i < _listStars.Count; ++i)
			{
				_listStars[i].gameObject.SetActive(false);
			}
			
			_StarGrid.Reposition ();
			
			_gradeIcon.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Reveals the title, button, effect and overlay, and sets the level text to the fixed "LV.
		/// 1".
		/// </summary>
		private void _displayResult()
		{
			_titleContaner.SetActive (true);
			_btnOK.gameObject.SetActive (true);
			_effectBack.SetActive(true);
			_color.SetActive(true);
			
			_txtValue.text				= "LV.  1";
		}
		
		
		
		/// <summary>
		/// Copies each skill string into its label and counts the non-empty ones. Alignment runs on
		/// every pass with the running count, so the last pass lays out the total count.
		/// </summary>
		private void _skillDataView()
		{
			int nSkillCount = 0;
			for(int i=0; i<SKILL_COUNT; i++)
			{
				_labelCharacterStatus[i].text = _strSingleSKill[i];
				if(_strSingleSKill[i] != string.Empty && _strSingleSKill[i] != null)
				{
					nSkillCount++;
				}
				
				_alignSkillText(nSkillCount, new Vector3(0.0f, 0.0f, 0.0f));
			}
		}
		
		/// <summary>
		/// Stacks n labels 70 units apart and centred on originPos, using y = 35(n-1) - 70i. For n
		/// = 3 this gives y values of 70, 0 and -70.
		/// </summary>
		private void _alignSkillText(int nListLength, Vector3 originPos)
		{
			float fInterval = 35.0f;
			for(int i=0; i<nListLength; i++)
			{
				_labelCharacterStatus[i].transform.localPosition = 
					originPos+new Vector3(0.0f, (float)(fInterval*(nListLength-1))-fInterval*2.0f*(float)i, 0.0f);
			}
		}
		
		private void _onClickOK (MouseEvent2D evt)
		{
			WindowsManager.instance.hide (this);
		}
		
		
		
		#region INTERNAL_CLASS
		/// <summary>
		/// Gathers callbacks and adds an AnimationEvent named EndEvent to the first clip of the
		/// Animator's controller, 0.5 s before the clip ends. If there is no Animator, controller
		/// or clip, the method returns early and the callbacks never fire.
		/// </summary>
		private class EndAnimation : MonoBehaviour
		{
			public delegate void _event();
			public _event       AddEndEvent;
			
			public void AddAniEvent(_event evt)
			{
				// Delegates combine, so every callback added runs. Each call also adds one more
				// event to the clip.
				AddEndEvent = AddEndEvent + evt;
				
				Animator component = GetComponent<Animator> ();
				if (component != null) {
					
					if( component.runtimeAnimatorController == null )
					{
						return;
					}
					if( component.runtimeAnimatorController.animationClips == null )
					{
						return;
					}
					AnimationClip clip = component.runtimeAnimatorController.animationClips[0] as AnimationClip;
					
					if (clip == null) {
						return;
					}
					AnimationEvent ae = new AnimationEvent();
					ae.time = clip.length - 0.5f;
					ae.functionName = "EndEvent";
					clip.AddEvent(ae);
				}
			}
			
			public void EndEvent()
			{
				// Invoked by Unity through the animation event's function name, and runs all the
				// combined callbacks.
				AddEndEvent();
			}
		}
		#endregion
	}
}
