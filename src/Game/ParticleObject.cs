/*
 * Drives a required ParticleSystem as a repeat-counted effect. Play only stores the count and
 * shows the object, and the per-frame update restarts the stopped system while the count lasts,
 * then clears it and dispatches a "complete" event.
 */
using System;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// 파티클 오브젝트.
	/// </summary>
	[RequireComponent( typeof( ParticleSystem ) )]
	public class ParticleObject : MonoDispatchObject
	{
		/// <summary>
		/// Number of restarts left. A negative value is never decremented, so the system keeps
		/// restarting.
		/// </summary>
		private int m_playCount;

		/// <summary>
		/// 생성 타입
		/// </summary>
		private EffectType m_type;

		private ParticleSystem m_particleSystem;

		/// <summary>
		/// 생성 타입
		/// </summary>
		public EffectType Type
		{
			get { return m_type; }
			set
			{
				if( !this.m_type.Equals( value ) )
				{
					this.m_type = value;
				}
			}
		}

		/// <summary>
		/// 파티클을 재생시킨다.
		/// </summary>
		/// <param name="_playCount">재생 수</param>
		public void Play( int _playCount = 1)
		{
			this.m_playCount = _playCount;

			this.visible = true;
		}

		/// <summary>
		/// 파티클을 멈춘다.
		/// </summary>
		public void Stop()
		{
			// Only a running system is stopped. Zeroing the count makes the next update clear it
			// and dispatch "complete" instead of restarting it.
			if( this.m_particleSystem.isPlaying )
			{
				this.m_playCount = 0;
				this.m_particleSystem.Stop();
			}
		}

		#region Public

		#endregion

		#region Protected

		protected override void _onAwake()
		{
			base._onAwake();

			this.m_playCount = 0;

			this.m_type = EffectType.Empty;

			this.m_particleSystem = GetComponent<ParticleSystem>();
			// Stopped at awake so nothing plays until Play sets a count and the update loop starts
			// the system.
			this.m_particleSystem.Stop();
		}

		protected override void _onStart()
		{
			base._onStart();

			this.visible = false;
		}

		protected override void _onUpdate()
		{
			base._onUpdate();

			// Trace for Play(2): stopped with count 2 → Play, count 1; stopped again → Play, count
			// 0; stopped again → Clear and "complete".
			if( this.m_particleSystem.isStopped )
			{
				if( this.m_playCount.Equals( 0 ) )
				{
					this.m_particleSystem.Clear();

					DispatchEvent( new BaseEvent( "complete", this ) );
				}
				else
				{
					this.m_particleSystem.Play();

                    if ( 0 < this.m_playCount )
                    {
                        this.m_playCount--;   
                    }
				}
			}


		}

		#endregion

		#region Private

		#endregion

	}
}
