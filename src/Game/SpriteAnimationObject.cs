/*
 * Wraps a required NGUI UISpriteAnimation so it plays a given number of times. Play sets the
 * remaining count and the loop flag and starts the animation. Each update that finds the animation
 * stopped either replays it with one fewer or pauses it and dispatches "complete".
 */
using System;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// UI 스프라이트.
	/// </summary>
	[RequireComponent( typeof( UISpriteAnimation ) )]
	public class SpriteAnimationObject : UISpriteObject
	{
		/// <summary>
		/// Plays still to run, including the current one.
		/// </summary>
		private int m_remainCount = 0;

		/// <summary>
		/// 생성 타입
		/// </summary>
		private EffectType m_type;

		private UISpriteAnimation m_spriteAnimation;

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

		public string NamePrefix
		{
			get { return this.m_spriteAnimation.namePrefix; }
			set 
			{
				if( !this.m_spriteAnimation.namePrefix.Equals( value ) )
				{
					this.m_spriteAnimation.namePrefix = value;
				}
			}
		}

		public int Framerate
		{
			get { return this.m_spriteAnimation.framesPerSecond; }
			set 
			{
				if( !this.m_spriteAnimation.framesPerSecond.Equals( value ) )
				{
					this.m_spriteAnimation.framesPerSecond = value;
				}
			}
		}

		/// <summary>
		/// 애니메이션을 재생시킨다.
		/// </summary>
		/// <param name="_loopCount">재생 수</param>
		public void Play( int _loopCount = 1)
		{
			this.visible = true;

			if( m_spriteAnimation.isPlaying )
			{
				m_spriteAnimation.ResetToBeginning();
			}

			if( !this.m_remainCount.Equals( _loopCount ) )
			{
				this.m_remainCount = _loopCount;
			}

			// A single play runs unlooped, so it stops on its own. Any other count leaves the
			// animation looping, and the count only drops once the animation reports it is not
			// playing.
			if( this.m_remainCount.Equals(1))
			{
				this.m_spriteAnimation.loop = false;
			}
			else
			{
				this.m_spriteAnimation.loop = true;
			}
				
			this.m_spriteAnimation.Play();
		}

		#region Public

		#endregion

		#region Protected
	
		protected override void _onAwake()
		{
			base._onAwake();

			this.m_spriteAnimation = GetComponent<UISpriteAnimation>();

			this.visible = false;
		}

		protected override void _onUpdate()
		{
			base._onUpdate();

			if( this.m_spriteAnimation.isPlaying.Equals( false ) )
			{
				// For Play(1), the run ends, the count drops to 0, and the object pauses and
				// dispatches "complete". A count of 2 becomes 1 and replays through Play(1)
				// unlooped.
				this.m_remainCount--;

				if( 0 < this.m_remainCount )
				{
					this.Play( this.m_remainCount );
				}
				else
				{
					this.m_spriteAnimation.Pause();

					DispatchEvent( new BaseEvent( "complete", this ) );
				}
			}
		}
	
		#endregion

		#region Private

		#endregion

	}
}
