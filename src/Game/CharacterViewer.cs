/*
 * Shows one character's card: a spine avatar, its name, the first skill's description, its level
 * and a gauge of progress toward the next level. The child widgets are looked up once, either from
 * Awake or lazily from display, and five hidden star sprites are built from the prefab's spStar.
 * The shown character defaults to the player's active one, and display can switch it. IsUpgrade
 * and LevelupPrice read the same stored code each time they are called, and clicking the avatar
 * steps it to its next animation.
 */
using UnityEngine;
using Api;
using Character;
using Game;
using Evrera;

namespace Game
{
	public class CharacterViewer : MonoBehaviour 
	{
		/// <summary>
		/// Always five entries: index 0 is the spStar child already in the prefab, and the rest are
		/// clones placed under the same parent. All of them start hidden.
		/// </summary>
		private UISprite[] 		_stars;
		/// <summary>
		/// Local x of the original star, kept as the horizontal reference for the row.
		/// </summary>
		private float			_starCenterPos;
		private UILabel			_txtName;
		private UILabel			_txtSkill;
		private UILabel			_txtLevel;
		/// <summary>
		/// Replaced by 36 in initInstances, so this initial value is only in effect before
		/// initialization.
		/// </summary>
		private float			_fStarSpace = 20.0f;
		
		private bool			_initialized;
		private GameObject 		_spine;
		private ButtonForNGUI	_btnAvatar;
		
		private UILabel			_txtAmount;
		private UISprite 		_spAmountFullBG;
		private UISlider        _sliderAmount;

		/// <summary>
		/// Set to the active character when initialized and replaced whenever display receives a
		/// non-null code. IsUpgrade and LevelupPrice query whatever code was stored last.
		/// </summary>
		private string			_strCharacterCode;

		private int				_grade = 0;
		public void Awake()
		{
			// display can initialize the viewer before Awake runs, so this guard keeps the widgets
			// from being looked up again and the stars from being cloned twice.
			if(_initialized) {return;}
			initInstances();

		}
		/**	Init Methods
          */
		private void initInstances()
		{
			_fStarSpace							= 36;
			_btnAvatar							= Finder.findChild<ButtonForNGUI>(transform, "btnAvatar");
			_btnAvatar.effect					= BUTTON_EFFECT.NONE;
			_btnAvatar.onMouseClick				= _onClickAvatar;
			_spine								= Finder.findChild(transform, "spine").gameObject;
			_txtName							= Finder.findChild<UILabel>(transform, "txtName");
			_txtSkill							= Finder.findChild<UILabel>(transform, "skill/txt");
			_txtLevel							= Finder.findChild<UILabel>(transform, "level/txt");
			_sliderAmount						= Finder.findChild<UISlider>(transform, "amount/gauge");
			_txtAmount 							= Finder.findChild<UILabel> (transform, "amount/gauge/txt");
			_spAmountFullBG 					= Finder.findChild<UISprite> (transform, "amount/gauge/bgblue");

			_stars 								= new UISprite[5];
			for(int i = 0; i < 5; ++i)
			{
				if(i == 0)
				{
					// The first star is the prefab's own sprite, and its x position becomes the
					// reference for the row.
					_stars[i]					= Finder.findChild<UISprite>(transform, "spStar");
					_starCenterPos				= _stars[i].transform.localPosition.x;
				}
				else
				{
					// Each further star is a copy of star 0, so every star shares its sprite
					// settings.
					_stars[i]					= Instantiate(_stars[0]) as UISprite;
				}
				_stars [i].gameObject.SetActive(false);
				_stars [i].name				= "star_" + i;
				// Assigning transform.parent keeps the world transform, which is why the local
				// scale is reset to one afterward.
				_stars [i].transform.parent	= _stars[0].transform.parent;
				// Depth rises with the index, so a later star draws above an earlier one.
				_stars [i].depth			= _stars[0].depth + i;
				_stars [i].transform.localScale = Vector3.one;
			} // end for

			// Needs Player to already know the active character, because this runs at Awake time.
			_strCharacterCode = Player.instance.GetActiveCharacter ().character.ToString ();
			_initialized						= true;
		}
		
