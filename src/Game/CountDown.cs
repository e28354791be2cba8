/*
 * Runs a multiplayer room's pre-match countdown and then asks the server to start the match.
 * _setHost starts a one-second _waitCount loop that drains _fWaitTime; when it runs out, the host
 * sends the start message over the web socket. _countDown shows one step per call, and Update
 * restarts it each time the ring sprite's fill drains to zero. The first call must come from
 * outside, because _isProgress only becomes true inside _countDown. On the last step it sends
 * match/start, and _onStartResponse copies the result into shared join data before switching to
 * the puzzle scene.
 */
using UnityEngine;
using System.Collections;
using Evrera.Net;
using Api;
using Evrera;

namespace Game
{
	public class CountDown : MonoBehaviour
	{
		public enum RoomType {
			NONE			,
			PVP				,
			COOPERATION		,
			COMPETITION
		};	
		public RoomType roomType;
		
		public bool isPrivateRoom;

		private const string Path_Count								= "countdown_";
		/// <summary>
		/// Six one-second steps: the digits 5 to 1, then the start sprite, after which the match
		/// request goes out.
		/// </summary>
		private const float MAX_COUNTDOWN_TIME						= 6f;
		/// <summary>
		/// Wait loop length in one-second ticks; btnStartClick, waitTimeReset and passStart
		/// overwrite the remaining time.
		/// </summary>
		private const float MAX_WAIT_TIME							= 8f;
			
		private UIWidget								_wCountDown;
		private UISprite								_spCountDown;
		private UISprite								_spCountDownRing;
		private UISprite								_spCountDownRingBG;
		private UILabel									_labelCountDown;

		private int										_nCount;

		private	int										_heartEffectDepth;

		private float									_fWaitTime			   = -1f;
		private float									_fCountDownTime		   = -1f;

		private bool									_isProgress			   = false;

		private bool									_isStart			   = false;

		private bool									_host				   = false;
		private bool									_isWaitTimeStart	   = false;

		private GameObject								heartEffect			   = null;

		void OnApplicationPause(bool pause)
		{
			if(pause)
			{
				Destroy(heartEffect);
			}
		}
		
		/// <summary>
		/// Restores timeScale, since a lost connection in _countDown sets it to 0.
		/// </summary>
		void OnDestroy()
		{
			Time.timeScale = 1;
			Destroy(heartEffect);
			StopCoroutine("_waitCount");
			StopCoroutine("_countDown");
		}

		void Awake()
		{
			_isWaitTimeStart = false;
			_isProgress		 = false;
			_isStart		 = false;
			_host			 = false;

			_fWaitTime		 = MAX_WAIT_TIME;
			_fCountDownTime  = MAX_COUNTDOWN_TIME;

			_nCount			 = 5;

			_wCountDown			= Finder.findChild<UIWidget>(transform, "CountDown");
			_spCountDown		= Finder.findChild<UISprite>(_wCountDown.transform, "SpCount");
			_spCountDownRing    = Finder.findChild<UISprite>(_wCountDown.transform, "SpRing");
			_spCountDownRingBG  = Finder.findChild<UISprite>( _wCountDown.transform, "SpRingBG");
			_labelCountDown		= Finder.findChild<UILabel>(_wCountDown.transform, "Label_Count");
				
			_spCountDown.spriteName = string.Empty;
			_labelCountDown.text = "5";
			_spCountDownRing.fillAmount = 1f;
			
			_wCountDown.gameObject.SetActive(false);
		}

		void onNetworkError(BaseModel m)
		{
			SceneChanger.instance.change(SCENE.LOGIN, true, false);
			return;
		}

		/// <summary>
		/// Drains the ring by deltaTime each frame, so a full ring (1) lasts about one second. At
		/// zero it stops draining and starts the next _countDown step. With timeScale 0, deltaTime
		/// is 0, so the ring and the countdown stall.
		/// </summary>
		void Update()
		{
			if(_isProgress == true)
			{
				_spCountDownRing.fillAmount = (_spCountDownRing.fillAmount - Time.deltaTime) /
						1f;
						
				if(_spCountDownRing.fillAmount <= 0f)
				{
					_isProgress = false;
					StartCoroutine(_countDown());
				}
			}
		}

