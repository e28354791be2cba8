/*
 * Shows the clear condition for the current puzzle stage in a popup, choosing one of four mission
 * panels from the type parameter. init looks up the panels and labels by path and gives each
 * prison label its default text. SetMissionWindow then fills the chosen panel from the limit,
 * bossHP and prison parameters. Finally init schedules removal of the dimmed backdrop, and
 * pressing down anywhere on the window container hides it.
 */
using UnityEngine;
using Evrera;

namespace Game
{
	public class MissionExplainWindow : MonoWindow 
	{
		// 창 뒤를 덮어주는 화면을 눌렀을 때 창을 닫기 위함
		private Evrera.ButtonForNGUI btnBG;


        // 스테이지 별 목표 영역
        private Transform transMissionNormal;
        private Transform transMissionBoss;
        private Transform transMissionTurnLimit;
        private Transform transMissionRope;
		private Transform transNormalPrison;
		private Transform transTurnLimitPrison;
		private Transform transRopePrison;

		// 스테이지 별 목표 텍스트
		private UILabel uiLabel_MissionNormal;
        private UILabel uiLabel_MissionBoss;
        private UILabel uiLabel_MissionTurnLimit;
        private UILabel uiLabel_MissionRope;
		// 스테이지 별 목표 시간
		private UILabel uiLabel_TimeNormal;
		private UILabel uiLabel_TimeBoss;
		private UILabel uiLabel_TurnTurnLimit;
		private UILabel uiLabel_TimeRope;
		private UILabel _NormalPrison;
		private UILabel _TurnLimitPrison;
		private UILabel _RopePrison;


		// 창 정보 라벨
		private UILabel uiLabel_Title;
			// 창 정보 라벨 - 보스전
		private UILabel uiLabel_BossHP;
			// 창 정보 라벨 - 로프
		private CompoRopeMission m_compoInRopeType;
		
		
		public MissionExplainWindow()
		{
		}

		public override void init()
		{
			base.init();

			_windowSetting();
			_initialized = true;

			// A zero-delay Invoke defers DisappearDimmed to Unity's invoke processing after init
			// returns instead of calling it inside init.
			Invoke("DisableDimmed", 0f);
		}

		void DisableDimmed()
		{
			WindowsManager.instance.DisappearDimmed();
		}

		private void _windowSetting()
		{
			_commonSetting();
		}

		private void _commonSetting()
		{
			// 창 바탕화면을 누르면 창이 닫히게 하는 부분
			btnBG = Finder.findChild<Evrera.ButtonForNGUI>(transform, "Container_0/ContainerWindow");
			// onMouseEvent reacts to MOUSE_DOWN, so the window closes as soon as the container is
			// pressed, without waiting for release.
			btnBG.onMouseEvent = onMouseEvent;
            btnBG.effect = BUTTON_EFFECT.NONE;
			
            transMissionNormal = Finder.findChild<Transform>(transform, "Container_0/NormalMission");
            transMissionBoss = Finder.findChild<Transform>(transform, "Container_0/BossMission");
            transMissionTurnLimit = Finder.findChild<Transform>(transform, "Container_0/TurnLimitMission");
            transMissionRope = Finder.findChild<Transform>(transform, "Container_0/RopeMission");

            uiLabel_MissionNormal = Finder.findChild<UILabel>(transform, "Container_0/NormalMission/Label");
            uiLabel_MissionBoss = Finder.findChild<UILabel>(transform, "Container_0/BossMission/Label");
            uiLabel_MissionTurnLimit = Finder.findChild<UILabel>(transform, "Container_0/TurnLimitMission/Label");
            uiLabel_MissionRope = Finder.findChild<UILabel>(transform, "Container_0/RopeMission/Label");

			uiLabel_TimeNormal = Finder.findChild<UILabel>(transform, "Container_0/NormalMission/Icon/LabelTime");
			uiLabel_TimeBoss = Finder.findChild<UILabel>(transform, "Container_0/BossMission/Icon/LabelTime");
			uiLabel_TurnTurnLimit = Finder.findChild<UILabel>(transform, "Container_0/TurnLimitMission/Icon/LabelTime");
			uiLabel_TimeRope = Finder.findChild<UILabel>(transform, "Container_0/RopeMission/Icon/LabelTime");

			uiLabel_BossHP = Finder.findChild<UILabel>(transform, "Container_0/BossMission/BossHP/LabelHP");

			m_compoInRopeType = Finder.findChild<CompoRopeMission>(transform, "Container_0/RopeMission/spMission");


			_NormalPrison = Finder.findChild<UILabel>(transform, "Container_0/NormalMission/Label_Mission_prison/Label");
			// All three prison labels receive the prison condition text here. SetMissionWindow
			// then clears or replaces it only on the panel it shows, so panels left hidden keep
			// this default.
			_NormalPrison.text = Languages.instance.find("CLEAR_CONDITION_PRISION");

			_TurnLimitPrison = Finder.findChild<UILabel>(transform, "Container_0/TurnLimitMission/Label_Mission_prison/Label");
			_TurnLimitPrison.text = Languages.instance.find("CLEAR_CONDITION_PRISION");

			_RopePrison = Finder.findChild<UILabel>(transform, "Container_0/RopeMission/Label_Mission_prison/Label");
			_RopePrison.text = Languages.instance.find("CLEAR_CONDITION_PRISION");

			SetMissionWindow(param);
		}
		
