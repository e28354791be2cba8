/*
 * Drives the bottom bar of the puzzle screen: up to four item slots, a character skill button, the
 * character avatar and the world background. _onAwake finds the slots and the button by name and
 * hooks their selected events. Initialize then fills the highest-numbered slots from the item
 * dictionary, and Enable, EnableSkill, SetItemUseLock, SetItemCountByItemType and resetItemCount
 * change slot state during play. Item and skill presses are checked against board and scene state
 * before this object dispatches an item use or confirm event to its listeners. SetCharacter loads
 * the avatar and background, and the remaining methods slide the bar in or out and return the
 * avatar to idle.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Game
{
	public class PuzzleBottomUI : MonoDispatchObject
	{
		// Fields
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

		/// <summary>
		/// Local Y positions of the bar when closed and when open; CloseBottomUI and OpenBottomUI
		/// tween between them over constUI_ANI_TIME seconds.
		/// </summary>
		private const float constUI_POS_START = -800f;
		private const float constUI_POS_END = -550f;

		private const float constUI_ANI_TIME = 0.3f;

		// 개별 슬롯 기능 활성 상태
		private bool m_enable;
		// 스킬 슬롯 기능 활성화 상태
		private bool m_enableSkill;

		// 보유중이지 않은 아이템 타입 슬롯이 기능상 문제가 있어,
		// 보유중인 아이템 타입까지만 비활성, 활성 기능을 가지도록 한다
		private short m_useItemSlotCount;

		// 캐릭터 이미지
		private GameObject m_spCharacterMain_Spine;

        //배경 이미지
        private UITexture m_sprBGWorld;
        private UISprite m_sprBG1;
        private UISprite m_sprBG2;

		// 스킬 버튼
		private NGUIUIButton m_buttonSkill;

		// 아이템 슬롯 리스트
		private List<BottomItemSlot> m_itemSlotList;


		/// <summary>
		/// 플레이 화면 하단 UI를 초기화한다.
		/// </summary>
		/// <param name="_itemInfoList">아이템 리스트 정보.</param>
		public void Initialize(Dictionary<int, ItemInfo> _itemInfoList)
		{
			this.m_enableSkill = false;
			this.m_buttonSkill.enable = false;

			// At least one slot is used even for an empty dictionary, and never more than the
			// slots found in _onAwake: three items use three slots, while ten items still use
			// four.
			this.m_useItemSlotCount = (short)Mathf.Clamp(_itemInfoList.Count, 1, this.m_itemSlotList.Count);
			for (int i = 0; i < this.m_useItemSlotCount; i++)
			{
				bool isActive = false;
				// Slots are filled from the end of the list. With two used slots out of four,
				// dictionary keys 0 and 1 go to list indexes 2 and 3, which are itemSlot3 and
				// itemSlot4.
				int arrangeIndex = this.m_itemSlotList.Count - this.m_useItemSlotCount + i;

				int count = 0;
				float coolTime = 0f;
				float factor = 0f;
				ItemType type = ItemType.Empty;
				// Keys are read as positions 0 to m_useItemSlotCount - 1, so other keys are
				// ignored. A missing key or an Empty type still makes the slot visible, but sets
				// it up as Empty with zero count and leaves it disabled.
				if (_itemInfoList.ContainsKey(i) == true)
				{
					if (_itemInfoList[i].Type.Equals(ItemType.Empty) == false)
					{
						type = _itemInfoList[i].Type;
						count = _itemInfoList[i].Count;
						coolTime = _itemInfoList[i].CoolTime;
						factor = SingletonMonoDispatchObject<ScenePuzzle>.Instance.GetDictionaryPassiveSkillFactor(type);

						// A slot with a real type but zero items is set up and shown, yet stays
						// disabled.
						if (0 < count)
							isActive = true;
					}
				}

				this.m_itemSlotList[arrangeIndex].visible = true;
				this.m_itemSlotList[arrangeIndex].SetSlot(type, count, coolTime, factor);

				this.m_itemSlotList[arrangeIndex].enable = isActive;
			}

		}

		/// <summary>
		/// 기능 활성화 상태를 설정한다. 또는 반환한다.
		/// </summary>
		/// <value><c>true</c> 활성화 상태; 그렇지 않다면, <c>false</c>.</value>
		public bool Enable
		{
			get { return this.m_enable; }
			set
			{
				// Assigning the current value does nothing, so slot states changed individually
				// since the last change are not reset by a repeated assignment.
				if (this.m_enable.Equals(value) == false)
				{
					this.m_enable = value;

					for (int i = 0; i < this.m_itemSlotList.Count; i++)
					{
						// As written, every unlocked slot ends with enable equal to the new value,
						// because the unconditional check below runs after this count-based one.
						// Locked slots are left untouched in both checks.
						if (this.m_enable.Equals(false)
						    || (this.m_enable && 0 < this.m_itemSlotList[i].ItemCount))
						{
							if (this.m_itemSlotList[i].IsLock == false)
							{
								this.m_itemSlotList[i].enable = this.m_enable;
							}
						}

						if (this.m_itemSlotList[i].IsLock == false)
						{
							this.m_itemSlotList[i].enable = this.m_enable;
						}
					}

					// Disabling always turns the skill button off; enabling turns it on only if
					// EnableSkill is already true.
					if (this.m_enable.Equals(false)
					    || (this.m_enable && this.m_enableSkill))
					{
						this.m_buttonSkill.enable = this.m_enable;
					}
				}
			}
		}

		/// <summary>
		/// 스킬 기능 활성화 상태를 설정한다. 또는 반환한다.
		/// </summary>
		/// <value><c>true</c> 활성화 상태; 그렇지 않다면, <c>false</c>.</value>
		public bool EnableSkill
		{
			get { return this.m_enableSkill; }
			set
			{
				// This sets the button directly, independent of Enable, so the skill button can be
				// on while Enable is false.
				if (this.m_enableSkill.Equals(value) == false)
				{
					this.m_enableSkill = value;
					this.m_buttonSkill.enable = this.m_enableSkill;
				}
			}
		}

		/// <summary>
		/// 해당 아이템을 잠근다.
		/// </summary>
		/// <param name="type">잠글 아이템의 아이템 타입.</param>
		public void SetItemUseLock(ItemType type)
		{
			// Only the first slot whose type matches is locked.
			for (int i = 0; i < this.m_itemSlotList.Count; i++)
			{
				if (this.m_itemSlotList[i].ItemType.Equals(type))
				{
					this.m_itemSlotList[i].SetLockUseItem();
					break;
				}
			}
		}

		/// <summary>
		///  해당 아이템 타입의 아이템 갯수를 관리한다. ( 그 이상 사용은 불가 )
		/// </summary>
		/// <param name="_type">아이템 타입.</param>
		/// <param name="_count">아이템 갯수 .</param>
		public void SetItemCountByItemType (ItemType _type, int _count)
		{
			for (int i = 0; i < this.m_itemSlotList.Count; i++)
			{
				if (this.m_itemSlotList[i].ItemType.Equals(_type))
				{
					// The stored count is clamped to 0..99999, but the enabled check uses the
					// unclamped _count, so a negative count disables the slot. Locked slots keep
					// their current enabled state.
					this.m_itemSlotList[i].ItemCount = Mathf.Clamp(_count, 0, 99999);
					
					if( false == this.m_itemSlotList[i].IsLock )
					{
						this.m_itemSlotList[i].enable = (0 < _count);
					}
					break;
				}
			}
		}

		public void resetItemCount()
		{
			for( int i = 0 ; i < m_itemSlotList.Count ; i++ )
			{
				// Goods ids are IT followed by the item type number padded to four digits, so type
				// 3 becomes IT0003. The remaining count is the owned amount minus this game's uses
				// from ScenePuzzle. Slots with no matching goods keep their count, and no slot's
				// enabled state is changed here.
				int itemType = (int)m_itemSlotList[i].ItemType;
				string type = "IT" + itemType.ToString("D4");
				Api.STGoodsList stGoodsList = Player.instance.FindGoods(type);
				if( stGoodsList != null )
				{
					int useCount = SingletonMonoDispatchObject<ScenePuzzle>.Instance.GetUseItemCount(m_itemSlotList[i].ItemType);
					m_itemSlotList[i].ItemCount = stGoodsList.amount - useCount;
				}
			}
		}

		protected override void _onAwake()
		{
			base._onAwake();
			
			this.m_enable = false;
			this.m_enableSkill = false;

			// Starts at one, matching the minimum that Initialize enforces.
			this.m_useItemSlotCount = 1;

			this.m_buttonSkill = Finder.findChild<NGUIUIButton>(this.transform, "spCharacterBG");
			this.m_buttonSkill.AddEventListener("selected", this.onEventSkillButton);

			this.m_itemSlotList = new List<BottomItemSlot>();
			// Slots are found by the names itemSlot1 to itemSlot4 and start hidden; Initialize
			// shows only the used ones, so leading unused slots stay hidden.
			for (int i = 0; i < PuzzleBottomUI.MAX_SLOT_COUNT; i++)
			{
				BottomItemSlot slot = Finder.findChild<BottomItemSlot>(
					this.transform,
					"itemSlot###".Replace("###", (i + 1).ToString())
				);

				slot.AddEventListener("selected", this.onEventItemButton);
				slot.visible = false;

				this.m_itemSlotList.Add(slot);
			}

			this.m_spCharacterMain_Spine = Finder.findChild<Transform> (this.transform, "spCharacterMain_Spine").gameObject;
			this.m_sprBGWorld = Finder.findChild<UITexture>(this.transform, "bgWorldmap");
            this.m_sprBG1 = Finder.findChild<UISprite>(this.transform, "imBottomBg");
            this.m_sprBG2 = Finder.findChild<UISprite>(this.transform, "imBottomBg2");

		}

		private void onEventItemButton(IEvent _event)
		{
			// Presses are dropped while the board is shuffling, while the board is disabled, or
			// outside the Game state, before Enable is even checked.
			if( SingletonMonoDispatchObject<BoardManager>.Instance.IsShuffling
				|| !SingletonMonoDispatchObject<BoardManager>.Instance.GetEnable()
			    || SingletonMonoDispatchObject<ScenePuzzle>.Instance.State != GameState.Game)
			{
				return;
			}

			if (this.m_enable && _event.GetTarget() is BottomItemSlot)
			{
				BottomItemSlot itemSlot = _event.GetTarget() as BottomItemSlot;

				// The press goes ahead only when the slot is not cooling and still has items.
				if (false == itemSlot.IsCooling && 0 < itemSlot.ItemCount)							// 쿨타임 아니고 남은 아이템 갯수가 0보다 크면
				{
					if (itemSlot.ItemType == ItemType.Shuffle)	// 그리고 아이템 종류가 셔플이면
					{
						// A shuffle is refused when exactly two tiles remain.
						if (SingletonMonoDispatchObject<BoardManager>.Instance.GetRemainTilesCount().Equals(2))		//  남은 타일 갯수가 2개라면
						{
							Debug.Log("셔플 아이템이 사용됐는데 남은 타일갯수가 2개라면 아이템이 사용되면 안됩니다.");
							return;
						}
					}

					if (itemSlot.ItemType == ItemType.Bomb
					    || itemSlot.ItemType == ItemType.Hammer
					    || itemSlot.ItemType == ItemType.Shuffle )
					{
						// Bomb, hammer and shuffle also require at least one remaining tile that
						// isn't counted as a locker.
						if( SingletonMonoDispatchObject<BoardManager>.Instance.GetRemainTilesCountExceptLocker() == 0 )
						{
							return;
						}
					}

					if (itemSlot.ItemType == ItemType.Hammer)
					{
						// A hammer is refused while a hammer is already in effect, a hint is
						// active or the board is shuffling.
						if (SingletonMonoDispatchObject<BoardManager>.Instance.IsHammeringItem.Equals(true)
						    || SingletonMonoDispatchObject<BoardManager>.Instance.IsHint.Equals(true)
						    || SingletonMonoDispatchObject<BoardManager>.Instance.IsShuffling.Equals(true))
						{
							return ;
						}
					}


					// Nothing here lowers the slot's ItemCount; only SetItemCountByItemType and
					// resetItemCount change it.
					this.DispatchEvent(new IngameItemEvent("item use", itemSlot.ItemType, 1, this));
					itemSlot.CoolingInit();
				}
			}
		}

		private void onEventSkillButton(IEvent _Event)
		{
			if( SingletonMonoDispatchObject<BoardManager>.Instance.IsShuffling )
			{
				return;
			}

			// A confirm event is sent only while EnableSkill is true, after the shuffling check
			// above.
			if (this.m_enableSkill)
			{
				this.DispatchEvent(new BaseEvent("confirm", this));
			}
		}

		public void SetCharacter()
		{
			// UI의 캐릭터 이미지를 Setting한다

            Character.AvatarSystem.instance.equipMyCharacterParts(m_spCharacterMain_Spine, null, "idle", true);

            // 배경 이미지 로드
            if( SharedIngameData.instance.playmap != null && SharedIngameData.instance.playmap.worldNum > 1 )
            {
				// The background is loaded only when playmap exists with worldNum above 1;
				// otherwise the texture and sprites keep their prefab values. Normal modes use
				// worldNum - 1, so world 3 loads ingame_worldmap_02. Boss modes use stageNum / 15
				// - 1 with integer division, so stage 45 also loads _02. Other game types get an
				// empty path.
				string bgPath;

				// Normal 게임
				if (SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType == GameType.Normal || SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType == GameType.CooperationNormal)
				{
					if (SharedIngameData.instance.playmap != null)
						bgPath = string.Format("ingame/bgWorld/ingame_worldmap_{0:00}", SharedIngameData.instance.playmap.worldNum - 1);
					else if (SharedPVPJoinData.instance.pvpPlaymap != null)
						bgPath = string.Format("ingame/bgWorld/ingame_worldmap_{0:00}", SharedPVPJoinData.instance.pvpPlaymap[0].worldNum - 1);
					else
						bgPath = string.Empty;
					m_sprBG1.spriteName = "im_ingame_bottom";
					m_sprBG2.spriteName = "im_ingame_bottom";
				}
				else if (SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType == GameType.Boss || SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType == GameType.CooperationBoss)
				{
					if (SharedIngameData.instance.bossStageInfo != null)
						bgPath = string.Format("ingame/bgWorld/ingame_worldmap_{0:00}", (SharedIngameData.instance.bossStageInfo.stageNum / 15) - 1);
					else if (SharedPVPJoinData.instance.bossStageInfo != null)
						bgPath = string.Format("ingame/bgWorld/ingame_worldmap_{0:00}", (SharedPVPJoinData.instance.bossStageInfo.stageNum / 15) - 1);
					else
						bgPath = string.Empty;
					m_sprBG1.spriteName = "im_ingame_bottom_02";
					m_sprBG2.spriteName = "im_ingame_bottom_02";
				}
				else
				{
					bgPath = string.Empty;
					this.m_sprBG1.spriteName = "im_ingame_bottom";
					this.m_sprBG2.spriteName = "im_ingame_bottom";
				}
                this.m_sprBGWorld.mainTexture = AssetBundleManager.instance.loadFromFile<Texture2D>(bgPath);
            }
		}

		////////////////////////////////////////////////////////////
		// [ trasition from here

		public void CloseBottomUI()
		{
			transform.DOLocalMoveY(constUI_POS_START, constUI_ANI_TIME);
		}

		public void OpenBottomUI()
		{
			transform.DOLocalMoveY(constUI_POS_END, constUI_ANI_TIME);
		}

		public void PlayToIdle(string anim)
		{
			if (m_spCharacterMain_Spine != null)
			{
				Character.AvatarSystem.instance.play(m_spCharacterMain_Spine, anim, false);
				// Idle is scheduled after the one-shot animation's duration. Calling this again
				// before that point adds another PlayIdle invoke without cancelling the earlier
				// one.
				Invoke("PlayIdle", Character.AvatarSystem.instance.GetAnimationDuration(m_spCharacterMain_Spine, anim));
			}
		}

		public void PlayIdle()
		{
			if (m_spCharacterMain_Spine != null)
			{
				Character.AvatarSystem.instance.play(m_spCharacterMain_Spine, "idle", true);
			}
		}
	}
}
