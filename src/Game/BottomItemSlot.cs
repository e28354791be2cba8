/*
 * A clickable item slot on the puzzle screen. SetSlot assigns an item type, a starting count and a
 * cooldown shortened by a buff fraction, and shows either the count or "FREE" depending on
 * ScenePuzzle. After CoolingInit starts a cooldown, each update advances a timer and drains the
 * cooling overlay's fill from 1 toward 0. When the timer expires, the update hides the overlay and
 * plays the end-of-cooldown particles. SetLockUseItem disables the slot and swaps the icon to its
 * "_g" sprite. Child widgets are found by path in _onAwake, so SetSlot and the other calls must
 * come after it.
 */
using UnityEngine;

using Evrera.Net;

namespace Game
{
    [RequireComponent(typeof(UISprite))]
	public class BottomItemSlot : NGUIUIButton 
    {
        private const float ICON_POS_Y = 10.0f;
        private const string BOMB_ITEM_ICON_NAME = "BP001";
        private const string HINT_ITEM_ICON_NAME = "PP001";
        private const string SHUFFLE_ITEM_ICON_NAME = "PP002";
        private const string HAMMER_ITEM_ICON_NAME = "PP005";
        private const string FREEZE_ITEM_ICON_NAME = "BP002";
        private const string BLIND_ITEM_ICON_NAME = "BP003";
        private const string SKILLCANCEL_ITEM_ICON_NAME = "BP004";

        private bool m_isEquipped;
        private int m_itemCount;
        private ItemType m_type;

        private UIButtonColor.State m_state;

        private float m_fCoolTime;
        private float m_fAccumCoolTime;
        private bool m_bCooling;

        private UISprite m_sprite;
        private UILabel m_labelItemCount;
        private UILabel m_labelItemDesc;
        private Transform m_transDis;
        private Transform m_objProgTemp;
        private UISprite m_sprCoolProg;

        private bool m_bLock;
        private int m_nInitItemCnt;
        private ParticleSystem m_coolTimeEndEffect;     //쿨타임이 다 되면 emit되는 파티클

        private int m_nItemUseCnt;
        public ItemType ItemType
        {
            get { return m_type; }
            private set { return; }
        }

        public bool IsCooling
        {
            get { return m_bCooling; }
            set { m_bCooling = value; }
        }

        public bool IsLock
        {
            get { return m_bLock; }
        }

        public void CoolingInit()
        {
            // Full fill marks the start, and _onUpdate only drains it while m_bCooling is set.
            // m_fAccumCoolTime is not reset here; it is zeroed when the previous cooldown ends.
            m_bCooling = true;
            m_sprCoolProg.fillAmount = 1.0f;
        }

        public void SetSlot(ItemType _type, int _initCount = 0, float _coolTime = 0.0f, float _coolTimeBuffPercent = 0.0f)
        {
            m_type = _type;
            // The buff is a fraction, not a percent: a 10 s cooldown with 0.2 gives 10 - 2 = 8 s.
            // A buff of 1 or more makes the cooldown zero or negative, so cooling ends on the
            // first update that adds time.
            m_fCoolTime = _coolTime - (_coolTime * _coolTimeBuffPercent);
            
            m_nInitItemCnt = _initCount;

            m_labelItemDesc.text = string.Empty;
            m_labelItemDesc.gameObject.SetActive(false);
            m_itemCount = _initCount;

            // A non-zero result means the item can be used for free, so the label shows "FREE"
            // instead of the stock count.
            if (SingletonMonoDispatchObject<ScenePuzzle>.Instance.CheckForFreeUsingItem(m_type).Equals(0))
                m_labelItemCount.text = m_itemCount.ToString();
            else
                m_labelItemCount.text = "FREE";
            m_labelItemCount.gameObject.SetActive(true);
            
            // Turns the button back on, since SetLockUseItem turns it off.
            enable = true;

            m_objProgTemp = Finder.findChild<Transform>(transform, "spItemSlotBG");
            // The overlay starts hidden and empty until CoolingInit and _onUpdate drive it.
            m_sprCoolProg.fillAmount = 0.0f;
            m_sprCoolProg.enabled = false;
        }

