/*
 * Holds two value types describing items. ItemInfo carries a code, a type, a count and a cooldown
 * that is looked up once when it is constructed. EquipItemInfo pairs an equip type with a code and
 * an equipped flag, both of which can be changed. Because both are structs, setting Count or
 * isEquip on a copy leaves the original unchanged.
 */
using System;

namespace Game
{
    public struct ItemInfo
    {
        private string m_strItemCode;
        private ItemType m_type;
        private int m_count;
        private float m_fCoolTime;

        public ItemInfo(string strItemCode, ItemType _type, int _count = 0)
        {
            m_strItemCode = strItemCode;
            m_type = _type;
            m_count = _count;
            // The cooldown is read from ProductInspector.instance here, so that instance must
            // exist before any ItemInfo is built. default(ItemInfo) skips this constructor and has
            // a cooldown of zero.
            m_fCoolTime = ProductInspector.instance.findItemCooltime(m_strItemCode);
        }

        public string ItemCode
        {
            get { return m_strItemCode; }
            private set { }
        }

        public ItemType Type
        {
            get { return m_type; }
            private set { }
        }

        public int Count
        {
            get { return m_count; }
            set
            {
                if (!m_count.Equals(value))
                {
                    m_count = value;
                }
            }
        }

        public float CoolTime
        {
            get { return m_fCoolTime; }
            private set { }
        }
    }

    public struct EquipItemInfo
    {
        private ItemEquipType m_type;
        private string m_itemCode;
        private bool _isEquip;

        public EquipItemInfo(ItemEquipType _type, string _itemCode, bool isEquip = false)
        {
            m_type = _type;
            m_itemCode = _itemCode;
            _isEquip = isEquip;
        }

        public ItemEquipType Type
        {
            get { return m_type; }
        }

        public string itemCode
        {
            get { return m_itemCode; }
            set { m_itemCode = value; }
        }

        public bool isEquip
        {
            get { return _isEquip; }
            set { _isEquip = value; }
        }
    }
}
