/*
 * Game event that carries tile-pairing data. Which payload is filled depends on the constructor
 * used: one takes a list of paired grids, the other takes a grid-to-tile dictionary and a boss
 * damage value. The payload that the chosen constructor does not set stays null or 0.
 */
using System.Collections.Generic;

namespace Game
{
    public class GameEvent : BaseEvent
    {
        List<Grid> m_pairedGridList;
        Dictionary<Grid, TileObject> m_dicPairedTileInfo;
        int m_nBossAttackDamage;

        /// <summary>
        /// This is the event type string for tile-pair events. It is a static field rather than a
        /// const.
        /// </summary>
        public static string TILE_PAIRED = "tile pair";

        // 초기화 Constructor
        public GameEvent(string _type, List<Grid> _pairedGridList, object _target)
            : base(_type, _target)
        {
            // This constructor leaves DicPairedTileInfo null and BossAttackDamage at 0.
            m_pairedGridList = _pairedGridList;
        }

        public GameEvent(string _type, Dictionary<Grid, TileObject> _pairedGridList, int nBossDamage, object _target)
            : base(_type, _target)
        {
            // This constructor leaves PairedGridList null.
            m_dicPairedTileInfo = _pairedGridList;
            m_nBossAttackDamage = nBossDamage;
        }

        #region auto-generated property - list of grid paired (used for tile pair event)
        public List<Grid> PairedGridList
        {
            get
            {
                return m_pairedGridList;
            }
            // The private setters here and below have empty bodies, so any value assigned through
            // them is discarded; only the constructors set the data.
            private set
            {
            }
        }
        #endregion

        public Dictionary<Grid, TileObject> DicPairedTileInfo 
        {
            get
            {
                return m_dicPairedTileInfo;
            }
            private set
            {
            }
        }

        public int BossAttackDamage 
        {
            get
            {
                return m_nBossAttackDamage;
            }
            private set
            {
            }
        }
    }
}
