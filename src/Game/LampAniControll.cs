/*
 * Runs the lamp appear, shake or jelly-jump and smoke/cloud sequence through Animator integer
 * parameters, and reports when it ends. One of the set...Value presets chooses the lamp look, the
 * effect and the in-lamp animation. Enabling the object fades the lamp in over 0.5 seconds and
 * then starts that animation. showSmokeCloud and aniEffectFinsh are public, and onEventEnd is
 * raised from aniEffectFinsh.
 */
using UnityEngine;
using System.Collections;

namespace Game
{
	public class LampAniControll : MonoBehaviour
	{
		public LampAniControll.__OnEventEnd onEventEnd;

		public LampAniControll.ShowLampType showLampType;

		public LampAniControll.LampEffectType lampEffectType;

		/// <summary>
		/// Cast to int and written to the lamp Animator's AniState parameter by shakeAniPlay.
		/// </summary>
		public LampAniControll.AniPlayState aniState;

		private Animator _aniLamp;

		private Animator _aniSmoke;

		private Animator _aniCloud;

		private UIWidget _lamp;

		private UIWidget _containerClouds;

		private UITexture _lampBody;

		private UITexture _lampTop;

		private UISprite _char;

		private const string STATE_NAME = "AniState";

		/// <summary>
		/// Seconds between starting the shake state and switching AniState to 6.
		/// </summary>
		public float shakePlayTime = 2f;

		private void Awake()
		{
			getComponent ();
		}

		private void getComponent ()
		{
			_aniLamp = GetComponent<Animator>();
			_aniSmoke = Finder.findChild<Animator>(transform, "Container_Smoke");
			_aniCloud = Finder.findChild<Animator>(transform, "Container_Clouds");
			_lamp = transform.Find("Lamp").GetComponent<UIWidget>();
			_lampBody = Finder.findChild<UITexture>(transform, "Lamp/LampBody");
			_lampTop  = Finder.findChild<UITexture>(transform, "Lamp/LampTop");
			_char	  = Finder.findChild<UISprite>(transform, "Character");
			_containerClouds = transform.Find ("Container_Clouds").GetComponent<UIWidget> ();
		}

		public void setCharImg (string charName)
		{
			_char.spriteName = charName;
		}

		/// <summary>
		/// OnEnable reads these fields, so a preset must be applied before the object is enabled
		/// for it to take effect.
		/// </summary>
		public void setSpinNomalValue ()
		{
			showLampType = ShowLampType.NOMAL;
			lampEffectType = LampEffectType.SPIN;
			aniState = AniPlayState.SHAKE;
		}

		public void setSpinCashValue ()
		{
			showLampType = ShowLampType.CASH;
			lampEffectType = LampEffectType.SPIN;
			aniState = AniPlayState.SHAKE;
		}

		public void setAwakenValue ()
		{
			showLampType = ShowLampType.CASH;
			lampEffectType = LampEffectType.GRADE_UP;
			aniState = AniPlayState.JELLY_JUMP;
		}

		private void OnEnable ()
		{
			showFadeIn ();
		}
		
		/// <summary>
		/// The lamp's scale is reset and the lamp and clouds are made fully transparent before the
		/// fade coroutine starts.
		/// </summary>
		public void showFadeIn ()
		{
			setLampType ();
			setReadyAni ();
			((UnityEngine.Component)_lamp).transform.localScale = Vector3.one;
			_lamp.alpha = 0f;
			_containerClouds.alpha = 0f;

			StartCoroutine (fadeIn ());
		}

		/// <summary>
		/// The values 1 and 2 match SPIN_READY and GRADYUP_READY in AniPlayState.
		/// </summary>
		private void setReadyAni ()
		{
			switch (lampEffectType) {
			case LampEffectType.SPIN:
				_aniLamp.SetInteger (STATE_NAME, 1);
				break;
			case LampEffectType.GRADE_UP:
				_aniLamp.SetInteger (STATE_NAME, 2);
				break;
			default:
				_aniLamp.SetInteger (STATE_NAME, 1);
				break;
			}
		}

		private void setLampType ()
		{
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

			LampPixelPerfect ();
		}