		/**	Display Methods
          */
		public void display(string strCharacterCode = null)
		{
			if(!_initialized){ initInstances();}

			// Passing null keeps the stored code, so calling display() with no argument refreshes
			// the current character.
			if (strCharacterCode != null) {
				_strCharacterCode = strCharacterCode;
			}

			MonoConsole.log ("character shop code : " + strCharacterCode);
			STCharacterMeta 	metaData	= CharacterInspector.instance.findCharacterMeta (_strCharacterCode);

			Character.AvatarSystem.instance.equipMyCharacterParts(_spine, _strCharacterCode, "idle");

			// One above the parent UIPanel's sorting order, so the spine mesh renders over that
			// panel's widgets. The parent must carry a UIPanel.
			_spine.GetComponent<MeshRenderer>().sortingOrder = transform.parent.GetComponent<UIPanel>().sortingOrder + 1;
			
			STUserCharacter		_character	= CharacterInspector.instance.findOwnCharacter (_strCharacterCode);

			Grade	= metaData.grade;
			_txtName.text		= Languages.instance.findCharacterName(_strCharacterCode);
			float keyFactor = 1.0f;

			// Only the first skill is described. Its description string is used as a format
			// pattern with the factor as argument {0}.
			if(metaData.skills != null) {
				keyFactor = metaData.skills[0].levelFactor;
				keyFactor = Player.instance.GetCharacterSkillFactor(_strCharacterCode);

				string setText = string.Empty;
				// An owned character shows its numeric factor, and an unowned one shows "?" in its
				// place.
				if(_character != null && 0 <= _character.level) {
					setText = string.Format(Languages.instance.findSkillDesc(metaData.skills[0].skill), keyFactor);
				} else {
					setText = string.Format(Languages.instance.findSkillDesc(metaData.skills[0].skill), "?");
				}
				_txtSkill.text		= setText;
			}
			else {
				_txtSkill.text		= string.Empty;
			}
			
			// Unowned: the gauge and texts are cleared and the avatar is set to idle.
			if (_character == null) {
				_sliderAmount.gameObject.SetActive (false);
				_txtLevel.text		= string.Empty;
				_txtAmount.text 	= string.Empty;
				AvatarSystem.instance.play(_spine, "idle");

			} else {
				_sliderAmount.gameObject.SetActive (true);
				_txtLevel.text		= _character.level.ToString ();
				int charCode		= (int)_character.character;
				int nextReq			= Player.instance.GetCharNextLevelRequires(charCode.ToString ());
				
				// A value of -1 means no next level. The text reads "MAX", the full background
				// turns on, and the slider keeps its previous value.
				if (nextReq == -1) {
					_spAmountFullBG.enabled	= true;
					_txtAmount.text 	= "MAX";
				} else {
					// For amount 30 and requirement 40, this gives slider 0.75, text "30/40" and
					// the full background off. At an amount of 40 or more the background turns on.
					_sliderAmount.value		= (float)_character.amount / (float)nextReq;
					_txtAmount.text 	= _character.amount + "/" + nextReq;
					if(nextReq <= _character.amount) {
						_spAmountFullBG.enabled	= true;
					} else {
						_spAmountFullBG.enabled	= false;
					}					
				}
			}
		}
		
		/// <summary>
		/// Same gauge logic as display, but any negative maximum counts as max. The current amount
		/// gets thousands separators, so 1234 against 2000 shows "1,234 / 2000" at 0.617.
		/// </summary>
		private void setAmountUI(int nCurAmount, int nMaxAmount)
		{
			if (nMaxAmount < 0) {
				_txtAmount.text		= "MAX";
				_spAmountFullBG.enabled		= true;
			} else {
				_txtAmount.text 	= nCurAmount.ToString ("N0") + " / " + nMaxAmount.ToString();
				_sliderAmount.value = (float)nCurAmount / (float)nMaxAmount;
				if(nMaxAmount <= nCurAmount) {
					_spAmountFullBG.enabled	= true;
				} else {
					_spAmountFullBG.enabled	= false;
				}
			}
		}
		/**	Apply upgrade condition
          * 
          * return boolean
          * 
          */
		public bool IsUpgrade
		{
			// True only when the character is owned, is not at max level and its amount has
			// reached the requirement. This is the same condition that lights the full background
			// in display.
			get
			{
				STUserCharacter		_character	= CharacterInspector.instance.findOwnCharacter (_strCharacterCode);

				if (_character == null) {
					return false;
				}
				int charCode		= (int)_character.character;
				int nextReq			= Player.instance.GetCharNextLevelRequires(charCode.ToString ());
				
				if (nextReq == -1) {
					return false;
				}

				return nextReq <= _character.amount;
			}
		}
		/**	Level up require coin
          * 
          * return float character level up require coin
          * if not found value is -1.0f
          * 
          */
		public float LevelupPrice
		{
			// Returns -1 for a character that is not owned. Otherwise it returns the coin price
			// from Player as is.
			get
			{
				STUserCharacter		_character	= CharacterInspector.instance.findOwnCharacter (_strCharacterCode);

				if (_character != null) {
					int     charCode			= (int)_character.character;
					float 	price     			= Player.instance.GetCharnextLevelCoinRequires(charCode.ToString ());

					return price;
				}
				
				return -1.0f;
			}
		}
		
		private void _onClickAvatar(MouseEvent2D evt)
		{
			AvatarSystem.instance.playNextAnimation(_spine);
		}

		private int Grade
		{
			get
			{
				return _grade;
			}
			set
			{
				_grade = value;
				float fCharacterMidPos	= ((float)(_grade - 1) * _fStarSpace / 2);
			}
		}
	}
}
