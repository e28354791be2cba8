/*
 * Drives a grade-up presentation that shows a character before and after, with star rows, a name
 * title, a spawned shockwave particle and sounds. One of the setParamInfo overloads has to run
 * first. It finds the child widgets by path and instantiates the shockwave effect, then fills
 * either textures and star grades or two Spine avatars. The public SFX_ methods and aniEnd take no
 * arguments and act on that prepared state. aniEnd hands control back through the onHightAniEnd
 * delegate.
 */
using UnityEngine;
using Evrera;
using Character;
using Api;

namespace Game
{
	public class CharacterHightAniControll : MonoBehaviour
	{
		public delegate void __OnHightAniEnd();
		/// <summary>
		/// Invoked by aniEnd; it may stay null, in which case the end is ignored.
		/// </summary>
		public __OnHightAniEnd onHightAniEnd;

		private UITexture _newChar;
		private UITexture _oldChar;

        private GameObject _newCharSpine;
        private GameObject _oldCharSpine;

		private GradeViewer _containerGradeNew;
		private GradeViewer _containerGradeOld;
		private UISprite _gradeIcon_new;
		private UISprite _gradeIcon_old;

		private UILabel _charName;

		private ParticleSystem _shockwave;

		private GameObject _shockwaveObj;

		private const int INT_BIG_STAR = 5;
		private const int BIG_SIZE = 60;
		private const int SMALL_SIZE = 30;

		private UIWidget _titleWidget;

		private ParticleSystem _lightPoles;

		private Transform _transBG;

		/// <summary>
		/// Both textures show the same code; gradeNew and gradeOld must be EnumCharacterGrade
		/// member names, since _setCharacterStarGrade parses them.
		/// </summary>
		public void setParamInfo(string name, string code, string gradeNew, string gradeOld)
		{
			_findUi ();
			_getComponent ();
			_particleEffectSetting ();
			_charName.text = name;
			
			_newChar.mainTexture = CharacterInspector.instance.getTexture (code);
			_oldChar.mainTexture = CharacterInspector.instance.getTexture (code);
			// A fixed 302 by 302 size keeps both portraits equal whatever the texture's own size.
			_newChar.SetDimensions (302, 302);
			_oldChar.SetDimensions (302, 302);
			_setCharacterStarGrade (gradeNew, gradeOld);
		}
        
        /// <summary>
        /// Avatar variant: the two records may name different characters, and no star grades are
        /// set here.
        /// </summary>
        public void setParamInfo(string name, STUserCharacter newchar, STUserCharacter oldChar)
        {
            _findUi();
            _getComponent();
            _particleEffectSetting();
            _charName.text = name;

            Character.AvatarSystem.instance.change(_newCharSpine, newchar.character.ToString(),false);
            Character.AvatarSystem.instance.play(_newCharSpine, "idle", true);
            // A sorting order one above the parent window's UIPanel draws the Spine mesh over that
            // panel's NGUI widgets.
            _newCharSpine.GetComponent<MeshRenderer>().sortingOrder = WindowsManager.instance.getMother(this.transform).gameObject.GetComponent<UIPanel>().sortingOrder + 1;


            Character.AvatarSystem.instance.change(_oldCharSpine, oldChar.character.ToString(), false);
            Character.AvatarSystem.instance.play(_oldCharSpine, "idle", true);
            _oldCharSpine.GetComponent<MeshRenderer>().sortingOrder = WindowsManager.instance.getMother(this.transform).gameObject.GetComponent<UIPanel>().sortingOrder + 1;
        }

		/// <summary>
		/// Paths are relative to this transform, so the hierarchy must contain them; the spine
		/// lookups dereference .gameObject directly on the result.
		/// </summary>
		private void _findUi()
		{
			_newChar = Finder.findChild<UITexture>(transform, "Character");
			_oldChar = Finder.findChild<UITexture>(transform, "Character_Old");
			_newCharSpine = Finder.findChild(transform, "Character/spine").gameObject;
			_oldCharSpine = Finder.findChild(transform, "Character_Old/spine").gameObject;
			_gradeIcon_new = Finder.findChild<UISprite>(transform, "Character/Container_Star/GradeIcon_New");
			_gradeIcon_old = Finder.findChild<UISprite>(transform, "Character_Old/Container_Star/GradeIcon_Old");
			_charName = Finder.findChild<UILabel>(transform, "Title/TxtName");
			_transBG = Finder.findChild<Transform>(transform, "Container_BG");

		}

		private void _setCharacterStarGrade(string gradeNew, string gradeOld)
		{
			// Enum.Parse throws ArgumentException for a string that is not a grade name, before
			// either star row is touched.
			EnumCharacterGrade newGrade = (EnumCharacterGrade)System.Enum.Parse(typeof(EnumCharacterGrade), gradeNew);
			EnumCharacterGrade oldGrade = (EnumCharacterGrade)System.Enum.Parse(typeof(EnumCharacterGrade), gradeOld);
			
			// Star containers are fetched on each call rather than cached by _findUi.
			_containerGradeNew = Finder.findChild<GradeViewer>(this.transform, "Character/Container_Star");
			_containerGradeOld = Finder.findChild<GradeViewer>(this.transform, "Character_Old/Container_Star");

			_containerGradeNew.gradeToStarCreater(newGrade, _gradeIcon_new);
			_containerGradeOld.gradeToStarCreater(oldGrade, _gradeIcon_old);
		}

		public void HightGradeBGActive(bool bActive)
		{
			// Relies on _transBG having been set by _findUi through setParamInfo.
			_transBG.gameObject.SetActive(bActive);
		}

		private void _getComponent()
		{
			// Looks up _oldChar again using the same path as _findUi.
			_oldChar = Finder.findChild<UITexture>(this.transform, "Character_Old");
			_titleWidget = Finder.findChild<UIWidget>(this.transform, "Title");
		}
		
		private void _particleEffectSetting()
		{
			// Each setParamInfo call instantiates a new copy of the effect prefab under this
			// object; _shockwave then refers to the newest copy.
			_shockwaveObj = GameObject.Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ui/pref_hightGradeEffect"));
			_shockwave = _shockwaveObj.GetComponent<ParticleSystem>();
			_shockwave.transform.parent = this.transform;
			// Zero local position and unit scale centre the effect on this object at this object's
			// scale.
			_shockwave.transform.localPosition = Vector3.zero;
			_shockwave.transform.localScale    = Vector3.one;
		}

        private void OnEnable()
        {
        }

        public void SFX_SHOCKWAVE()
		{
			// The null check covers calls made before setParamInfo has created the effect.
			if (_shockwave != null)
			{
				// Stopping before Play restarts the burst from the beginning, even when the
				// previous one is still running.
				_shockwave.Stop();
				_shockwave.Play();
			}
			SoundManager.instance.play("se_68");
			
		}

		public void SFX_SHOCKWAVE_HIDE()
		{
			if (_shockwave != null)
			{
				_shockwave.Stop();
			}
		}

		public void SFX_COMBINE()
		{
			SoundManager.instance.play("se_68");
		}

		private void _showLightPoles()
		{
			// Plays only when _lightPoles has been assigned.
			if (_lightPoles != null)
			{
				_lightPoles.Play();
			}
		}

		public void SFX_COMBINE_END()
		{
			SoundManager.instance.play("se_5");
			_showLightPoles();
		}

		public void aniEnd()
		{
			// Skips the callback when no handler is attached.
			if (onHightAniEnd != null)
			{
				onHightAniEnd();
			}
		}
	}
}