		/// <summary>
		/// Run once, on the first countdown step, to clear dialogs and the shop popup off the
		/// screen before the countdown appears.
		/// </summary>
		void _onHideWindows()
		{
			_onHideDialogued();
			_onHideDialogued2button();
			
			UIShop2018 popShop = Finder.find<UIShop2018>("ui/ui_shop_2018");
			if(null != popShop) 
				popShop.hide();
		}

		void _onHideDialogued()
		{
			// The panel is looked up as "UI" and then as "ui"; if neither exists, nothing is
			// hidden.
			UIPanel uiPanel = Finder.find<UIPanel>("UI");
			if(uiPanel == null)
				uiPanel = Finder.find<UIPanel>("ui");
			if(uiPanel == null)
				return;
			DialogueBaseWindow[] lObject = uiPanel.transform.GetComponentsInChildren<DialogueBaseWindow>();
			for (int nIndex = 0; nIndex < lObject.Length; ++nIndex)
			{
				lObject[nIndex].hide();
			}
		}

		void _onHideDialogued2button()
		{
			UIPanel uiPanel = Finder.find<UIPanel>("UI");
			if(uiPanel == null)
				uiPanel = Finder.find<UIPanel>("ui");
			if(uiPanel == null)
				return;
			Dialogue2ButtonWindow[] lObject = uiPanel.transform.GetComponentsInChildren<Dialogue2ButtonWindow>();
			for (int nIndex = 0; nIndex < lObject.Length; ++nIndex)
			{
				lObject[nIndex].hide();
			}
		}

		/// <summary>
		/// Each pass waits `time`, then subtracts it. From 8 it takes eight one-second ticks to
		/// reach 0, at which point only the host sends start. After btnStartClick (1), the next
		/// tick reaches 0. After passStart (-1), the next tick gives -2, which also takes the send
		/// branch.
		/// </summary>
		private IEnumerator _waitCount(float time)
		{
			yield return new WaitForSeconds(time);
			
			_fWaitTime -= time;
			
			if( _fWaitTime <= 0 && time > 0)
			{
				if(_host == true)
					WebSocketClient.instance.sendStart();
				StopCoroutine(_waitCount(0));
			}
			else if(_fWaitTime > 0)
			{
				StartCoroutine(_waitCount(1));
			}
		}
		
