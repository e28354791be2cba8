/*
 * Event that reports an in-game item action (ITEM_USE or ITEM_GET), carrying the item type and a
 * count, both fixed at construction.
 */
using UnityEngine;

namespace Game
{
    public class IngameItemEvent : BaseEvent
    {
        int m_itemCount;
        ItemType m_itemType;

        public const string ITEM_USE = "item use";
        public const string ITEM_GET = "item get";

        // 초기화 Constructor
        public IngameItemEvent(string _type, ItemType _itemType, int _count, object _target)
            : base(_type, _target)
        {
            // The count is stored exactly as passed, with no range check.
            m_itemCount = _count;
            m_itemType = _itemType;
        }

        public ItemType ItemType
        {
            get
            {
                return m_itemType;
            }
            // The empty private setter discards any assigned value.
            private set
            {
            }
        }

        public int ItemCount
        {
            get
            {
                return m_itemCount;
            }
            private set
            {
            }
        }
    }
}
