/*
 * Shows up to three mission markers on a board. _onAwake finds each marker, its counter and its
 * check mark, and hides the check marks. InitMissionSlot shows one marker per given block ID,
 * centres the markers using the given spacing, and picks a rope sprite for IDs 6301 to 6303.
 * SetClearMissionBlock replaces the counter with the check mark on each marker whose ID matches.
 * It reads the array stored by InitMissionSlot, so InitMissionSlot must run first.
 */
using UnityEngine;
using Evrera;

namespace Game
{
	public class CompoRopeMission : MonoObject 
    {
		private UISprite[] sprMission;

		private Transform[] sprCounter;
		private Transform[] sprChecker;

		private int[] MissionBlockID;
		private float fGap;

		protected override void _onAwake()
		{	
			base._onAwake();
	
			sprMission = new UISprite[3];
			sprCounter = new Transform[3];
			sprChecker = new Transform[3];

			sprMission[0] = Finder.findChild<UISprite>(transform, "boardMission/mission1");
			sprCounter[0] = Finder.findChild<Transform>(transform, "boardMission/mission1/countBg");
			sprChecker[0] = Finder.findChild<Transform>(transform, "boardMission/mission1/Check");
			sprChecker[0].gameObject.SetActive(false);
			
			sprMission[1] = Finder.findChild<UISprite>(transform, "boardMission/mission2");
			sprCounter[1] = Finder.findChild<Transform>(transform, "boardMission/mission2/countBg");
			sprChecker[1] = Finder.findChild<Transform>(transform, "boardMission/mission2/Check");
			sprChecker[1].gameObject.SetActive(false);

			sprMission[2] = Finder.findChild<UISprite>(transform, "boardMission/mission3");
			sprCounter[2] = Finder.findChild<Transform>(transform, "boardMission/mission3/countBg");
			sprChecker[2] = Finder.findChild<Transform>(transform, "boardMission/mission3/Check");
			sprChecker[2].gameObject.SetActive(false);
		}

		public void	InitMissionSlot(int[] usedMissionBlockID, float _fGap)
		{	
			// usedMissionBlockID may hold at most three entries, because the layout loop indexes
			// the three-element marker arrays directly.
			MissionBlockID = usedMissionBlockID;

			int nLength = usedMissionBlockID.Length;
			Debug.Log("======================= nLength =====================" + nLength);

			for(int i = 0; i < 3; ++i)
			{
				if(i < nLength)
				{
					sprMission[i].gameObject.SetActive(true);
				}
				else
				{
					sprMission[i].gameObject.SetActive(false);
				}
			}

            float offset = _fGap;
			for(int i = 0; i < nLength; ++i)
			{
                Vector3 v = sprMission[i].transform.localPosition;
                // Centres the row on x = 0: three markers with gap 100 land at -100, 0 and 100,
                // and two markers land at -50 and 50.
                v.x = offset * i - ((offset * (nLength - 1)) / 2.0f);
                sprMission[i].transform.localPosition = v;

				// Any other ID keeps whatever sprite the marker already had.
				if(usedMissionBlockID[i] == 6301)
				{
					sprMission[i].spriteName = "bl_rope_01";
				}
				else if(usedMissionBlockID[i] == 6302)
				{
					sprMission[i].spriteName = "bl_rope_02";
				}
				else if(usedMissionBlockID[i] == 6303)
				{
					sprMission[i].spriteName = "bl_rope_03";
				}
			}
		}

		public void SetClearMissionBlock(int ClearBlockID)
		{
			// Every matching slot is marked, so duplicate IDs clear together, and an ID not in the
			// list changes nothing.
			for(int i = 0; i < MissionBlockID.Length; ++i)
			{
				if(MissionBlockID[i] == ClearBlockID)
				{
					sprCounter[i].gameObject.SetActive(false);
					sprChecker[i].gameObject.SetActive(true);
				}
			}
		}
	}
}
