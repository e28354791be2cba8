/*
 * Plays and reverses a screen effect with DOTween: three ice sprites slide in from off-screen
 * positions while a fourth fades in. Show snaps everything to the hidden state, shakes the three
 * moving sprites and runs a 0→1 value tween tagged TWEEN_ID, whose updates set positions and
 * alpha. Stop runs the same value from 1 back to 0 and dispatches the end event when it finishes.
 * Each entry point first kills the tagged tween and any tweens on the three transforms, so a new
 * run never competes with an old one. Start and end are reported as SkillEffectEvent with the same
 * id and duration.
 */
using UnityEngine;

using DG.Tweening;

namespace Game
{
	/// <summary>
	/// 얼음기둥 스킬 UI
	/// </summary>
	public class Skill003EffectObject : BaseUIEffectObject
	{
		/// <summary>
		/// 기본 탑스킬 위치.
		/// </summary>
		private const float VISIBLE_TOP_ICE_POS_Y = 480.0f;

		/// <summary>
		/// 기본 왼쪽스킬 위치.
		/// </summary>
		private const float VISIBLE_LEFT_ICE_POS_X = 320f;

		/// <summary>
		/// 기본 오른쪽스킬 위치.
		/// </summary>
		private const float VISIBLE_RIGHT_ICE_POS_X = -310f;

		/// <summary>
		/// 안보이는 위치 포지션.
		/// </summary>
		private const float DISABLE_TOP_ICE_POS_Y = 750f;

		private const float DISABLE_LEFT_ICE_POS_X = 400f;

		private const float DISABLE_RIGHT_ICE_POS_X = -400f;

		/// <summary>
		/// Id shared by the value tween in Show and in Stop, so either one can kill the other's
		/// progress.
		/// </summary>
		private const int TWEEN_ID = 312312;

		private UISpriteObject m_spIce;
		private UISpriteObject m_spTopIce;
		private UISpriteObject m_spLeftIce;
		private UISpriteObject m_spRightIce;

		public Skill003EffectObject(){}

		/// <summary>
		/// 연출을 실행한다.
		/// </summary>
		/// <param name="_endPos">최종 UI 위치.</param>
		public override void Show( Vector3 _endPos )
		{
			DOTween.Kill( TWEEN_ID, false );
			DOTween.Kill( m_spTopIce.transform, false );
			DOTween.Kill( m_spLeftIce.transform, false );
			DOTween.Kill( m_spRightIce.transform, false );

			Vector3 topIcePos = m_spTopIce.transform.localPosition;
			Vector3 leftIcePos = m_spLeftIce.transform.localPosition;
			Vector3 rightIcePos = m_spRightIce.transform.localPosition;

			// Starts from the hidden offsets, so the value tween moves the sprites in from the
			// same place on each Show.
			topIcePos.y = DISABLE_TOP_ICE_POS_Y;
			leftIcePos.x = DISABLE_LEFT_ICE_POS_X;
			rightIcePos.x = DISABLE_RIGHT_ICE_POS_X;

			m_spTopIce.transform.localPosition = topIcePos;
			m_spLeftIce.transform.localPosition = leftIcePos;
			m_spRightIce.transform.localPosition = rightIcePos;

			Color color = m_spIce.Color;
			color.a = 0f;
			m_spIce.Color = color;

			visible = true;
			
			// The shakes run at the same time as the value tween, and they also move these
			// transforms.
			Tween tweenTopIce = m_spTopIce.transform.DOShakePosition( 0.3f, new Vector3( 25, 0 , 0) );
			Tween tweenLeftIce = m_spLeftIce.transform.DOShakePosition( 0.3f, new Vector3( 0, 25 , 0) );
			Tween tweenRightIce = m_spRightIce.transform.DOShakePosition( 0.3f, new Vector3( 0, 25 , 0) );
			
			Tween tweenEnable = DOTween.To( onUpdateEnable, 0f, 1f, 0.3f );
			tweenEnable.SetId( TWEEN_ID );
			tweenEnable.SetEase( Ease.InCubic );
			tweenEnable.OnComplete( onCompleteEnableShow );

			// The start event is dispatched right away, not when the slide-in finishes.
			DispatchEvent( new SkillEffectEvent( "SkillEffectEvent", "SK100", 3f, SkillEffectEvent.EffectState.state_Start, this ) );
		}