		private void SetMissionWindow(WindowParam param)
		{
			transMissionNormal	 .gameObject.SetActive(false);
			transMissionBoss	 .gameObject.SetActive(false);
			transMissionTurnLimit.gameObject.SetActive(false);
			transMissionRope	 .gameObject.SetActive(false);

			// With no parameters, every panel stays hidden and the window shows no mission.
			if (param == null)
				return;

            // The type is matched exactly against Normal, Boss, Turn and Rope; any other value
            // falls through to the empty branch and leaves all four panels hidden.
            if (param["type"].ToString() == "Normal")
			{
                transMissionNormal.gameObject.SetActive(true);

				// The limit is read as seconds and shown as minutes:seconds with two digits each,
				// so 125 gives 02:05; limits of 6000 seconds or more print three or more minute
				// digits.
				int limitTime = System.Convert.ToInt32(param["limit"]);
                uiLabel_TimeNormal.text = string.Format("{0}:{1}", (limitTime / 60).ToString("00"), (limitTime % 60).ToString("00"));

				// The prison text is cleared and restored only when the prison parameter converts
				// to true, so an absent or false prison key leaves the label blank.
				if(_NormalPrison != null)
				{
					_NormalPrison.text = string.Empty;
				}

				if (param["prison"] != null) 
				{
					bool prison = System.Convert.ToBoolean(param["prison"]);
					if (prison) 
					{
						_NormalPrison.text = Languages.instance.find ("CLEAR_CONDITION_PRISION");
					}
				}
			}
			else if (param["type"].ToString() == "Boss")
			{
                transMissionBoss.gameObject.SetActive(true);

				int limitTime = System.Convert.ToInt32(param["limit"]);
                uiLabel_TimeBoss.text = string.Format("{0}:{1}", (limitTime / 60).ToString("00"), (limitTime % 60).ToString("00"));

				// The boss HP is shown as a plain integer with no formatting.
				int bossHP = System.Convert.ToInt32(param["bossHP"]);
				uiLabel_BossHP.text = string.Format("{0}", bossHP);
			}
            else if (param["type"].ToString() == "Turn")
			{
                transMissionTurnLimit.gameObject.SetActive(true);

				// For turn missions the limit is a turn count shown as a plain number, not
				// converted to minutes and seconds.
				int enableTurn = System.Convert.ToInt32(param["limit"]);
                uiLabel_TurnTurnLimit.text = string.Format("{0}", enableTurn);
				uiLabel_MissionTurnLimit.text = Languages.instance.find("CLEAR_CONDITION_CLEAR");
				// Unlike the normal and rope panels, the turn panel falls back to the unlimit text
				// rather than a blank label; a true prison parameter replaces it.
				_TurnLimitPrison.text = Languages.instance.find ("CLEAR_CONDITION_UNLIMIT");

				if (param["prison"] != null) 
				{
					bool prison = System.Convert.ToBoolean(param["prison"]);
					if (prison) 
					{
						_TurnLimitPrison.text = Languages.instance.find ("CLEAR_CONDITION_PRISION");
					}
				}
			}
            else if (param["type"].ToString() == "Rope")
			{
                transMissionRope.gameObject.SetActive(true);

                int limitTime = System.Convert.ToInt32(param["limit"]);
                uiLabel_TimeRope.text = string.Format("{0}:{1}", (limitTime / 60).ToString("00"), (limitTime % 60).ToString("00"));
				// The rope slot is filled from the rope block data held by the running ScenePuzzle
				// singleton, so this branch depends on that scene instance existing.
				m_compoInRopeType.InitMissionSlot(SingletonMonoDispatchObject<ScenePuzzle>.Instance.GetMissionRopeBlock(), 100f);

				_RopePrison.text = string.Empty;

				if (param["prison"] != null) 
				{
					bool prison = System.Convert.ToBoolean(param["prison"]);
					if (prison) 
					{
						_RopePrison.text = Languages.instance.find ("CLEAR_CONDITION_PRISION");
					}
				}
			}
			else 
			{
			}
				
		}

		public override void hide()
		{
			base.hide();
		}

		// 닫기 눌렀을때
		private void _onCloseButtonClick( Evrera.MouseEvent2D evt )
		{
			hide();
		}

		/// <summary>
		/// Only MOUSE_DOWN is handled; every other touch state on the container is ignored.
		/// </summary>
		private void onMouseEvent(Evrera.MouseEvent2D evt)
		{
			switch( evt.type )
			{
			case TouchState.MOUSE_DOWN:
				hide();
				break;
			}
		}
	}
}
