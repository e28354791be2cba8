/*
 * Runs the PvP bottom bar: four item slots and a character skill button. The slots and button are
 * looked up once on awake, and `Initialize` then fills slots from the right using the player's
 * item dictionary. `Enable` and `EnableSkill` together decide which controls respond. A slot press
 * dispatches an "item use" event and starts that slot's cooldown, and a skill press dispatches
 * "confirm". The bar slides in and out with a Y tween, and the avatar plays a one-shot animation
 * before `Invoke` returns it to idle.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Game
{
	public class PuzzleBottomUI_PVP : MonoDispatchObject
	{
		private const short MAX_SLOT_COUNT = 4;
		private const int SKILL_ENABLE_TWEEN_ID = 112233;
		private const int ARRANGE_LEFT_BORDER = 20;
		private const int ARRANGE_SLOT_GAP = 8;
		private const int ARRANGE_BASE_SIZE = 80;
		private const int ARRANGE_BACKGROUND_DUPLICATION_SIZE = 2;
		private const float SKILL_GUIDE_SHOW_TIME = 2.25f;
		private const float SKILL_GUIDE_FADE_OUT_TIME = 0.75f;
		private const string SPRITE_NAME_CHARACTER_NORMAL = "ingame_character_normal";
		private const string SPRITE_NAME_CHARACTER_ACTIVE = "ingame_character_active";
		private const float constUI_POS_START = -800f;
		private const float constUI_POS_END = -550f;
		private const float constUI_ANI_TIME = 0.3f;

		private bool m_enable;
		private bool m_enableSkill;
		private short m_useItemSlotCount;
		private GameObject m_spCharacterMain_Spine;

		private NGUIUIButton m_buttonSkill;
		private List<BottomItemSlot> m_itemSlotList;

		/*
		 * Public Methods
		*/
		public void Initialize( Dictionary<int, ItemInfo> _itemInfoList )
		{
			m_enableSkill = false;
			m_buttonSkill.enable = false;

			// Keeps the used slot count between 1 and the slot total: an empty dictionary still
			// shows one slot, and six items show only four.
			m_useItemSlotCount = (short)Mathf.Clamp( _itemInfoList.Count, 1, m_itemSlotList.Count );

			for( int i = 0; i < m_useItemSlotCount; ++i )
			{
				bool enableState = false;
				// Fills slots from the right. With 4 slots and 2 used, i=0 goes to slot 2 and i=1
				// goes to slot 3, while the dictionary is still read by key i.
				int finalIndex = (m_itemSlotList.Count - m_useItemSlotCount) + i;

				int count = 0;
				float coolTime = 0.0f;
				float skillFactor = 0.0f;
				ItemType type = ItemType.Empty;

				// If key i is missing or its type is Empty, the slot is shown as Empty with count
				// 0 and stays disabled.
				if( _itemInfoList.ContainsKey(i) && _itemInfoList[i].Type.Equals(ItemType.Empty) == false )
				{
					type = _itemInfoList[i].Type;
					count = _itemInfoList[i].Count;
					coolTime = _itemInfoList[i].CoolTime;
					skillFactor = SingletonMonoDispatchObject<ScenePuzzle>.Instance.GetDictionaryPassiveSkillFactor(type);
					if(0 < count)
					{
						enableState = true;
					}
				}

				m_itemSlotList[finalIndex].visible = true;
				m_itemSlotList[finalIndex].SetSlot( type, count, coolTime, skillFactor );
				m_itemSlotList[finalIndex].enable = enableState;
			}
		}

		public bool Enable
		{
			get
			{
				return m_enable;
			}

			set
			{
				// Only a change of value runs the loop, so setting the same value twice does
				// nothing.
				if( m_enable.Equals(value) == false )
				{
					m_enable = value;
					
					for( int i = 0; i < m_itemSlotList.Count; ++i )
					{
						// Disabling turns every slot off. Enabling turns on only slots that still
						// hold items, so empty slots stay off.
						if( m_enable.Equals(false) || (m_enable && 0 < m_itemSlotList[i].ItemCount) )
						{
							m_itemSlotList[i].enable = m_enable;
						}
					}

					// On enable, the skill button comes on only if `EnableSkill` is already true.
					// On disable, it always goes off.
					if(m_enable.Equals(false) || (m_enable && m_enableSkill))
					{
						m_buttonSkill.enable = m_enable;
					}
				}
			}
		}

		// 해당 아이템만 되도록 예외처리
		public void SetSkillCancelActivateExceptPVP()
		{
			// Turns on SkillCancel slots that hold stock whatever `m_enable` is, so the other
			// slots keep their current state.
			for( int i = 0; i < m_itemSlotList.Count; ++i )
			{
				if( m_itemSlotList[i].ItemType == ItemType.SkillCancel && 0 < m_itemSlotList[i].ItemCount )
				{
					m_itemSlotList[i].enable = true;
					Debug.Log( "==================== SetSkillCancelActivateExceptPVP : " 
					          + m_enable + "m_itemSlotList[i].itemtype" + m_itemSlotList[i].ItemType
					          + "    " + m_itemSlotList[i].enable );
				}
			}
		}

		public bool EnableSkill
		{
			get
			{
				return m_enableSkill;
			}

			set
			{
				// Sets the button directly and ignores `m_enable`, so the skill button can come on
				// while the bar is disabled.
				if( m_enableSkill.Equals(value) == false )
				{
					m_enableSkill = value;
					m_buttonSkill.enable = m_enableSkill;
				}
			}
		}

		public void Tutorial3Exception()
		{
			// Enables every slot, including empty or hidden ones.
			for(int i=0;i< m_itemSlotList.Count; i++)
			{
				m_itemSlotList[i].enable = true;
			}
		}

		public void SetItemCountByItemType( ItemType _type, int _count )
		{
			for( int i = 0; i < m_itemSlotList.Count; ++i )
			{
				if( m_itemSlotList[i].ItemType.Equals(_type) )
				{
					// Only the first slot with a matching type is updated. The count is clamped to
					// 0..99999, but the enable test reads the unclamped value.
					m_itemSlotList[i].ItemCount = Mathf.Clamp(_count, 0, 99999);
					m_itemSlotList[i].enable = (0 < _count) ? true : false;
					break;
				}
			}
		}

		public void SetItemUseLock( ItemType type )
		{
			
		}

		public Vector3 GetSkillButtonPos()
		{
			return m_buttonSkill.transform.position;
		}

		protected override void _onAwake()
		{
			base._onAwake();

			m_enable = false;
			m_enableSkill = false;
			m_useItemSlotCount = 1;

			m_buttonSkill = Finder.findChild<NGUIUIButton>(transform, "spCharacterBG");
			m_buttonSkill.AddEventListener(BaseEvent.SELECTED, onEventSkillButton);

			m_itemSlotList = new List<BottomItemSlot>();
			for( int i = 0; i < MAX_SLOT_COUNT; ++i )
			{
				// Looks up children named itemSlot1 to itemSlot4. They stay hidden until
				// `Initialize` shows the ones it uses.
				BottomItemSlot slot = Finder.findChild<BottomItemSlot>(transform, "itemSlot###".Replace("###", (i+1).ToString()));
				slot.AddEventListener(BaseEvent.SELECTED, onEventItemButton);
				slot.visible = false;
				m_itemSlotList.Add(slot);
			}

			m_spCharacterMain_Spine = Finder.findChild(transform, "spCharacterMain_Spine").gameObject;
		}

		private void onEventItemButton( IEvent _event )
		{
			// Presses are ignored while the board shuffles or when the scene is not in the Game
			// state.
			if(SingletonMonoDispatchObject<BoardManager>.Instance.IsShuffling ||
			   SingletonMonoDispatchObject<ScenePuzzle>.Instance.State != GameState.Game)
			{
				return;
			}

			// The check above already requires GameState.Game, so presses get through only when
			// Game is ordered after Tutorial.
			if(SingletonMonoDispatchObject<ScenePuzzle>.Instance.State <= GameState.Tutorial)
			{
				return;       
			}
			
			if( _event.GetTarget() is BottomItemSlot)
			{
				Debug.Log( "onEventItemButton ==================== " );
				BottomItemSlot targetSlot = _event.GetTarget() as BottomItemSlot;
				// A press only counts when the slot is enabled and not cooling. Calling
				// `CoolingInit` right after the dispatch blocks repeat presses until the cooldown
				// ends.
				if(targetSlot.IsCooling == false && targetSlot.enable == true)
				{
					DispatchEvent(new IngameItemEvent("item use",targetSlot.ItemType, 1, this));
					targetSlot.CoolingInit();
				}
			}
		}

		private void onEventSkillButton( IEvent _Event )
		{
			if(SingletonMonoDispatchObject<BoardManager>.Instance.IsShuffling)
			{
				return;
			}

			// Unlike item presses, this only checks shuffling and `m_enableSkill`, not the game
			// state.
			if(m_enableSkill)
			{
				DispatchEvent( new BaseEvent("confirm", this) );
			}
		}

		public void CloseBottomUI()
		{
			// Slides the bar down to local Y -800 over 0.3 s. `OpenBottomUI` brings it back to
			// -550.
			gameObject.transform.DOLocalMoveY(constUI_POS_START, constUI_ANI_TIME, false);
		}

		public void SetCharacter()
		{
			Character.AvatarSystem.instance.equipMyCharacterParts(m_spCharacterMain_Spine);
		}

		public void OpenBottomUI()
		{
			gameObject.transform.DOLocalMoveY(constUI_POS_END, constUI_ANI_TIME, false);
		}

		public void PlayToIdle(string anim)
		{
			if(m_spCharacterMain_Spine != null)
			{
				Character.AvatarSystem.instance.play(m_spCharacterMain_Spine,anim,false);

				// `PlayIdle` is called by name once the animation's length has passed, so renaming
				// `PlayIdle` would silently stop the return to idle.
				Invoke("PlayIdle",Character.AvatarSystem.instance.GetAnimationDuration(m_spCharacterMain_Spine,anim));
			}
		}

		public void PlayIdle()
		{
			if(m_spCharacterMain_Spine != null)
			{
				Character.AvatarSystem.instance.play(m_spCharacterMain_Spine,"idle",true);
			}
		}
	}
}
