/*
 * Renders a board tile whose background and face sprites are chosen from its face ID and hidden
 * state, and flips it between the two states. Show and Hide either apply the change at once or
 * flip the tile. A flip rotates it edge-on around Y, swaps sprites through updateTile at the
 * midpoint and rotates back, then dispatches "opentile" or "close". A click on a shown tile
 * dispatches "selected". Child sprites named SpFace and SpFace_Over are found at awake and must
 * exist before updateTile or Color use them; Depth and Color are mirrored onto them.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace Game
{
	/// <summary>
	/// 타일 
	/// </summary>
	public class TileObject : UISpriteObject
	{
		private const string OBJ_NAME_FACE = "SpFace";
		private const string OBJ_NAME_FACE_OVER = "SpFace_Over";
		private float TIME = 0.4f;

		/// <summary>
		/// 숨김 여부 
		/// </summary>
		private bool m_isHiding;

		/// <summary>
		/// 배경 
		/// </summary>
		private UISpriteObject m_spFace;

		private SpriteAnimationObject m_spAniFace;

		/// <summary>
		/// 타일 타입 
		/// </summary>
		private TileType m_TileType;
		/// <summary>
		/// 타일 타입
		/// </summary>
		public TileType TileType
		{
			get{ return this.m_TileType; }
			set
			{
				this.m_TileType = value;
			}
		}

		private UISpriteObject m_spFace_Over;


		public override int Depth
		{
			get { return base.Depth; }
			set
			{
				base.Depth = value;

				if( this.m_spFace != null )
				{
					// The face sits one depth above the tile and the over sprite two above. The
					// over sprite is only updated when the face depth actually changes.
					if( !this.m_spFace.Depth.Equals( value + 1 ) )
					{
						this.m_spFace.Depth = value + 1;

						if( this.m_spFace_Over != null )
						{
							if( !this.m_spFace_Over.Depth.Equals( value + 2 ) )
							{
								this.m_spFace_Over.Depth = value + 2;
							}
						}
					}
				}
			}
		}


		public override Color Color
		{
			get { return base.Color; }
			set
			{
				base.Color = value;

				// The face sprite takes the same color, so tinting or fading the tile affects its
				// face too.
				this.m_spFace.Color = value;
			}
		}

		private int m_faceID;

		/// <summary>
		/// 얼굴 아이디 
		/// </summary>
		/// <value>The face I d.</value>
		public int FaceID
		{
			get{ return this.m_faceID;}
			set
			{
				if( 7201 <= value )
				{
					Debug.Log( "character card set " );
				}

				// Sprites are rebuilt only when the ID changes. SetFaceIDWithoutUpdate stores an
				// ID without any rebuild.
				if( !this.m_faceID.Equals( value ) )
				{
					this.m_faceID = value;

					updateTile();
				}
			}
		}

		public void SetFaceIDWithoutUpdate( int nFaceID )
		{
			this.m_faceID = nFaceID;
		}
		/// <summary>
		/// 카드 그림자 알파값 리셋 
		/// </summary>
		public void ResetShadowAlpha()
		{
			if( m_spFace_Over != null )
			{
				m_spFace_Over.Color = new Color( 1, 1, 1, 1 );
			}
		}


		/// <summary>
		/// 그림자를 보인다.
		/// </summary>
		public void ShowShadow()
		{			
			if( m_spFace_Over != null )
			{
				TweenAlpha.Begin( m_spFace_Over.gameObject, 1f, 1f, 0 );
			}
		}

		/// <summary>
		/// 그림자를 숨긴다.
		/// </summary>
		public void HideShadow()
		{
			if( m_spFace_Over != null )
			{
				TweenAlpha.Begin( m_spFace_Over.gameObject, 1f, 0f, 0 ); 
			}

		}

		public void Show( bool _isImmidate = false )
		{
			// A tile that is already shown dispatches "opentile" immediately. A hidden one either
			// switches at once or flips.
			if( IsHiding()  )
			{
				if( _isImmidate )
				{
					this.m_isHiding = false;

					this.updateTile();

					onCompleteShow();
				}
				else
				{
					showing();	
				}
			}
			else
			{
				onCompleteShow();
			}
		}

		/// <summary>
		/// 타일을 숨긴다.
		/// </summary>
		/// <param name="_isImmidate">즉시 변경 여부</param>
		public void Hide( bool _isImmidate = false )
		{
			// Hiding an already hidden tile does nothing and dispatches no "close". The flag is
			// set before updateTile so the back sprites are chosen.
			if( IsHiding().Equals( false ) )
			{
				this.m_isHiding = true;

				if( _isImmidate )
				{
					this.updateTile();

					onCompleteHide();
				}
				else
				{
					hiding();	
				}
			}
		}

		/// <summary>
		/// 타일의 숨김 여부를 가져옴.
		/// </summary>
		/// <returns>숨김 여부</returns>
		public bool  IsHiding()
		{
			return m_isHiding;
		}

		#region Protected

		protected override void _onAwake()
		{
			base._onAwake();

			this.m_isHiding = false;

			this.m_faceID = 0;

			this.m_TileType = TileType.Empty;

			// GetComponentsInChildren includes this object, and when names repeat the last match
			// wins. Since SpriteAnimationObject derives from UISpriteObject, the SpFace child can
			// be found by both loops.
			UISpriteObject[] spriteObjects = GetComponentsInChildren<UISpriteObject>();

			foreach( UISpriteObject _obj in spriteObjects )
			{
				switch( _obj.name )
				{
				case OBJ_NAME_FACE:
					this.m_spFace = _obj;
					break;
				case OBJ_NAME_FACE_OVER:
					this.m_spFace_Over = _obj;
					break;
				}
			}

			SpriteAnimationObject[] aniObjects = GetComponentsInChildren<SpriteAnimationObject>();

			foreach( SpriteAnimationObject _obj in aniObjects )
			{
				switch( _obj.name )
				{
				case OBJ_NAME_FACE:
					this.m_spAniFace = _obj;
					break;
				case OBJ_NAME_FACE_OVER:
					break;
				}
			}

		}

		public void init()
		{
			// Kills any flip tween still running on this transform without completing it, so its
			// callback does not fire.
			DG.Tweening.DOTween.Kill( this.transform, false );
		}

		protected override void _onStart()
		{
			base._onStart();

			// Runs on start so the sprites reflect the ID and state set before the first frame.
			this.updateTile();
		}

		protected override void _onUpdate()
		{
			base._onUpdate();
		}

		/// <summary>
		/// 타일 상태를 갱신한다.
		/// </summary>
		private void updateTile()
		{
			// Only -1000 or a positive ID draws a tile. Zero and other negative IDs just hide the
			// face sprite and leave the background sprite name as it was.
			if ( this.m_faceID.Equals( -1000 ) || 0 < this.m_faceID )
			{
				// Sets the default background and an empty face. The hidden branch only changes
				// the background, so a hidden tile always gets an empty face name.
				var bgname = LocaCS.ingame_block_.Replace( LocaCS._, string.Empty );
				string facename = string.Empty;

				if ( IsHiding() )
				{
					switch ( this.m_faceID )
					{
					//방해타일 1 ㅁ
					case CS20.DISTURB_10:
						bgname = LocaCS.ingame_block___.Replace( LocaCS.___, LocaCS.x );
						break;
					case CS20.DISTURB_20:
						bgname = string.Empty;
						break;
					default:
						bgname = LocaCS.ingame_block___.Replace( LocaCS.___, LocaCS.back );
						break;
					}
				}
				else
				{
					switch ( this.m_faceID )
					{
					case -1000:
						bgname = LocaCS.ingame_block___.Replace( LocaCS.___, LocaCS.gold );
						break;
					//방해타일 1 ㅁ
					case CS20.DISTURB_10:
						bgname = LocaCS.ingame_block___.Replace( LocaCS.___, LocaCS.x );
						break;
					//빈자리
					case CS20.DISTURB_20:
						bgname = string.Empty;
						break;
					//물음표 뒷면
					case CS20.BG_QUESTION:
						facename = LocaCS.ingame_block___.Replace( LocaCS.___, LocaCS.question);
						break;
					//회전카드
					case CS20.BG_TURN:
						facename = LocaCS.ingame_block___.Replace( LocaCS.___, LocaCS.turn);
						break;
					//열쇠
					case CS20.KEY_3:
						facename = LocaCS.ingame_block___.Replace( LocaCS.___, LocaCS.key3);
						break;
					case CS20.KEY_1:
						facename = LocaCS.ingame_block___.Replace( LocaCS.___, LocaCS.key1);
						break;
					case CS20.KEY_2:
						facename = LocaCS.ingame_block___.Replace( LocaCS.___, LocaCS.key2);
						break;
					case CS20.KEY_BLOCK_3:
						bgname = LocaCS.ingame_block___.Replace( LocaCS.___, LocaCS.back);
						facename = LocaCS.ingame_block___.Replace( LocaCS.___, LocaCS.block_key3);
						break;
					case CS20.KEY_BLOCK_1:
						bgname = LocaCS.ingame_block___.Replace( LocaCS.___, LocaCS.back);
						facename = LocaCS.ingame_block___.Replace( LocaCS.___, LocaCS.block_key1);
						break;
					case CS20.KEY_BLOCK_2:
						bgname = LocaCS.ingame_block___.Replace( LocaCS.___, LocaCS.back);
						facename = LocaCS.ingame_block___.Replace( LocaCS.___, LocaCS.block_key2);
						break;
					case CS20.REASURE_HOLD_2:
						facename = LocaCS.ingame_block___.Replace( LocaCS.___, LocaCS.skill1);
						break;
					case CS20.REASURE_HOLD_3:
						facename = LocaCS.ingame_block___.Replace( LocaCS.___, LocaCS.skill2);
						break;
					case CS20.KEY_OCK:
						facename = LocaCS.ingame_block___.Replace( LocaCS.___, LocaCS.goldenkey);
						break;
					case CS20.ROAP_1:
						facename = LocaCS.ingame_block___.Replace( LocaCS.___, LocaCS.rope01);
						break;
					case CS20.ROAP_2:
						facename = LocaCS.ingame_block___.Replace( LocaCS.___, LocaCS.rope02);
						break;
					case CS20.ROAP_3:
						facename = LocaCS.ingame_block___.Replace( LocaCS.___, LocaCS.rope03);
						break;
					case CS20.FADE_1:
						facename = LocaCS.ingame_block___.Replace( LocaCS.___, LocaCS.ghost01);
						break;
					case CS20.FADE_2:
						facename = LocaCS.ingame_block___.Replace( LocaCS.___, LocaCS.ghost02);
						break;
					case CS20.FADE_3:
						facename = LocaCS.ingame_block___.Replace( LocaCS.___, LocaCS.ghost03);
						break;
					case CS20.SKILL_ICE_BLOCK:
					case CS20.SKILL_CHANGE_PAIR:
					case CS20.SKILL_ALO:
					case CS20.SKILL_MANON:
					case CS20.SKILL_COPET:
					case CS20.SKILL_DROP:
					case CS20.SKILL_YARN:
					case CS20.SKILL_SADAE:
					case CS20.SKILL_JAAN:
					case CS20.SKILL_KANAN:
					case CS20.SKILL_KUANGBS:
					case CS20.SKILL_NIKKI:
					case CS20.SKILL_DARA:
					case CS20.SKILL_RETZKA:
					case CS20.SKILL_BIBLIA:
					case CS20.SKILL_DYER:
					case CS20.SKILL_DELGOA:
					case CS20.SKILL_SUKO:
					case CS20.SKILL_RUPO:
					case CS20.SKILL_RODI:
					case CS20.SKILL_RUKA:
					case CS20.SKILL_ROSRY:
					case CS20.SKILL_SUTAR:
					case CS20.SKILL_JUANDA:
					case CS20.SKILL_MARCELLO:
					case CS20.SKILL_BAT:
					case CS20.SKILL_JETO:
						// Character tiles use a three-digit index counted from CHARACTER_IDX, so
						// an offset of 7 becomes "007".
						facename = LocaCS.ingame_block_char__.Replace( LocaCS.___, string.Format( "{0:000}", this.m_faceID - CS20.CHARACTER_IDX ) );
					break;
					default:
						// Other IDs are grouped by hundreds: FloorToInt(ID / 100f) * 100 turns
						// 1234 into 1200. That bucket value must match a constant for its case to
						// apply.
						switch ( ( Mathf.FloorToInt( this.m_faceID / 100f ) * 100 ) )
						{
						case CS20.NUMBER_SUM_2:
							int nNum = this.m_faceID - CS20.NUMBER_SUM_2;
							string _numface = string.Empty;

							// Offsets above 50 use the alternate number face and background: an
							// offset of 57 becomes 7 and is formatted "07". Offsets up to 50 keep
							// the plain number face.
							if( 50 < nNum )
							{
								nNum -= 50;
								_numface = LocaCS.numberback___.Replace( LocaCS.___, string.Format( "{0:00}", nNum ) );
								bgname = LocaCS.ingame_block___.Replace( LocaCS.___, LocaCS.number___.Replace( LocaCS.___, string.Empty ) );
							}
							else
							{
								_numface = LocaCS.number___.Replace( LocaCS.___, string.Format( "{0:00}", nNum ) );
							}

							facename = LocaCS.ingame_block___.Replace( LocaCS.___, _numface );
							break;
						//전기타일
						case CS20.ELECTRIC_TILE:
							facename = LocaCS.ingame_block___.Replace( LocaCS.___, LocaCS.electro);
							break;
						case CS20.CARD_ORDER:
							int nOrderIdx = this.m_faceID - CS20.CARD_ORDER;
							string sResult = LocaCS.order___.Replace( LocaCS.___, string.Format( "{0:00}", nOrderIdx ) );
							facename = LocaCS.ingame_block___.Replace( LocaCS.___, sResult );
							break;
						default:
							// Any other ID is formatted with at least three digits, so 42 becomes
							// "042".
							facename = LocaCS.ingame_block___.Replace( LocaCS.___, string.Format( "{0:000}", this.m_faceID ) );
							break;
						}

						break;
					}

				}

				this.SpriteName = bgname;

				m_spFace.SpriteName = facename;
			
				m_spAniFace.NamePrefix = facename + LocaCS._;

				// The over sprite is shown only for Shadow tiles that are face up.
				if ( this.m_TileType.Equals( TileType.Shadow )  && ( IsHiding().Equals( false ) ) )
				{
					m_spFace_Over.gameObject.SetActive( true );
				}
				else
				{
					m_spFace_Over.gameObject.SetActive( false );
				}

				// A hidden tile is not set invisible here; its face sprite name is empty instead.
				if ( IsHiding().Equals( false ) )
				{
					m_spFace.visible = true;
				}
			}
			else
			{
				m_spFace.visible = false;
			}
		}
			
		private void fliping( float _fromAngle, float _toAngle, DG.Tweening.Ease _easing, DG.Tweening.TweenCallback _onComplete = null )
		{
			// Disturb tiles never rotate, and their completion callback is never called. An
			// animated Show or Hide of such a tile therefore dispatches neither "opentile" nor
			// "close", and after an animated Show m_isHiding stays true.
			if (m_faceID == CS20.DISTURB_10 || m_faceID == CS20.DISTURB_20)
			{
				return;
			}

			// The start angle is forced before tweening, so a new flip restarts from that angle
			// even if an earlier rotation was midway.
			this.transform.rotation = Quaternion.Euler( 0f, _fromAngle, 0f );

			DG.Tweening.Tween tween = this.transform.DORotate( new Vector3( 0, _toAngle, 0 ), 0.25f );
			tween.SetEase( _easing );

			if ( _onComplete != null )
			{
				tween.OnComplete( _onComplete );
			}
		}
			
		private void hiding()
		{
			// The first half turns 0→90 degrees in 0.25 seconds, leaving the tile edge-on so the
			// sprite swap at the midpoint is not seen. A full flip takes 0.5 seconds.
			fliping( 0f, 90f, DG.Tweening.Ease.InCubic , onCompleteHalfHide );
		}

		private void showing()
		{
			fliping( 0f, 90f, DG.Tweening.Ease.InCubic ,onCompleteHalfShow );
		}

		private void onCompleteHalfHide()
		{
			updateTile();

			fliping( 90f, 0f, DG.Tweening.Ease.OutCubic,onCompleteHide );
		}

		private void onCompleteHalfShow()
		{
			// The flag is cleared before updateTile so the face-up sprites are chosen for the
			// second half.
			this.m_isHiding = false;

			updateTile();

			fliping( 90f, 0f, DG.Tweening.Ease.OutCubic ,onCompleteShow );
		}
		/// <summary>
		/// 숨김 완료.
		/// </summary>
		private void onCompleteHide()
		{
			 DispatchEvent( new BaseEvent( "close", this ) );
		}

		/// <summary>
		/// 보임 완료.
		/// </summary>
		private void onCompleteShow()
		{
			DispatchEvent( new BaseEvent( "opentile", this ) );
		}
		#endregion

		#region Callback

		/// <summary>
		/// 클릭 되었음.
		/// </summary>
		private void onClick()
		{
			// Clicks on a hidden tile are ignored.
			if ( IsHiding().Equals( false ) )
			{
				DispatchEvent( new BaseEvent( "selected", this ) );
			}
		}
		#endregion

	}
}
