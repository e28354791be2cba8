/*
 * Holds boss-stage state as a singleton: a pause flag, an end flag, remaining boss HP and a
 * per-hit damage value for another user. Awake calls Initialize, which clears the flags and
 * subscribes onSocket to the SocketPassage "socket" event. onSocket relays boss progress send
 * requests back through SocketPassage, and BossDieInNewBossStage dispatches "close" to this
 * object's listeners in Boss games.
 */
using Game;
using System;
using UnityEngine;


namespace Game
{
    public class BossStageManager : SingletonMonoDispatchObject<BossStageManager>
    {
        bool m_isPause;

        PuzzleUI m_puzzleUI;


        private bool bBossEnd = false;
        private int nRemainBossHP = 0;
        private int nOtherUserDamage = 0;

        public bool BossStageEnd { set { bBossEnd = value; }  get { return bBossEnd; } }
        public int RemainBossHP { set { nRemainBossHP = value; }  get { return nRemainBossHP; } }
        public int OtherUserDamage { set { nOtherUserDamage = value; }  get { return nOtherUserDamage; } }

        

        /// <summary>
        /// Only a SocketEvent of type SEND_BOSS_SET_PROGRESS does anything; its damage and
        /// remaining boss HP are passed on unchanged, and every other event is ignored.
        /// </summary>
        private void onSocket(IEvent _event)
        {
            if (_event is SocketEvent)
            {
                SocketEvent _socketEvent = _event as SocketEvent;
                switch (_socketEvent.SocketType)
                {
                    case SocketType.SEND_BOSS_SET_PROGRESS:
                        {
                            SingletonMonoDispatchObject<SocketPassage>.Instance.DoSendProgressByBossCoop(_socketEvent.CoBossDamage, _socketEvent.CoBossRemainBossHP);
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                return;
            }
        }



        public void Initialize()
        {
            m_isPause = false;
            bBossEnd = false;

            // Removing any existing registration first keeps repeated Initialize calls from
            // subscribing onSocket more than once.
            if (SingletonMonoDispatchObject<SocketPassage>.Instance.HasEventListener("socket", onSocket))
            {
                SingletonMonoDispatchObject<SocketPassage>.Instance.RemoveEventListener("socket", onSocket);
            }
            SingletonMonoDispatchObject<SocketPassage>.Instance.AddEventListener("socket", onSocket);
        }


        /// <summary>
        /// Pause and Resume only flip m_isPause, so calling either one twice in a row leaves it
        /// unchanged.
        /// </summary>
        public void Pause()
        {
            if (m_isPause.Equals(false))
            {
                m_isPause = true;
            }

        }

        public void Resume()
        {
            if (m_isPause == true)
            {
                m_isPause = false;
            }

        }


        /// <summary>
        /// The value is stored as given, with no range check.
        /// </summary>
        public void SetOtherUserBossHitDamagePerOneHit(int nDamage)
        {
            OtherUserDamage = nDamage;
        }

        public void SetPuzzleUI(PuzzleUI _puzzleUI)
        {
            m_puzzleUI = _puzzleUI;
        }

        protected override void _onAwake()
        {
            base._onAwake();
            // Initialize, called next, sets the flag back to false, so the component leaves Awake
            // unpaused.
            m_isPause = true;

            Initialize();
        }

        protected override void _onUpdate()
        {
            base._onUpdate();

            if (m_isPause.Equals(false))
            {
            }
        }

        protected override void _onDestroy()
        {
            if (m_puzzleUI != null)
            {
            }

            base._onDestroy();
        }

        /// <summary>
        /// In any game type other than GameType.Boss nothing happens. In a Boss game it dispatches
        /// "close" with this object as the source.
        /// </summary>
        public void BossDieInNewBossStage()
        {
            if (ScenePuzzle.Instance.GameType == GameType.Boss)
            {
                DispatchEvent(new BaseEvent("close", this));
                Debug.Log("보스 스테이지 싱글 클리어.." + ScenePuzzle.Instance.State);
            }
        }
    }
}
