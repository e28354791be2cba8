using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Evrera;
using Api;

namespace Game
{
	/// <summary>
	/// The fifteen stage icons of one story world, built from the "originStageIcon" template at the
	/// "stagePos/pos_N" points. Each icon shows its grade from Player.clearGrades; the active stage
	/// is marked with -1 and carries the time reward mark once the free reward is due. The stage
	/// clear rewards are kept for every world and looked up by stage number.
	/// </summary>
	public class StageIcons : MonoObject
	{
		public const int STAGE_NUM_PER_WORLD = 15;

		static STStageReward[] _stageClearRewards = new STStageReward[0];

		public bool initialized;

		int _nWorldNum;
		StageIcon[] _icons;
		Coroutine _coTimeReward;

		/// <summary>
		/// Sorted by ascending stage number. Never null: an empty list until rewards are given.
		/// </summary>
		public static STStageReward[] stageClearRewards
		{
			get { return _stageClearRewards; }
			set { _stageClearRewards = (null == value) ? new STStageReward[0] : value; }
		}

		public static STStageReward findStageReward(int nStageNum)
		{
			for (int i = 0; i < _stageClearRewards.Length; ++i)
			{
				if (_stageClearRewards[i].stageNum == nStageNum)
				{
					return _stageClearRewards[i];
				}
			}
			return null;
		}

		public int worldNum
		{
			get { return _nWorldNum; }
			set
			{
				_nWorldNum = value;
				if (initialized)
				{
					updateStatus();
				}
			}
		}

		protected override void _onAwake()
		{
			base._onAwake();

			initialized = false;
			StartCoroutine(_generateIcons());
		}

		IEnumerator _generateIcons()
		{
			_icons = new StageIcon[STAGE_NUM_PER_WORLD];
			GameObject originStageIcon = Finder.findChild(transform, "originStageIcon").gameObject;

			for (int i = 0; i < _icons.Length; ++i)
			{
				GameObject go = GameObject.Instantiate(originStageIcon) as GameObject;
				go.transform.parent = originStageIcon.transform.parent;
				go.transform.localScale = originStageIcon.transform.localScale;
				go.transform.localPosition = Finder.findChild(transform, "stagePos/pos_" + i).localPosition;

				_icons[i] = go.GetComponent<StageIcon>();
				if (null == _icons[i])
				{
					_icons[i] = go.AddComponent<StageIcon>();
				}
				// One icon per frame.
				yield return null;
			}
			originStageIcon.SetActive(false);

			updateStatus();
			initialized = true;
		}

		public void reset()
		{
			if (null != _coTimeReward)
			{
				StopCoroutine(_coTimeReward);
				_coTimeReward = null;
			}

			if (null == _icons)
			{
				return;
			}

			for (int i = 0; i < _icons.Length; ++i)
			{
				if (null != _icons[i])
				{
					_icons[i].timeReward = false;
				}
			}
		}

		/// <summary>
		/// Stage n of world w is number w * 15 + n + 1. Cleared stages show their grade, the
		/// active stage -1 and the rest 0.
		/// </summary>
		public void updateStatus()
		{
			if (null == _icons)
			{
				return;
			}

			int[] clearGrades = Player.instance.clearGrades;
			for (int i = 0; i < _icons.Length; ++i)
			{
				if (null == _icons[i])
				{
					continue;
				}

				int nStageNum = _nWorldNum * STAGE_NUM_PER_WORLD + i + 1;
				_icons[i].stageNumber = nStageNum;

				if (null != Player.instance.m && nStageNum == Player.instance.m.activeStage)
				{
					_icons[i].grade = -1;
				}
				else if (null != clearGrades && nStageNum - 1 < clearGrades.Length)
				{
					_icons[i].grade = clearGrades[nStageNum - 1];
				}
				else
				{
					_icons[i].grade = 0;
				}
			}
		}

		public void beginTimeRewardTimer()
		{
			if (null != _coTimeReward)
			{
				StopCoroutine(_coTimeReward);
			}
			_coTimeReward = StartCoroutine(_timeRewardTimer());
		}

		/// <summary>
		/// nextFreeItemSpinAt is in milliseconds of the server's clock; 0 means the reward is due
		/// now. The clock goes on from the last server reply with local time.
		/// </summary>
		IEnumerator _timeRewardTimer()
		{
			DateTime startTime = DateTime.Now;
			while (true)
			{
				if (null != Player.instance.m)
				{
					StageIcon icon = findStage(Player.instance.m.activeStage);
					long end = Player.instance.m.nextFreeItemSpinAt;
					long now = Player.instance.g_LastUpdateDtm + (long)(DateTime.Now - startTime).TotalMilliseconds;
					if (null != icon && (0 == end || end <= now))
					{
						icon.timeReward = true;
						break;
					}
				}
				yield return new WaitForSeconds(1f);
			}
			_coTimeReward = null;
		}

		public Vector3 getStagePos(int nStageNum)
		{
			StageIcon icon = findStage(nStageNum);
			if (null == icon)
			{
				return Vector3.zero;
			}
			return icon.transform.position;
		}

		public StageIcon findStage(int nStageNum)
		{
			if (null == _icons)
			{
				return null;
			}

			for (int i = 0; i < _icons.Length; ++i)
			{
				if (null != _icons[i] && _icons[i].stageNumber == nStageNum)
				{
					return _icons[i];
				}
			}
			return null;
		}

		/// <summary>
		/// One stage of the story map: its number, its clear grade in stars (-1 marks the stage to
		/// play next) and the time reward mark.
		/// </summary>
		public class StageIcon : MonoButton
		{
			SpriteRenderer[] _stars;
			SpriteRenderer _lock;
			SpriteRenderer _current;
			GameObject _timeReward;
			TMPro.TextMeshPro _txt;

			int _nStageNumber;
			int _nGrade;

			protected override void _onAwake()
			{
				base._onAwake();

				_stars = new SpriteRenderer[3];
				for (int i = 0; i < _stars.Length; i++)
				{
					_stars[i] = Finder.findChild<SpriteRenderer>(transform, "star_" + i);
					_stars[i].gameObject.SetActive(false);
				}
				_lock = Finder.findChild<SpriteRenderer>(transform, "lock");
				_current = Finder.findChild<SpriteRenderer>(transform, "current");
				_timeReward = Finder.findChild(transform, "timeReward").gameObject;
				_txt = Finder.findChild<TMPro.TextMeshPro>(transform, "txt");

				_current.gameObject.SetActive(false);
				_timeReward.SetActive(false);
			}

			public int stageNumber
			{
				get { return _nStageNumber; }
				set
				{
					_nStageNumber = value;
					_txt.text = value.ToString();
					name = "stage_" + value;
				}
			}

			public int grade
			{
				get { return _nGrade; }
				set
				{
					_nGrade = value;

					for (int i = 0; i < _stars.Length; i++)
					{
						_stars[i].gameObject.SetActive(i < value);
					}

					_lock.gameObject.SetActive(0 == value);
					_current.gameObject.SetActive(-1 == value);
				}
			}

			public bool timeReward
			{
				set { _timeReward.SetActive(value); }
			}
		}
	}
}
