/*
 * Event that carries the data of one received socket message for listeners. It holds the message
 * type, removed-block counts and grid lists keyed by int, the remaining user count, and the co-op
 * boss damage and remaining boss HP. All values come from the constructor. The private setters are
 * empty, so the values cannot be replaced afterwards.
 */
using System.Collections.Generic;

namespace Game
{
    public class SocketEvent : BaseEvent
    {
        // socket 메세지 수신
        public const string SOCKET = "socket";

        SocketType m_socketType;
        int m_remainUserCount;
        Dictionary<int, int> m_removedBlockCountList;
        Dictionary<int, List<Grid>> m_gridList;
        int m_nDamage;
        int m_RemainBossHP;

        // 초기화 Constructor
        public SocketEvent(string _type, SocketType _socketType, Dictionary<int, int> _removedBlockCount, Dictionary<int, List<Grid>> _gridList, int _remainUsers, int _nDamage, int _Remain, object _target)
            : base(_type, _target)
        {
            // The last three int arguments are remaining users, damage and remaining boss HP, in
            // that order. Swapping them still compiles because they share a type.
            m_socketType = _socketType;
            m_remainUserCount = _remainUsers;
            // Both dictionaries are stored by reference, so later changes made by the sender are
            // visible to listeners.
            m_removedBlockCountList = _removedBlockCount;
            m_gridList = _gridList;
            m_nDamage = _nDamage;
            m_RemainBossHP = _Remain;
        }

        #region auto-generated property - type of socket
        public SocketType SocketType
        {
            get
            {
                return m_socketType;
            }
            private set
            {
            }
        }
        #endregion

        #region auto-generated property - block count that remove next state
        public Dictionary<int, int> RemovedBlockCountList
        {
            get
            {
                return m_removedBlockCountList;
            }
            private set
            {
            }
        }
        #endregion

        #region auto-generated property - grid data about removed block
        public Dictionary<int, List<Grid>> GridList
        {
            get
            {
                return m_gridList;
            }
            private set
            {
            }
        }
        #endregion

        #region auto-generated property - remaining users count on socket
        public int RemainUsers
        {
            get
            {
                return m_remainUserCount;
            }
            private set
            {
            }
        }
        #endregion

        #region CoOp

        /// <summary>
        /// These are the co-op boss values. For other socket types they hold whatever the sender
        /// passed in.
        /// </summary>
        public int CoBossDamage
        {
            get
            {
                return m_nDamage;
            }
            private set
            {
            }
        }

        public int CoBossRemainBossHP
        {
            get
            {
                return m_RemainBossHP;
            }
            private set
            {
            }
        }


        #endregion
    }
}
