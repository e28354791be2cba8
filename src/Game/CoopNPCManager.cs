/*
 * Simulates a cooperative partner that clears blocks on a timer during a puzzle match. Initialize
 * splits a play time and a block total evenly over the entries of a leveling list and derives a
 * seconds-per-removal interval for each level. After StartNPCBlockRemove, Update accumulates frame
 * time; each time the current interval, scaled by a board-dependent factor, is exceeded, it
 * reports two removed blocks to the socket layer. The level advances after each level's share of
 * blocks and is clamped at the last entry. Initialize must run before StartNPCBlockRemove, because
 * Update indexes the interval list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game
{
	public class CoopNPCManager : MonoBehaviour
	{
		private static CoopNPCManager _instance;
		private bool bNPCEnable;
		private int nRemovableBlock;
		private int nPlayTime;		
		private List<float> listTimeLevel;
		private List<float> listTimeRemoveByLeveling;
		private float m_accumTime;
		private int m_nLevelState;
		private int m_nBlockCntInLevel;
		private int m_nAccumBlockCount;
		private int m_nStorePairedBlock;
		private int m_nStoreRemainBlock;
		public static CoopNPCManager instance
		{
			get 
			{
				if( (null == _instance) )
				{
					// create instance
					_instance = (new GameObject( "@" + typeof(CoopNPCManager).Name )).AddComponent<CoopNPCManager>();
				}
				return _instance;
			}
		}
		
		public void Awake()
		{
			bNPCEnable = false;
			nRemovableBlock = 0;
			nPlayTime = 0;
			listTimeLevel = new List<float>();
			listTimeRemoveByLeveling = new List<float>();
			m_accumTime = 0f;
			m_nLevelState = 0;
			m_nBlockCntInLevel = 0;
			m_nAccumBlockCount= 0;
			// These seeds feed the first balance check: 2 remaining blocks is 10 or fewer, so the
			// first interval is halved.
			m_nStorePairedBlock= 2;//조각쌍
			m_nStoreRemainBlock= 2;//남은 조각 수

		}
		
		public void Start() 
		{
			
		}

		public void OnApplicationPause()
		{
		}

		public void Update()
		{
			if(false == bNPCEnable)
				return;
			if(true == SingletonMonoDispatchObject<ScenePuzzle>.Instance.IsChangeBlocks)
				return;

			if( m_nLevelState > listTimeLevel.Count - 1 )
			{
				m_nLevelState = listTimeLevel.Count - 1;
			}
			
			m_accumTime += UnityEngine.Time.deltaTime;
			// Example: with an interval of 3.96 s, 30 blocks left and one matchable pair (2
			// blocks), the factor is 5.0, so the removal fires after 19.8 s.
			if(m_accumTime > listTimeRemoveByLeveling[m_nLevelState] * GetBalanceFactorByRemainPairedBlock(m_nStorePairedBlock, m_nStoreRemainBlock))
			{
				m_accumTime = 0f;
				SendBlockRemove();
				m_nAccumBlockCount+=2;

				// Stored in block units (pairs times two) to match the values tested in
				// GetBalanceFactorByRemainPairedBlock; they take effect from the next interval.
				m_nStorePairedBlock = SingletonMonoDispatchObject<BoardManager>.Instance.GetPairedTilesCount()*2;
				m_nStoreRemainBlock = SingletonMonoDispatchObject<BoardManager>.Instance.GetRemainTilesCount();
			
			}
			
			// Level+1		(due to blockcount accumulate)
			if(m_nAccumBlockCount >= m_nBlockCntInLevel)
			{
				// When there are fewer blocks than levels the share is 0, and this branch advances
				// one level every frame until the clamp above holds it.
				m_nAccumBlockCount = 0;
				m_nLevelState++;
			}



		}

		/// <summary>
		/// Returns a multiplier for the removal interval: 0.5 when 10 or fewer blocks remain;
		/// otherwise 5, 3, 2 or 1.5 for exactly 2, 4, 6 or 8 matchable blocks; and 1 for any other
		/// count, including 0.
		/// </summary>
		public float GetBalanceFactorByRemainPairedBlock(int nRemainPairedBlock, int nRemainBlock)
		{
			float fFactor = 0f;

			if(nRemainBlock <= 10)
			{
				fFactor = 0.5f;
			}
			else
			{
				if(nRemainPairedBlock==2)
				{
					fFactor = 5.0f;
				}
				else if(nRemainPairedBlock==4)
				{
					fFactor = 3.0f;
				}
				else if(nRemainPairedBlock==6)
				{
					fFactor = 2.0f;
				}
				else if(nRemainPairedBlock==8)
				{
					fFactor = 1.5f;
				}
				else
				{
					fFactor = 1.0f;
				}
			}

			return fFactor;

		}
		

		public void Initialize(int nTotalRemoveBlock, int nNPCPlayTime, List<float> TimeLeveling)
		{			
			bNPCEnable = false;
			nRemovableBlock = nTotalRemoveBlock;
			nPlayTime = nNPCPlayTime;
			
			// The integer division happens before the float conversion: 100 seconds over 3 levels
			// gives 33, not 33.33. An empty list throws DivideByZeroException.
			float fTimeFactor = nNPCPlayTime / TimeLeveling.Count;
			int nBlockCnt = nRemovableBlock / TimeLeveling.Count;
			
			m_nBlockCntInLevel = nBlockCnt;
			listTimeLevel = new List<float>();
			listTimeRemoveByLeveling.Clear();
			for(int i = 0; i < TimeLeveling.Count; i++)
			{
				// Each level's span is the even share raised by the list value taken as a percent,
				// then doubled: a share of 33 with a value of 20 gives (33 + 6.6) * 2 = 79.2. With
				// 60 blocks over 3 levels the block share is 20, giving one removal every 3.96 s;
				// a block share of 0 makes the interval infinite.
				float fTime =  (fTimeFactor + fTimeFactor * TimeLeveling[i] / 100f) *2;
				listTimeLevel.Add(fTime);

				float fTimeFactorByLeveling = fTime / nBlockCnt;
				listTimeRemoveByLeveling.Add(fTimeFactorByLeveling);
				
				Debug.Log("CoopNPCManager : LevelTime : " + fTime);
			}


			// From here on the field refers to the caller's own list, whose count equals that of
			// the interval list, so the clamp in Update stays in range.
			listTimeLevel = TimeLeveling;			
		}		
		
		public void StartNPCBlockRemove()
		{
			bNPCEnable = true;
		}
		
		public void EndNPCBlockRemove()
		{
			bNPCEnable = false;
		}


		//여기서 수를 2로 보내는 상태임.
		public void SendBlockRemove()
		{
			// Nothing is reported while blocks are changing, or once the state has reached Success
			// or any later GameState value.
			if(true == SingletonMonoDispatchObject<ScenePuzzle>.Instance.IsChangeBlocks)
			{
				return;
			}
			if(SingletonMonoDispatchObject<ScenePuzzle>.Instance.State >= GameState.Success)
			{
				return;
			}

			//블락을 지웠음을 파라메터로 보내는 듯
		    SingletonMonoDispatchObject<SocketPassage>.Instance.SetRemovedBlockByNPCManager(2);
				
		}
		
		
		public void OnDestroy()
		{
		}
	}
}