		public IEnumerator _countDown(float time = 1)
		{
			NetworkReachability networkCheck;
			networkCheck = Application.internetReachability;
			
			// The dialog's close handler returns to login. The step still runs on, but timeScale 0
			// halts the later WaitForSeconds and the ring drain.
			if(networkCheck == NetworkReachability.NotReachable)
			{
				WindowParam p = new WindowParam();
				p["msg"] = Languages.instance.find("NETWORK_ERROR");
				p.onClose = this.onNetworkError;
				p.aniType =  WindowAniType.THREAD_DROP;
				WindowsManager.instance.ShowMsgDialog(p);
				Time.timeScale = 0;
				Debug.LogWarning("Network is Unstable!! : NETWORK_ERROR");
			}
			
			if( _isStart == false )
			{
				_onHideWindows();
				_isStart = true;
				_wCountDown.gameObject.SetActive(true);
			}
			
			// _nCount is shown, then decremented. Trace with time 1: step one shows 5 and leaves
			// _fCountDownTime at 5. Steps two to five show 4, 3, 2 and 1 and leave 4, 3, 2 and 1,
			// each refilling the ring. Step six shows txt_start with the time at 0.
			if( _nCount > 0 )
			{
				SoundManager.instance.play("se_36", 0f, 1, 1f, -1f);
				_labelCountDown.text = string.Format("{0}", _nCount--);
			}
			else if( _nCount <= 0 )
			{
				_spCountDownRingBG.gameObject.SetActive(false);
				_labelCountDown.text = string.Empty;
				_spCountDown.spriteName = "txt_start";
				_spCountDown.MakePixelPerfect();
			}
			
			_fCountDownTime -= time;

			if( _fCountDownTime >= 1f )
			{
				_spCountDownRing.fillAmount = 1f;
				_isProgress = true;
			}
			else if(_fCountDownTime <= 0)
			{
				yield return new WaitForSeconds(0.5f);
				
				// COMPETITION rooms, and pvp modes with no case below, send this list empty and
				// skip the one-second pause.
				System.Collections.Generic.List<STGoodsList> _coopEquipItemList = new System.Collections.Generic.List<STGoodsList>();
				
				switch(roomType)
				{
					case RoomType.COMPETITION :
						break;

					default :
					
						switch(SharedPVPJoinData.instance.pvpMode)
						{
							case SharedPVPJoinData.PVPMode.FOUR : 
							_coopEquipItemList = this._resultEquipItemList(SharedIngameData.instance.usedEquipItemList);
							break;

							case SharedPVPJoinData.PVPMode.ONE :
							// In ONE mode the heart effect is skipped when entranceType is 1, but
							// the items are still copied.
							if(SharedPVPJoinData.instance._entranceType != 1)
								this.showHeartEffect();

							_coopEquipItemList = this._resultEquipItemList(SharedIngameData.instance.usedEquipItemList);
							break;

							// TEAM and the following empty cases fall through to the NORMAL_MATCH
							// body.
							case SharedPVPJoinData.PVPMode.TEAM :
							

							case SharedPVPJoinData.PVPMode.COOPERATION_TEAM :
							

							case SharedPVPJoinData.PVPMode.COOPERATION_ONEONONE :
							

							case SharedPVPJoinData.PVPMode.NORMAL_MATCH :
								this.showHeartEffect();
							_coopEquipItemList = this._resultEquipItemList(SharedIngameData.instance.usedEquipItemList);
							break;

							case SharedPVPJoinData.PVPMode.COOPERATION_NORMAL :
							

							case SharedPVPJoinData.PVPMode.COOPERATION_BOSS :
							
								this.showHeartEffect();
							_coopEquipItemList = this._resultEquipItemList(SharedIngameData.instance.usedEquipItemList);
							break;

							
						}

						yield return new WaitForSeconds(1f);

						break;
				}

				Http http = new Http();
				// The request carries the join token's match key, the used goods and entranceType;
				// _onStartResponse handles the reply.
				http.addParam(new STCoopMatchStart() { matchKey = SharedPVPJoinData.instance.joinToken.matchKey, usedGoods = _coopEquipItemList });
				http["entranceType"] = SharedPVPJoinData.instance._entranceType;
				http.send("match/start", "get", this._onStartResponse);
			}

			yield return new WaitForSeconds(time);
		}

		/// <summary>
		/// Depth comes from setHeartEffectDepth, default 0, plus 10. The effect object is kept in
		/// heartEffect so that pausing or destroying this component removes it.
		/// </summary>
		void showHeartEffect()
		{

			heartEffect = (GameObject)Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("storyworld/singleHeartEff"));
			
			heartEffect.transform.localPosition = new Vector3(0f, -120f, 0f);
			SoundManager.instance.playSE("se_game_start", -1, 1, -1);
			
			this._setHeartEffectPos();
		}
									
		/// <summary>
		/// Parents the effect beside this object, at the parent's origin with unit scale.
		/// </summary>
		private void		_setHeartEffectPos()
		{
			heartEffect.transform.parent = transform.parent;
			heartEffect.transform.localPosition = Vector3.zero;
			heartEffect.transform.localScale = Vector3.one;
			heartEffect.GetComponent<UIPanel>().depth = _heartEffectDepth + 10;
		}

		/// <summary>
		/// Returns a new list holding the same elements, or an empty list for null input, so
		/// callers never get null.
		/// </summary>
		System.Collections.Generic.List<STGoodsList> _resultEquipItemList(System.Collections.Generic.List<STGoodsList> item)
		{
			System.Collections.Generic.List<STGoodsList> list = new System.Collections.Generic.List<STGoodsList>();
			
			if(item == null)
				return list;

			for(int i =0; i < item.Count; i++)
			{
				list.Add(item[i]);
			}

			return list;
		}

