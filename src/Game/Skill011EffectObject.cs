/*
 * Shows a Spine-animated screen effect and reports its start and end as SkillEffectEvent with the
 * same id and duration.
 */
using UnityEngine;
using Spine.Unity;

namespace Game
{
	/// <summary>
	/// 의심글 화면연출.
	/// </summary>
	public class Skill011EffectObject : BaseUIEffectObject
	{		
		private SkeletonAnimation m_skeletonRenderer;

		public Skill011EffectObject(){}

		/// <summary>
		/// 연출을 실행한다.
		/// </summary>
		/// <param name="_endPos">최종 UI 위치.</param>
		public override void Show( Vector3 _endPos )
		{					
			visible = true;

			DispatchEvent( new SkillEffectEvent( "SkillEffectEvent", "SK101", 5.0f, SkillEffectEvent.EffectState.state_Start, this ) );

			// Re-initializing with overwrite set rebuilds the skeleton on each Show, after the
			// start event is dispatched.
			m_skeletonRenderer.Initialize( true );
		}

		/// <summary>
		/// 연출을 정지한다.
		/// </summary>
		public override void Stop()
		{
			// Only reports the end; the object stays visible.
			DispatchEvent( new SkillEffectEvent( "SkillEffectEvent", "SK101", 5.0f, SkillEffectEvent.EffectState.state_End, this ) );
		}

		#region Protected

		protected override void _onAwake()
		{
			base._onAwake();

			m_skeletonRenderer = GetComponentInChildren<SkeletonAnimation>();
		}
	
		#endregion
	}
}
