/*
 * Draws the PvP race track: up to four character icons move along a five-side path marked by the
 * `PVP_Path` transforms. On awake it finds the icons and caches each side's length.
 * `MovePlayerNormalizePos` turns 0..1 progress into a distance and a side for an icon to move
 * along. `SetSendSkillItem` launches attack effects from one icon to others and keeps them in a
 * list. Every ~0.1 s the list is retargeted at the icons' current positions, and each effect
 * removes and destroys itself when it arrives.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Game
{
	public class PuzzleMiddlePvPUI : MonoDispatchObject
	{
		public enum SIDE_NAME
		{
			eSide_TopRight = 0,
			eSide_Right,
			eSide_Bottom,
			eSide_Left,
			eSide_TopLeft,
			eside_End
		}

		/// <summary>
		/// Needs at least six points (index 0 through `eside_End`, which is 5), because side
		/// lengths read point i+1 and the icons start and finish at point 5.
		/// </summary>
		public Transform [] PVP_Path;
		private List<PvPCharacterEx> m_pvpCharacterIconList;
		private Vector3 [] m_vecMovePos;

		private List<float> m_listSideLength;
		private float m_fTotalLength;

		// AttackEffect, Skill impect
		private List<GameObject> m_listAttackEffect;

		private float [] m_fAccumDist = new float[] { 0.0f,0.0f,0.0f,0.0f };
		private float m_fAccumTime = 0.0f;
		private float [] m_fSpeed = new float[] { 300.0f,320.0f,360.0f,400.0f };
		/// <summary>
		/// Effects are retargeted at most once per this many seconds, not every frame.
		/// </summary>
		private const float const_fEffectCheckTick = 0.1f;

		protected override void _onAwake()
		{
			base._onAwake();
			m_pvpCharacterIconList = new List<PvPCharacterEx>();
			m_listSideLength = new List<float>();

			m_vecMovePos = new Vector3[4];
			for(int i=0;i<4;i++)
			{
				string strObjectName = "spStageBackground/" + "pvpCharacter (" + (i + 1) + ")";
				PvPCharacterEx characterIcon = Finder.findChild<PvPCharacterEx>(transform, strObjectName);
				// All four icons start at path point 0, and `SetPlayersInfo` later places them at
				// point 5.
				characterIcon.transform.localPosition = PVP_Path[(int)SIDE_NAME.eSide_TopRight].localPosition;
				m_pvpCharacterIconList.Add(characterIcon);
				m_vecMovePos[i] = new Vector3(0.0f, 0 );
			}
			// Must run only once, because `CalculateTotalLength` appends to `m_listSideLength`
			// instead of clearing it.
			m_fTotalLength = CalculateTotalLength();

			m_listAttackEffect = new List<GameObject>();
			m_fAccumTime = 0.0f;
			visible = false;
		}

		protected override void _onUpdate()
		{
			base._onUpdate();
			// Passes the total time since the last retarget, not the frame delta. For example,
			// three 0.04 s frames give 0.12, which passes the check and is sent as 0.12.
			m_fAccumTime += Time.deltaTime;
			if(m_fAccumTime > const_fEffectCheckTick)
			{
				SetAttackEffectRearrange(m_fAccumTime);
			    m_fAccumTime = 0.0f;
			}
		}


		private void SetAttackEffectRearrange(float deltaTime)
		{
			for(int i=0;i<m_listAttackEffect.Count;i++)
			{
				MoveEffectEx effect =  m_listAttackEffect[i].GetComponent<MoveEffectEx>();
				// The arrival callback is set again on each tick before the effect is moved toward
				// its target's current position.
				effect.moveEndObj = AttackParticleMoveEnd;
				effect.EffectMoveRearrange(effect.TargetObject.localPosition,deltaTime);
			}

		}

		private float CalculateTotalLength()
		{
			float fTotalLength = 0.0f;
			for(int i = 0; i < (int)SIDE_NAME.eside_End; i++)
			{
				float fSideLength = 0.0f;
				// Sides 0, 2 and 4 are measured along x and sides 1 and 3 along y, so the path
				// alternates between horizontal and vertical segments.
				if(i == 0 || i == 2 || i == 4)
				{
					fSideLength = Mathf.Abs(PVP_Path[i+1].localPosition.x - PVP_Path[i].localPosition.x);
				}
				else
				{
					fSideLength = Mathf.Abs(PVP_Path[i + 1].localPosition.y - PVP_Path[i].localPosition.y);
				}
				m_listSideLength.Add(fSideLength);
				fTotalLength += fSideLength;
			}
			return fTotalLength;
		}
		private SIDE_NAME GetCurrentSide(float moveDist)
		{
			SIDE_NAME side = SIDE_NAME.eSide_TopRight;
			float accumLength = 0.0f;
			for(int i = 0; i < m_listSideLength.Count; i++)
			{
				accumLength += m_listSideLength[i];
				// Picks the first side whose running end reaches the distance. With lengths
				// 200,300,400,300,200 and distance 450, the totals 200 then 500 give side 1.
				// Exactly 200 gives side 0. A distance beyond the total falls back to TopRight.
				if(accumLength >= moveDist)
				{
					side = (SIDE_NAME)i;
					break;
				}
			}
			return side;
		}

		public void SetPlayersInfo(MPVPPlayer [] _playersInfo,string _tokenKey)
		{
			// Stays -1 outside Team mode, where the team ID is not used.
			int nMyTeamId = -1;
			if(SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType.Equals(GameType.Team))
			{
				for(int i = 0; i < _playersInfo.Length; i++)
				{
					userInfo info = CryptUtility.Decrpyt(_playersInfo[i].encryptedInfo, _tokenKey);
					if(Player.instance.m.mid.Equals(info.mid))
					{
						// Seat positions pair into teams: 0 and 1 give team 0, and 2 and 3 give
						// team 1.
						nMyTeamId = Mathf.FloorToInt(_playersInfo[i].position * 0.5f);
						break;
					}
				}
			}

			for( int i = 0; i < m_pvpCharacterIconList.Count; ++i )
			{
				bool enableIcon = false;
				bool isMonster = true;
				string info_strName = string.Empty;

				// Name used for icon slots that have no player.
				string info_strCharacterName = "JUNGSIN";

				if(i < _playersInfo.Length)
				{
					userInfo info = CryptUtility.Decrpyt(_playersInfo[i].encryptedInfo, _tokenKey);
					info_strName = info.name;
					info_strCharacterName = info.matchRanking.character.character;
					// The character field must hold a number, because `int.Parse` throws on
					// anything else. The number is then turned into its `Api.EnumCharacter` name.
					int nPlayerClass = int.Parse(info_strCharacterName);

					info_strCharacterName = ((Api.EnumCharacter)nPlayerClass).ToString();

					// 같은 팀은 Monster가 아니다.       
					if(SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameType.Equals(GameType.Team))
					{
						int nDecision = Mathf.FloorToInt(_playersInfo[i].position * 0.5f);
						isMonster = (nMyTeamId.Equals(nDecision) == false);
					}
					else
                    {                       
						// Outside Team mode, every player except the local one is marked as a
						// monster.
						isMonster = (Player.instance.m.mid.Equals(info.mid) == false);
					}
					enableIcon = true;
				}

				m_pvpCharacterIconList[i].NormalizePos = 0.0f;
				// Each icon's progress is reset to 0 and it is placed at path point 5.
				m_pvpCharacterIconList[i].Initialize(i, PVP_Path[(int)SIDE_NAME.eside_End].localPosition, isMonster);
				m_pvpCharacterIconList[i].SetName(info_strName);
				m_pvpCharacterIconList[i].visible = enableIcon;
				m_pvpCharacterIconList[i].SetMainCharacterSpriteName(info_strCharacterName);
            }
		}

		public void SetPlayerName( int index, string _name )
		{
			m_pvpCharacterIconList[index].SetName(_name);
		}

		public float GetPlayerPosNormalize(int _index)
		{
			float fNormalizedPos = 0.0f;
			fNormalizedPos = m_pvpCharacterIconList[_index].NormalizePos;
			return fNormalizedPos;
		}

		public void MovePlayerNormalizePos( int _index, float _normalize )
		{
			// Progress is scaled by the whole path length. For example, 0.5 of a 1400-unit path is
			// 700.
			float fmoveDist = m_fTotalLength * _normalize;
			SIDE_NAME side = GetCurrentSide(fmoveDist);
			m_pvpCharacterIconList[_index].MoveByNormalizePos(fmoveDist, PVP_Path[(int)SIDE_NAME.eSide_TopRight].localPosition,                                                              side , m_listSideLength, PVP_Path[(int)SIDE_NAME.eside_End].localPosition );
		}

		public void SetSendSkillItem( int _index, List<int> listReceiveIndex, string nSkillItem)
		{
			for(int i = 0; i < listReceiveIndex.Count; ++i)
			{
				GameObject obj;
				// The "SK100" code loads the blizzard prefab, and any other code loads the
				// hypnosis prefab.
				if (nSkillItem == "SK100")
				{
					obj = Instantiate( AssetBundleManager.instance.loadFromFile<GameObject>( "ingame/pref_blizzardAttackEffect"));
				}
				else
				{
					obj = Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ingame/pref_hypnosisAttackEffect"));
				}

				obj.transform.parent = transform;
				obj.transform.localScale = Vector3.one;
				obj.gameObject.SetActive(true);

				{
					MoveEffectEx effect = obj.GetComponent<MoveEffectEx>();
					// Each effect flies along a Bezier curve for 0.7 s, and
					// `AttackParticleMoveEnd` is called when it lands.
					effect.moveEndObj = AttackParticleMoveEnd;
					effect.moveType = MoveEffectEx.MoveType.Bezier;
					effect.moveTime = 0.7f;
					effect.effectMove( m_pvpCharacterIconList[_index].transform.localPosition, 
		                                m_pvpCharacterIconList[listReceiveIndex[i]].transform.localPosition);
					effect.SetSourceAndTargetTransform(m_pvpCharacterIconList[_index].transform,
					                                   m_pvpCharacterIconList[listReceiveIndex[i]].transform
					                                   );
					effect.play();
					// Adding the effect to the list lets the update tick keep steering it toward
					// the receiver as that icon moves.
					m_listAttackEffect.Add(obj);
				}
			}
		}

		public void SetReceiveSkillItem( int _index, string nSkillItem)
		{
		}

		public void AttackParticleMoveEnd(GameObject _obj)
		{
			Debug.Log("========= AttackParticleMoveEnd ==========");
			for(int i=0;i<m_listAttackEffect.Count;i++)
			{
				if(_obj == m_listAttackEffect[i])
				{
					// Removes the effect from the tracking list before destroying it. If the
					// object was not in the list, it is still destroyed.
					m_listAttackEffect.Remove(_obj);
					break;
				}
			}
			Destroy(_obj);
		}
	}
}
