/*
 * Shows a character thumbnail, made of a portrait texture, a name and an exp bar, from a character
 * code. Each change overload reduces its input to a code, looks it up in CharacterInspector, and
 * fills the widgets. Unknown codes are replaced with "NONE". If even that lookup fails, the
 * widgets are cleared.
 */
using Evrera;
using UnityEngine;
using Spine.Unity;

namespace Game
{
	public class CharacterViewerThumbnail : MonoObject
	{
		private UITexture _spChar;

		private UISprite _spExp;

		private UISprite _spGrade;

		private UILabel _txtName;

		private Vector2 _textureSize;

		private UISprite _expBar;

		public CharacterViewerThumbnail()
		{
		}

		/// <summary>
		/// Tries the nested path first and falls back to a top-level SpChar.
		/// </summary>
		protected override void _onAwake()
		{
			_spChar = Finder.findChild<UITexture>(transform, "Container_Char/SpChar");
			if (null == _spChar) {
				_spChar = Finder.findChild<UITexture>(transform, "SpChar");
			}
			_txtName = Finder.findChild<UILabel>(transform, "TxtName");
			_spGrade = Finder.findChild<UISprite>(transform, "ContainerGrade/SpGrade");
			_spExp = Finder.findChild<UISprite>(transform, "ContainerLevel/SpExp");
			_expBar = Finder.findChild<UISprite>(transform, "ContainerLevel/SpExp");
			// The prefab size is stored once, so every later change resizes the texture back to it
			// whatever the loaded image's size.
			_textureSize = _spChar.localSize;
		}

		public virtual void change(MCharacter m)
		{
			if (m != null)
			{
				change(m.code, m.grade, m.level);
			}
		}

		public virtual void change(Api.STUserCharacter m)
		{
			if (m != null)
			{
				// The grade comes from the character's metadata rather than from the user record;
				// only the level comes from m.
				change(m.character.ToString(), CharacterInspector.instance.findCharacterMeta(m.character.ToString()).grade, m.level);
			}
		}

		/// <summary>
		/// An unknown code is replaced with "NONE" and looked up again. A null result at this point
		/// means "NONE" itself has no row, and the widgets are emptied.
		/// </summary>
		public virtual void change(string strCode, int nGrade, int nLevel)
		{
			if (CharacterInspector.instance.findCharacter(strCode) == null)
			{
				strCode = "NONE";
			}
			MCharacter mCharacter = CharacterInspector.instance.findCharacter(strCode);
			if (mCharacter == null)
			{
				this._spExp.fillAmount = 0f;
				this._spChar.mainTexture = null;
				this._txtName.text = string.Empty;
			}
			else
			{
				// The "NONE" entry shows no portrait and no name.
				if (strCode != "NONE")
				{
					this._spChar.mainTexture = CharacterInspector.instance.getTexture(strCode);
				}
				else
				{
					this._spChar.mainTexture = null;
				}
				this._spChar.SetDimensions((int)this._textureSize.x, (int)this._textureSize.y);
				if (mCharacter.code.ToString() != "NONE")
				{
					this._txtName.text = mCharacter.name.ToString();
				}
				else
				{
					this._txtName.text = string.Empty;
				}
				if (null != this._spExp)
				{
					this._spExp.fillAmount = 0f;
				}
				// Toggling the object off and on runs its OnDisable and OnEnable callbacks after
				// the texture and size change.
				this._spChar.gameObject.SetActive(false);
				this._spChar.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Follows the same steps as change, except that the exp bar is not reset when a character
		/// is found.
		/// </summary>
		public virtual void awakenChange(string sCode, string sGrade, int level, int exp ){
			if (CharacterInspector.instance.findCharacter(sCode) == null)
			{
				sCode = "NONE";
			}
			MCharacter mCharacter = CharacterInspector.instance.findCharacter(sCode);
			if (mCharacter == null)
			{
				this._spExp.fillAmount = 0f;
				this._spChar.mainTexture = null;
				this._txtName.text = string.Empty;
			}
			else
			{
				if (sCode != "NONE")
				{
					this._spChar.mainTexture = CharacterInspector.instance.getTexture(sCode);
				}
				else
				{
					this._spChar.mainTexture = null;
				}
				this._spChar.SetDimensions((int)this._textureSize.x, (int)this._textureSize.y);
				if (mCharacter.code.ToString() != "NONE")
				{
					this._txtName.text = mCharacter.name.ToString();
				}
				else
				{
					this._txtName.text = string.Empty;
				}
				this._spChar.gameObject.SetActive(false);
				this._spChar.gameObject.SetActive(true);
			}
		}


		/// <summary>
		/// Sets only the portrait: no lookup is done, so an unknown code goes straight to
		/// getTexture, and the name and exp bar are left as they were.
		/// </summary>
		public virtual void changeImgOnly(string sCode)
		{
			if (("NONE" != sCode))
			{
				this._spChar.mainTexture = CharacterInspector.instance.getTexture(sCode);
			}
			else
			{
				this._spChar.mainTexture = null;
			}
			this._spChar.SetDimensions((int)this._textureSize.x, (int)this._textureSize.y);
		}
	}
}
