/*
 * Keeps one indicator active at a time over a dimmed backdrop. On awake it maps each child
 * indicator to an IndicatorType by its concrete class and hides the dim sprite, and on start every
 * indicator is made invisible. Show and hide calls swap the active entry and attach a listener to
 * it. onEvent removes that listener, clears the active type on hide and dispatches the same event
 * from this controller. Requests it cannot serve still dispatch show or hide straight away.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Game
{
	public class UIIndicatorController : MonoDispatchObject
	{
		/// <summary>
		/// IndicatorType.None means no indicator is showing.
		/// </summary>
		private IndicatorType m_activeIndicator;
		private UISpriteObject m_spriteDimmed;
		private Dictionary<IndicatorType, IUIIndicator> m_indicatorList;

		public UIIndicatorController ():base()
		{

		}

		/// <summary>
		/// Shows the indicator.
		/// </summary>
		/// <param name="_type">Type.</param>
		public void ShowIndicator (IndicatorType _type)
		{
			// An unregistered type, or the type already active, skips straight to dispatching
			// show.
			if (m_indicatorList.ContainsKey (_type) && !m_activeIndicator.Equals (_type))
			{
				// 실행 중인 인디케이터가 있으면 중지
				if (!m_activeIndicator.Equals (IndicatorType.None))
				{
					// The previous indicator is hidden without a listener, so the active type is
					// overwritten here rather than cleared through onEvent.
					m_indicatorList[m_activeIndicator].Hide ();
				}
				
				m_activeIndicator = _type;

				// 장착모드와 레디는 딤드사용 안함
				if(_type != IndicatorType.EquipItem && _type !=IndicatorType.Ready)
				{
					FadeInStartDimned();
				}
				else
					m_spriteDimmed.visible = false;
				
				// The listener removes itself in onEvent after the first show event.
				m_indicatorList[m_activeIndicator].AddEventListener("show", onEvent);
				m_indicatorList[m_activeIndicator].Show ();
			}
			else
			{
				DispatchEvent (new BaseEvent ("show", this));
			}
		}
		
		public void FadeInStartDimned ()
		{
			m_spriteDimmed.visible = true;

			TweenAlpha _tween = m_spriteDimmed.gameObject.GetComponent<TweenAlpha>();
			_tween.from = 0;
			_tween.to = 0.7f;
			_tween.duration = 0.3f;
			_tween.Play();
		}

		public void FadeOutStartDimned ()
		{
			TweenAlpha _tween = m_spriteDimmed.gameObject.GetComponent<TweenAlpha>();
			_tween.duration = 0.3f;
			_tween.eventReceiver = gameObject;
			// The callback is one-shot and hides the sprite once the fade ends; Play(false) runs
			// the tween in reverse, from to back toward from, for example 0.7 back to 0.
			EventDelegate.Add(_tween.onFinished, _onFinishedFadeOutStartDimned, true);

			_tween.Play(false);
		}

		private void _onFinishedFadeOutStartDimned ()
		{
			Debug.Log ("============ _onFinishedFadeOutStartDimned ===============");
			m_spriteDimmed.visible = false;
		}

		public void ShowIndicatorByLastBonus(int _lastBonusCoin)
		{

		}
		
		/// <summary>
		/// Works like ShowIndicator for PlusMinusBonus, except that the dim sprite is always hidden
		/// and no fade runs.
		/// </summary>
		public void ShowIndicatorByPlusMinusBonus ()
		{
			if (m_indicatorList.ContainsKey (IndicatorType.PlusMinusBonus) && !m_activeIndicator.Equals (IndicatorType.PlusMinusBonus))
			{
				// 실행 중인 인디케이터가 있으면 중지
				if (!m_activeIndicator.Equals (IndicatorType.None))
				{
					m_indicatorList[m_activeIndicator].Hide ();
				}
				
				m_activeIndicator = IndicatorType.PlusMinusBonus;
				
				m_spriteDimmed.visible = false;

				m_indicatorList[m_activeIndicator].AddEventListener("show", onEvent);
				m_indicatorList[m_activeIndicator].Show ();
			}
			else
			{
				DispatchEvent (new BaseEvent ("show", this));
			}
		}
		
		public void HideActiveIndicator ()
		{
			// The backdrop fades only if it is visible; with no active indicator, hide is
			// dispatched at once.
			if(m_spriteDimmed.visible)
			{
				FadeOutStartDimned();
			}

			if (!m_activeIndicator.Equals (IndicatorType.None))
			{
				m_indicatorList[m_activeIndicator].AddEventListener("hide", onEvent);
				m_indicatorList[m_activeIndicator].Hide ();
			}
			else
			{
				DispatchEvent (new BaseEvent ("hide", this));
			}
		}

		protected override void _onAwake ()
		{
			base._onAwake ();

			// 실행중인 UI 인디케이터 없음
			m_activeIndicator = IndicatorType.None;
			m_spriteDimmed = Finder.findChild<UISpriteObject> (transform, "spDimmed");

			m_indicatorList = new Dictionary<IndicatorType, IUIIndicator> ();
			BaseUIIndicator[] _indicatorList = GetComponentsInChildren<BaseUIIndicator> ();

			// Classes that are not listed map to None and are skipped; two children of the same
			// class would make Add throw on the duplicate key.
			foreach (BaseUIIndicator item in _indicatorList)
			{
				IndicatorType _type = IndicatorType.None;

				if (item is ReadyIndicator)
				{
					_type = IndicatorType.Ready;
				}
				else if (item is FirecrackerIndicator)
				{
					_type = IndicatorType.Finish;
				}
				else if (item is StageClearIndicator)
				{
					_type = IndicatorType.StageClear;
				}
				else if (item is TimeOverIndicator)
				{
					_type = IndicatorType.TimeOver;
				}
				else if (item is PlusMinusBonus)
				{
					_type = IndicatorType.PlusMinusBonus;
				}
				else
				{
					_type = IndicatorType.None;
				}

				if (!_type.Equals (IndicatorType.None))
				{
					m_indicatorList.Add (_type, (IUIIndicator)item);
				}
			}

			m_spriteDimmed.visible = false;
		}

		protected override void _onStart ()
		{
			base._onStart ();

			foreach (var item in m_indicatorList)
			{
				(item.Value as BaseUIIndicator).visible = false;
			}
		}

		private void onEvent(IEvent _event)
		{
			if (_event != null)
			{
				// The event target must be an IEventDispatcher, and its listener for this event
				// type is removed before the event is passed on.
				IEventDispatcher _target = _event.GetTarget () as IEventDispatcher;
				_target.RemoveEventListener (_event.GetEventType (), onEvent);

				if (_event.GetEventType ().Equals ("hide"))
				{
					m_activeIndicator = IndicatorType.None;
				}

				DispatchEvent (new BaseEvent (_event.GetEventType (), this));
			}
		}

		/// <summary>
		/// 딤드 이미지를 강제로 세팅.
		/// </summary>
		/// <param name="bValue">If set to <c>true</c> b value.</param>
		public void SetDimmedSpriteForce(bool bValue)
		{
			m_spriteDimmed.visible = bValue;
		}
	}
}