		/// <summary>
		/// 연출을 정지한다.
		/// </summary>
		public override void Stop()
		{						
			DOTween.Kill( TWEEN_ID, false );
			DOTween.Kill( m_spTopIce.transform, false );
			DOTween.Kill( m_spLeftIce.transform, false );
			DOTween.Kill( m_spRightIce.transform, false );
			
			Tween tweenTopIce = m_spTopIce.transform.DOShakePosition( 0.45f, new Vector3( 25, 0 , 0) );
			Tween tweenLeftIce = m_spLeftIce.transform.DOShakePosition( 0.45f, new Vector3( 0, 25 , 0) );
			Tween tweenRightIce = m_spRightIce.transform.DOShakePosition( 0.45f, new Vector3( 0, 25 , 0) );
			
			// Positions are not reset first. The value restarts at 1 however far Show got, so an
			// interrupted slide-in jumps to fully shown before it retreats.
			Tween tweenEnable = DOTween.To( onUpdateEnable, 1f, 0f, 0.45f );
			tweenEnable.SetId( TWEEN_ID );
			tweenEnable.SetEase( Ease.OutCubic );
			tweenEnable.OnComplete( onCompleteEnableStop );
		}

		/// <summary>
		/// Snaps to the hidden state with no tween and dispatches no end event. The visible flag is
		/// left unchanged.
		/// </summary>
		public void StopImmediatly()
		{
			DOTween.Kill( TWEEN_ID, false );
			DOTween.Kill( m_spTopIce.transform, false );
			DOTween.Kill( m_spLeftIce.transform, false );
			DOTween.Kill( m_spRightIce.transform, false );

			Vector3 topIcePos = m_spTopIce.transform.localPosition;
			Vector3 leftIcePos = m_spLeftIce.transform.localPosition;
			Vector3 rightIcePos = m_spRightIce.transform.localPosition;
			
			topIcePos.y = DISABLE_TOP_ICE_POS_Y;
			leftIcePos.x = DISABLE_LEFT_ICE_POS_X;
			rightIcePos.x = DISABLE_RIGHT_ICE_POS_X;
			
			m_spTopIce.transform.localPosition = topIcePos;
			m_spLeftIce.transform.localPosition = leftIcePos;
			m_spRightIce.transform.localPosition = rightIcePos;
			
			Color color = m_spIce.Color;
			color.a = 0f;
			m_spIce.Color = color;
		}

		#region Protected

		protected override void _onAwake()
		{
			base._onAwake();

			m_spIce = Finder.findChild<UISpriteObject>( transform, "spIce" );
			m_spTopIce = Finder.findChild<UISpriteObject>( transform, "spTopIce" );
			m_spLeftIce = Finder.findChild<UISpriteObject>( transform, "spLeftIce" );
			m_spRightIce = Finder.findChild<UISpriteObject>( transform, "spRightIce" );
		}

		#region Callback

		private void onUpdateEnable( float _value )
		{
			Vector3 topIcePos = m_spTopIce.transform.localPosition;
			Vector3 leftIcePos = m_spLeftIce.transform.localPosition;
			Vector3 rightIcePos = m_spRightIce.transform.localPosition;
			
			// Interpolates between hidden and shown: top y = 750 − 270·v, left x = 400 − 80·v,
			// right x = −400 + 90·v. So v = 0 gives the hidden constants, and v = 1 gives 480, 320
			// and −310. The alpha of the fading sprite equals v.
			topIcePos.y = DISABLE_TOP_ICE_POS_Y - Mathf.Abs( 750 - VISIBLE_TOP_ICE_POS_Y ) * _value;
			leftIcePos.x = DISABLE_LEFT_ICE_POS_X - Mathf.Abs( 400 - VISIBLE_LEFT_ICE_POS_X ) * _value;
			rightIcePos.x = DISABLE_RIGHT_ICE_POS_X + Mathf.Abs( -400 - VISIBLE_RIGHT_ICE_POS_X ) * _value;
			
			m_spTopIce.transform.localPosition = topIcePos;
			m_spLeftIce.transform.localPosition = leftIcePos;
			m_spRightIce.transform.localPosition = rightIcePos;
			
			Color color = m_spIce.Color;
			color.a = _value;
			m_spIce.Color = color;							
		}

		private void onCompleteEnableShow()
		{
			DOTween.Kill( TWEEN_ID, false );
		}

		private void onCompleteEnableStop()
		{
			DOTween.Kill( TWEEN_ID, false );
			
			DispatchEvent( new SkillEffectEvent( "SkillEffectEvent", "SK100", 3f, SkillEffectEvent.EffectState.state_End, this ) );
		}
		#endregion

		#endregion

	}
}