		void _onStartResponse(Api.Response res)
		{
			// Only code 200 with msg "SUCCESS" moves on. A 200 with any other msg does nothing,
			// and any other code shows WIFI_ERROR.
			if (res.code == 200)
			{
				if (res.msg == "SUCCESS")
				{
					SharedPVPJoinData.instance.matchMode = res.result.matchStartResult.matchMode;
					
					// Goods lists are only overwritten when the server sends them, so earlier
					// values survive a null.
					if(res.result.matchStartResult.usedGoods != null)
					{
						SharedPVPJoinData.instance.equipedItem = res.result.matchStartResult.usedGoods;
					}

					if(res.result.matchStartResult.buffGoods != null)
					{
						SharedPVPJoinData.instance.buffItem = res.result.matchStartResult.buffGoods;
					}
					
					SharedPVPJoinData.instance.timeFreezeSeconds = res.result.matchStartResult.timeFreezeSeconds;

					switch(SharedPVPJoinData.instance.pvpMode)
					{
						case SharedPVPJoinData.PVPMode.COOPERATION_BOSS :
						{
							// Keeps both singletons' boss stage info in step. If one holds it, it
							// is copied into the other when that one is empty. The server's
							// bossStageInfo is used only when neither holds it.
							if(SharedPVPJoinData.instance.bossStageInfo != null)
							{
								if(SharedIngameData.instance.bossStageInfo == null)
								SharedIngameData.instance.bossStageInfo = SharedPVPJoinData.instance.bossStageInfo;
							}
							else if(SharedIngameData.instance.bossStageInfo != null)
							{
								if(SharedPVPJoinData.instance.bossStageInfo == null)
								{
									SharedPVPJoinData.instance.bossStageInfo = SharedIngameData.instance.bossStageInfo;
								}
							}
							else
							{
								SharedPVPJoinData.instance.bossStageInfo = res.result.matchStartResult.bossStageInfo;
								SharedIngameData.instance.bossStageInfo = res.result.matchStartResult.bossStageInfo;
							}

							break;
						}
						
						default :
							SharedPVPJoinData.instance.pvpPlaymap = res.result.matchStartResult.stagesInfo;
							
							break;
					}
					
					// Clears the socket listener before the scene changes.
					WebSocketClient.instance.SetReceiveMsgListener(null);
					SceneChanger.instance.change(SCENE.PUZZLE);
				}
			}
			else
			{
				
				WindowParam p = new WindowParam();
				p["msg"] = Languages.instance.find("WIFI_ERROR");
				p.aniType =  WindowAniType.THREAD_DROP;
				WindowsManager.instance.ShowMsgDialog(p);
				Debug.LogWarning("Network is Unstable!! : WIFI_ERROR");
			}
		}
		
		/// <summary>
		/// Leaves one second on the wait loop, so the next tick triggers the host's start.
		/// </summary>
		public void btnStartClick()
		{
			_fWaitTime = 1f;
		}
		
		public bool getStartState()
		{
			return _isStart;
		}

		public void		setHeartEffectDepth(int heartEffectDepth)
		{
			_heartEffectDepth = heartEffectDepth;
		}

		public void	waitTimeReset()
		{
			_fWaitTime = MAX_WAIT_TIME;
		}
		public void passStart()
		{
			_fWaitTime = -1;
		}

		/// <summary>
		/// Calls with false can repeat. The first call with true fixes _host and sets
		/// _isWaitTimeStart, which blocks all later calls. Private rooms never start the wait loop.
		/// </summary>
		public void _setHost(bool _isHost)
		{
			if(_isWaitTimeStart == false)
			{
				_host = _isHost;
				_isWaitTimeStart = _isHost;
				if(isPrivateRoom == false)
					StartCoroutine(_waitCount(1));
			}
				
		}
	}
}