        public int ItemCount
        {
            get { return m_itemCount; }
            set
            {
                // Negative and unchanged values are ignored, so the label is only rewritten on a
                // real change. The free-item check repeats the rule used in SetSlot.
                if(0 <= value)
                {
                    if (!m_itemCount.Equals(value))
                    {
                        m_itemCount = value;

                        if (SingletonMonoDispatchObject<ScenePuzzle>.Instance.CheckForFreeUsingItem(m_type).Equals(0))
                            m_labelItemCount.text = m_itemCount.ToString();
                        else
                            m_labelItemCount.text = "FREE";
                    }
                }
            }
        }

		protected override void _onAwake()
		{
            base._onAwake();

			m_sprite = Finder.findChild<UISprite>(transform, "spItemSlotBG/spItemIcon");
			m_labelItemCount = Finder.findChild<UILabel>(transform, "labelItemCount");
            m_labelItemDesc = Finder.findChild<UILabel>(transform, "labelItemDesc");

            m_coolTimeEndEffect = Finder.findChild<ParticleSystem>(transform, "spItemSlotBG/itemCoolTimeEffect");
            m_sprCoolProg = Finder.findChild<UISprite>(transform, "spItemSlotBG/spItemCooling");

            m_transDis = Finder.findChild<Transform>(transform, "countBg_dis");

            m_isEquipped = false;
            m_itemCount = 0;
            m_type = ItemType.Empty;
            m_state = UIButtonColor.State.Normal;

            m_fCoolTime = 0.0f;
            m_fAccumCoolTime = 0.0f;
            m_bCooling = false;
            m_bLock = false;

            // The disabled marker stays hidden until SetLockUseItem shows it.
            m_transDis.gameObject.SetActive(false);
		}

        protected override void _onUpdate()
        {
            base._onUpdate();

            BoxCollider box = GetComponent<BoxCollider>();
            if(m_bCooling)
            {
                m_fAccumCoolTime += Time.deltaTime;

                // The comparison is strict, so cooling ends on the first frame where the total
                // time exceeds m_fCoolTime, not on the frame that reaches it.
                if(m_fAccumCoolTime > m_fCoolTime)
                {
                    m_sprCoolProg.fillAmount = 0.0f;
                    m_sprCoolProg.enabled = false;

                    m_fAccumCoolTime = 0.0f;
                    m_bCooling = false;

                    m_coolTimeEndEffect.Play();
                }
                else
                {
                    m_sprCoolProg.enabled = true;
                    // The fill drains linearly: at 2 s of an 8 s cooldown it is 1 - 2/8 = 0.75.
                    m_sprCoolProg.fillAmount = 1.0f - (m_fAccumCoolTime / m_fCoolTime);
                }
            }
        }

        public void SetLockUseItem()
        {
            m_bLock = true;
            enable = false;

            // Each call appends another "_g" to the current sprite name, so repeated calls stack
            // suffixes.
            m_sprite.spriteName = string.Format("{0}_g", m_sprite.spriteName);
            m_transDis.gameObject.SetActive(true);
        }

        protected override void onClickButton()
        {
            MonoConsole.log("onClickbutton");
            base.onClickButton();
        }

        private void _reload(BaseModel m)
        {
            // Returns the puzzle to the Start state, reloads the equipped items from the player's
            // owned goods, and then has the puzzle UI reset its item counts.
            SingletonMonoDispatchObject<ScenePuzzle>.Instance.State = GameState.Start;
            SingletonMonoDispatchObject<ScenePuzzle>.Instance.setEquipItemInfoList(Player.instance.ownGoods);
            SingletonMonoDispatchObject<ScenePuzzle>.Instance.GetPuzzleUI().ResetItemCount();
        }
    }

}
