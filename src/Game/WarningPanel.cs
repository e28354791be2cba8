/*
 * Fades every child sprite's alpha with a DOTween tween tagged with a fixed id, and slides a
 * warning character in with a talk box. Show fades between 1 and 0. When a fade completes while
 * the flag is still set, the tween is killed and Show restarts from the first sprite's alpha, so
 * the fade alternates until Stop clears the flag and sets the alpha to 0. Pause and Resume act on
 * the tagged tween only while the flag is set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

namespace Game
{
	public class WarningPanel : MonoDispatchObject
	{
		private bool m_isWarning;
		private const int WARNING_TWEEN_ID = 666;

		public Transform m_warningChar;
		private Transform m_warningTalkBox;
		private List<UISpriteObject> m_warningImageList;

		public WarningPanel ()
		{
		}

		public bool IsWarning
		{
			get
			{
				return m_isWarning;
			}
			set
			{
				// The setter only stores the flag and does not start or stop any tween.
				if (!m_isWarning.Equals (value))
				{
					m_isWarning = value;
				}
			}
		}

		public void ShowWarningCharacter()
		{
			// The character moves to x -300 over 0.5 s. The talk box scales up after 0.5 s, and at
			// 2 s both retract, with the character moving back to x -507.
			m_warningChar.DOLocalMoveX(-300, 0.5f).SetEase(Ease.InOutSine);
			StartCoroutine(showTalkBox(0.5f));
			StartCoroutine(HideWarningCharacter(2f));
		}

		IEnumerator showTalkBox(float delayTime)
		{
			yield return new WaitForSeconds(delayTime);
			m_warningTalkBox.DOScale(Vector3.one, 0.5f).SetEase(Ease.InOutSine);
		}

		IEnumerator HideWarningCharacter(float delayTime)
		{
			yield return new WaitForSeconds(delayTime);
			m_warningChar.DOLocalMoveX(-507, 0.5f).SetEase(Ease.InOutSine);
			m_warningTalkBox.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InOutSine);
		}

		public void Show (float _startAlpha = 1)
		{
			float _toAlpha = 1;
			Ease _easeType = Ease.InQuad;

			// Starting at 1 fades out to 0 with OutQuad; any other start fades in to 1 with
			// InQuad, so Show(0) goes from 0 to 1.
			if (_startAlpha.Equals (1))
			{
				_easeType = Ease.OutQuad;
				_toAlpha = 0;
			}

			Tween _tween = DOTween.To (onUpdateWarning, _startAlpha, _toAlpha, 0.5f);
			_tween.SetId (WARNING_TWEEN_ID);
			_tween.SetEase (_easeType);
			_tween.OnComplete (onCompleteWarning);
		}

		public void Pause ()
		{
			if (m_isWarning)
			{
				DOTween.Pause (WARNING_TWEEN_ID);
			}
		}

		public void Resume ()
		{
			if (m_isWarning)
			{
				DOTween.Play (WARNING_TWEEN_ID);
			}
		}

		public void Stop ()
		{
			m_isWarning = false;
			DOTween.Kill (WARNING_TWEEN_ID, false);
			changeWarningImageAlpha (0);
		}

		protected override void _onAwake ()
		{
			base._onAwake ();

			// m_warningChar is public and must be assigned before awake, with a child named
			// spTalkBox.
			m_warningTalkBox = m_warningChar.Find("spTalkBox");

			m_warningImageList = new List<UISpriteObject> ();
			// Only sprites found under this object at awake are faded.
			UISpriteObject[] _list = GetComponentsInChildren<UISpriteObject> ();

			foreach (var item in _list)
			{
				m_warningImageList.Add (item);
			}
		}

		protected override void _onStart ()
		{
			base._onStart ();

			changeWarningImageAlpha (0);
		}

		private void changeWarningImageAlpha (float _alpha)
		{
			foreach (UISpriteObject _sp in m_warningImageList)
			{
				// Alpha values outside 0 to 1 are ignored, and sprites already at the value are
				// left alone.
				if (0 <= _alpha && _alpha <= 1)
				{
					if (!_sp.Color.a.Equals (_alpha))
					{
						Color _newColor = _sp.Color;
						_newColor.a = _alpha;
						_sp.Color = _newColor;
					}
				}
			}
		}

		private void onUpdateWarning (float _value)
		{
			changeWarningImageAlpha (_value);
		}

		private void onCompleteWarning ()
		{
			if (m_isWarning)
			{
				DOTween.Kill (WARNING_TWEEN_ID, false);

				float _startAlpha = 0;

				// Only the first sprite is checked, so the list must not be empty; at exactly 1
				// the next pass fades out, otherwise it fades in.
				if (m_warningImageList[0].Color.a.Equals (1))
				{
					_startAlpha = 1;
				}

				Show (_startAlpha);
			}
		}
	}
}