		/// <summary>
		/// Normal uses Animator layer 1 and cash uses layer 2; each method sets the other layer's
		/// weight to zero so that only one of them shows.
		/// </summary>
		private void setNomalLamp ()
		{
			_aniLamp.SetBool ("Cash", false);
			_aniLamp.SetLayerWeight (1, 1);    	
			_aniLamp.SetLayerWeight (2, 0);

			Vector3 pos = _lampTop.transform.localPosition;
			pos.x = 26f;

			_lampTop.transform.localPosition = pos;
		}

		private void setCashLamp ()
		{
			_aniLamp.SetBool ("Cash", true);
			_aniLamp.SetLayerWeight (1, 0);    	
			_aniLamp.SetLayerWeight (2, 1);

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
		/// Each step waits about one frame. The alpha is Lerp(0, 1, 2t), so at t = 0.25 the alpha
		/// is 0.5, and it reaches 1 once t passes 0.5.
		/// </summary>
		private IEnumerator fadeIn ()
		{
			// Lamp 등장이 끝나고 Lamp 내부 애니메이션 (Shaking 또는 Jelly Jump) 작동
			float m_BGAniTime = 0f;
			while (m_BGAniTime < 0.5f)
			{
				yield return new WaitForSeconds(Time.deltaTime);
				m_BGAniTime += Time.deltaTime;
				_lamp.alpha = Mathf.Lerp(0f, 1f, m_BGAniTime * 2f);
			}
			switch (lampEffectType) {
			case LampEffectType.SPIN:
				shakeAniPlay ();
				break;
			case LampEffectType.GRADE_UP:
				aniGradeUpStart ();
				break;
			default:
				shakeAniPlay ();
				break;
			}
		}

		private void aniGradeUpStart ()
		{
			// 3 matches GRADYUP_START; this path schedules no end state.
			_aniLamp.SetInteger (STATE_NAME, 3);
		}

		private void shakeAniPlay ()
		{
			MonoConsole.warnning ("shakeAniPlay");
			// With the presets, this writes 4 (SHAKE) for spin and 5 (JELLY_JUMP) for grade-up.
			_aniLamp.SetInteger (STATE_NAME, (int)aniState);
			// The method is called by name, so renaming aniEndPlay stops the end state from ever
			// being set.
			Invoke ("aniEndPlay", shakePlayTime);
		}

		private void aniEndPlay ()
		{
			// 6 matches END in AniPlayState.
			_aniLamp.SetInteger (STATE_NAME, 6);
		}

		/// <summary>
		/// Starts the smoke and cloud Animators, fades the clouds in, and plays the lamp-end sound.
		/// </summary>
		public void showSmokeCloud ()
		{
			showSmoke ();
			showCloud();
			SFX_LAMPEND ();
		}

		private void showSmoke ()
		{
			_aniSmoke.SetInteger (STATE_NAME, 1);
		}

		private void showCloud ()
		{
			_aniCloud.SetInteger (STATE_NAME, 1);
			StartCoroutine (fadeInCloud ());
		}

		private IEnumerator fadeInCloud ()
		{
			float m_BGAniTime = 0f;
			while (m_BGAniTime < 0.5f)
			{
				yield return new WaitForSeconds(Time.deltaTime);
				m_BGAniTime += Time.deltaTime;
				_containerClouds.alpha = Mathf.Lerp(0f, 1f, m_BGAniTime * 2f);
			}
		}

		/// <summary>
		/// onEventEnd is called only when a listener is assigned.
		/// </summary>
		public void aniEffectFinsh ()
		{
			MonoConsole.warnning ("aniEffectFinsh");
			if (onEventEnd != null) {
				onEventEnd ();
			}
		}

		public void SFX_AWAKEN ()
		{
			SoundManager.instance.play("se_6");
		}

		public void SFX_CHARACTER ()
		{
			SoundManager.instance.play("se_35");
		}

		public void SFX_LAMPEND ()
		{
			SoundManager.instance.play("se_48");
		}

		public enum ShowLampType
		{
			NOMAL,

			CASH
		}
		
		public enum LampEffectType
		{
			SPIN,
			
			GRADE_UP
		}
		
		// Unity LampAni 에서 정의한 AniController 의 상태 인식값과 일치.
		// 변경할 경우 LampAni.animContoller 도 확인 필요.
		public enum AniPlayState {
			EMPTY,
			SPIN_READY,
			GRADYUP_READY,
			GRADYUP_START,
			SHAKE,
			JELLY_JUMP,
			END
		}
		
		public delegate void __OnEventEnd();
	}
}
