/*
 * Wraps the required NGUI UISprite on the same GameObject, exposing its depth, color, size, fill,
 * sprite name and atlas. The sprite is fetched in _onAwake, so no property can be used before
 * awake. Most setters write only when the value differs.
 */
using System;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// UI 스프라이트.
	/// </summary>
	[RequireComponent( typeof( UISprite ) )]
	public class UISpriteObject : MonoDispatchObject
	{
		private UISprite m_sprite;

		public virtual int Depth
		{
			get { return this.m_sprite.depth; }
			set
			{
				if( !this.m_sprite.depth.Equals( value ) )
				{
					this.m_sprite.depth = value;
				}
			}
		}

		public virtual Color Color
		{
			get { return this.m_sprite.color; }
			set
			{
				if( !this.m_sprite.Equals( value ) )
				{
					this.m_sprite.color = value;
				}
			}
		}

		public int Width
		{
			get { return this.m_sprite.width; }
			set
			{
				if( !this.m_sprite.width.Equals( value ) )
				{
					this.m_sprite.width = value;
				}
			}
		}

		public int Height
		{
			get { return this.m_sprite.height; }
			set
			{
				if( !this.m_sprite.height.Equals( value ) )
				{
					this.m_sprite.height = value;
				}
			}
		}

		public float FillAmount
		{
			get 
			{
				// -1 marks a sprite that is not of the Filled type; real fill values lie between 0
				// and 1.
				float value = -1;
				
				if( this.m_sprite.type.Equals( UISprite.Type.Filled ) )
				{
					value = this.m_sprite.fillAmount;
				}

				return value;
			}
			set
			{
				if( this.m_sprite.type.Equals( UISprite.Type.Filled ) )
				{
					if( !this.m_sprite.fillAmount.Equals( value ) )
					{
						// Non-filled sprites ignore the value. Otherwise it is clamped, so 1.5 is
						// stored as 1 and -0.2 as 0.
						this.m_sprite.fillAmount = Mathf.Clamp01( value );
					}
				}
			}
		}

		public string SpriteName
		{
			get { return this.m_sprite.spriteName; }
			set
			{
				if( !this.m_sprite.spriteName.Equals( value ) )
				{
					this.m_sprite.spriteName = value;
				}
			}
		}

		public void SetAtlas( UIAtlas _atlas )
		{
			// The null atlas is checked first so Equals is never called on null.
			if( this.m_sprite.atlas == null || !this.m_sprite.atlas.Equals( _atlas ) )
			{
				this.m_sprite.atlas = _atlas;
			}
		}

		public void MakePixelPerfect()
		{
			this.m_sprite.MakePixelPerfect();
		}

		#region Protected

		protected override void _onAwake()
		{
			base._onAwake();

			this.m_sprite = GetComponent<UISprite>();
		}
		#endregion
	}
}
