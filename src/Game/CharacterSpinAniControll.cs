/*
 * Drives the character spin lamp animation and its sound cues on an NGUI object. Awake caches the
 * Animator, the lamp sprites, the character textures and the White overlay, and hides that
 * overlay. Each time the object is enabled, the lamp sprites and the top's x offset are set from
 * showLampType. The public methods play sound keys, turn on the White overlay, or call
 * onSpinEffectEnd.
 */
using UnityEngine;
using System.Collections;

namespace Game
{
	public class CharacterSpinAniControll : MonoBehaviour
	{
		public CharacterSpinAniControll.__OnSpinEffectEnd onSpinEffectEnd;

		/// <summary>
		/// Read on every enable, so a change only takes effect the next time the object is enabled.
		/// </summary>
		public CharacterSpinAniControll.ShowLampType showLampType;

		private Animator _aniLamp;

		private UIWidget _lamp;

		private UISprite _lampBody;

		private UISprite _lampTop;

		private UITexture _charHead;

		private UITexture _charBody;

		private const string STATE_NAME = "AniState";

		private const int LAMP_HIGHT = 725;

		private GameObject _white;

		public Transform[] charPartsPos = new Transform[4];

		/// <summary>
		/// Each array holds one local position per entry of charPartsPos, in the same order as that
		/// array.
		/// </summary>
		private Vector3[] _charPartsPosIdle = new Vector3[]{ new Vector3 (8f, 105f, 0f), new Vector3 (1.9f, 56.6f, 0f), new Vector3 (17f, 92f, 0f), new Vector3 (-14f, 100f, 0f) };

		private Vector3[] _charPartsPosSurprised = new Vector3[]{ new Vector3 (26f, 99f, 0f), new Vector3 (2f, 57f, 0f), new Vector3 (29f, 82f, 0f), new Vector3 (-20f, 110f, 0f) };

		private void Awake()
		{
			getComponent ();
		}

		private void getComponent ()
		{
			_aniLamp = GetComponent<Animator>();
			_lamp = transform.Find("Lamp").GetComponent<UIWidget>();
			_lampBody = Finder.findChild<UISprite>(transform, "Lamp/LampBody");
			_lampTop  = Finder.findChild<UISprite>(transform, "Lamp/LampTop");
			_charHead  = Finder.findChild<UITexture>(transform, "Container_Char/Head");
			_charBody  = Finder.findChild<UITexture>(transform, "Container_Char/Body");
			_white = transform.Find("White").gameObject;
			_white.SetActive(false);
			_setCharacterIdle();
		}
			
		/// <summary>
		/// OnEnable runs on every activation, not only the first one, so the lamp sprites are reset
		/// each time the object is shown.
		/// </summary>
		private void OnEnable ()
		{
			showFadeIn ();
		}	

		public void showFadeIn ()
		{
			setLampType ();
		}

		private void setLampType ()
		{
			// Any value other than CASH gets the normal lamp.
			switch (showLampType) {
			case ShowLampType.NOMAL:
				setNomalLamp ();
				break;
			case ShowLampType.CASH:
				setCashLamp ();
				break;
			default:
				setNomalLamp ();
				break;
			}
		}
			
		/// <summary>
		/// The lookups are repeated when the cached references are null, so the lamp can still be
		/// set if the cached fields are empty.
		/// </summary>
		private void setNomalLamp ()
		{
			if (_lampBody == null) {
				_lampBody = Finder.findChild<UISprite> (transform, "Lamp/LampBody");
			}
			if (_lampTop == null) {
				_lampTop = Finder.findChild<UISprite>(transform, "Lamp/LampTop");
			}

			_lampBody.spriteName = "characterSpinEffect_Top_10";
			_lampTop.spriteName = "characterSpinEffect_Top_11";

			// The normal top sits at x 26 and the cash top at x 0; the y and z positions are kept.
			Vector3 pos = _lampTop.transform.localPosition;
			pos.x = 26f;
			_lampTop.transform.localPosition = pos;
		}

		private void setCashLamp ()
		{
			if (_lampBody == null) {
				_lampBody = Finder.findChild<UISprite> (transform, "Lamp/LampBody");
			}
			if (_lampTop == null) {
				_lampTop = Finder.findChild<UISprite>(transform, "Lamp/LampTop");
			}

			_lampBody.spriteName = "characterSpinEffect_Top_10";
			_lampTop.spriteName = "characterSpinEffect_Top_12";

			Vector3 pos = _lampTop.transform.localPosition;
			pos.x = 0f;
			_lampTop.transform.localPosition = pos;
		}

		private void LampPixelPerfect ()
		{
			_lampBody.MakePixelPerfect();
			_lampTop.MakePixelPerfect();
		}

		/// <summary>
		/// Plays the pop sound inside showSmoke and once more here, and turns on the White overlay.
		/// </summary>
		public void showSmokeCloud ()
		{
			showSmoke ();
			showCloud();
			SFX_POP ();
		}

		public void showSmoke ()
		{
			SFX_POP ();
		}

		private void showCloud ()
		{
			_white.SetActive(true);
		}

		private IEnumerator fadeInCloud ()
		{
			float m_BGAniTime = 0f;
			while (m_BGAniTime < 0.5f)
			{
				yield return new WaitForSeconds(Time.deltaTime);
				m_BGAniTime += Time.deltaTime;
			}
		}

		/// <summary>
		/// Calls onSpinEffectEnd only when a listener is assigned.
		/// </summary>
		public void aniEffectFinsh ()
		{
			if (onSpinEffectEnd != null) {
				onSpinEffectEnd ();
			}
		}
		
		private void _setCharacterIdle ()
		{
		}

		// 놀람
		public void characterStateSurprised ()
		{
		}

		public void characterStatePanic ()
		{
		}

		public void BGM_SpinFadeIn ()
		{
		}

		/// <summary>
		/// Each SFX method plays one fixed sound key through SoundManager.
		/// </summary>
		public void SFX_THUD ()
		{
			SoundManager.instance.play("se_58");
		}

		public void SFX_SHAKING ()
		{
			SoundManager.instance.play("se_59");
		}

		public void SFX_SHINE ()
		{
			SoundManager.instance.play("se_60");
		}

		public void SFX_POP ()
		{
			SoundManager.instance.play("se_61");
		}

		public enum ShowLampType
		{
			NOMAL,

			CASH
		}

		public delegate void __OnSpinEffectEnd();
	}
}
