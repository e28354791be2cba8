/*
 * Builds the co-op invite window. UIInviteCoop fetches up to MAX_FRIEND game friends, turns each
 * into a BaseModel row for InviteFriendsScrollView, and puts a random row first. A row's invite
 * button reaches _onClickInvite through callFromGridItem, which stores the chosen mid (null for
 * the random row) and uses SharedIngameData to pick the normal or boss path. Both paths leave the
 * websocket session, request a join token, copy it into SharedPVPJoinData and open
 * CooperationWindow; a host on the normal path first posts the stage layout. Closing
 * CooperationWindow clears SharedPVPJoinData.
 */
namespace Game
{
using UnityEngine;
using System;
using System.Collections.Generic;
using Evrera;
using Evrera.Net;
using JsonFx.Json;
using Api;

/// <summary>
/// Scrollview class for the friends list.
/// </summary>
public class InviteFriendsScrollView : EndlessScrollView2
{
	//----------------------------------------
	// Constructor.
	//----------------------------------------
	/// <summary>
	/// Constructor.
	/// </summary>
	public InviteFriendsScrollView() : base()
	{}
	protected override void _onAwake()
	{
		base._onAwake();
		
		// Rows are laid out with padding 61 and 133 units between rows, and each is built as a
		// _GridItem.
		padding			= 61f;
		cellSpaceY		= 133f;
		itemType		= typeof(_GridItem);
	}
	//----------------------------------------
	// Nested - _GridItem.
	//----------------------------------------
	/// <summary>
	/// Nested - _GridItem.
	/// </summary>
	private class _GridItem : GridItemBase2 
	{
		//----------------------------------------
		// Member variable.
		//----------------------------------------
		private UILabel			_txtName;
		private UITexture		_character_0;
		private UITexture		_profilePic;
		private UISprite		_spBG;
		private Color			_originBgColor;
		private ButtonForNGUI	_btnInvite;
		//----------------------------------------
		// Constructor.
		//----------------------------------------
		/// <summary>
		/// Constructor.
		/// </summary>
		public _GridItem() : base()
		{}
		protected override void _onAwake()
		{
			base._onAwake();
			
			_txtName		= Finder.findChild<UILabel>(transform, "txtName");
			_character_0	= Finder.findChild<UITexture>(transform, "character_0");
			_profilePic		= Finder.findChild<UITexture>(transform, "profilePic");
			_spBG			= Finder.findChild<UISprite>(transform, "spBG");
			_btnInvite		= Finder.findChild<ButtonForNGUI>(transform, "btnInvite");
			_btnInvite.onMouseClick	= _onClickEvent;
			
			// The prefab's background colour is cached so that odd rows can return to it after
			// even rows are tinted.
			_originBgColor			= _spBG.color;
		}
		//----------------------------------------
		// Private - Events.
		//----------------------------------------
		private void _onClickEvent(MouseEvent2D evt)
		{
			// While the player's activeStage is 8 or 9, only modelIndex 0 (the random row
			// UIInviteCoop inserts first) may be used; any other row shows the
			// CAN_NOT_INVITE_FRIENDS_AT_TUTORIAL dialog instead.
			if((Player.instance.m.activeStage == 8 || Player.instance.m.activeStage == 9) && 0 < modelIndex)
			{
				WindowParam param 	= new WindowParam();
				param["msg"]		= Languages.instance.find("CAN_NOT_INVITE_FRIENDS_AT_TUTORIAL");
				
				WindowsManager.instance.ShowMsgDialog(param);
				return;
			}
			
			if(callFromGridItem != null)
			{
				// The row's own model is passed to the owner's callback; in UIInviteCoop that
				// callback is _onClickInvite.
				callFromGridItem(param);
				
			}
		}
		//----------------------------------------
		// Protected - implements
		//----------------------------------------
		protected override void _onSetModel()
		{
		}
		public override void display()
		{
			// A row without a model is left as it is.
			if(param == null)
			{
				return;
			}
			_txtName.text					= param["name"].ToString();

			// Rows with a null picUrl, such as the random row, skip picture loading.
			if(param["picUrl"] != null)
			{
				ProfileLoaderManager.instance.load(param["mid"].ToString(),
					param["picUrl"].ToString(),
					_profilePic);
			}

			Vector3 originScale				= _character_0.transform.localScale;

			// Only the first entry of characters is drawn, and a missing or empty array leaves the
			// texture unchanged.
			EnumCharacter[] itemList		= param["characters"] as EnumCharacter[];
			if(itemList != null && 0 < itemList.Length)
			{
				_character_0.mainTexture    	= CharacterInspector.instance.getTexture(itemList[0].ToString());
				_character_0.MakePixelPerfect ();
				_character_0.transform.localScale = originScale;
			}

			//체크를 보내기를 클릭하지 않으면 체크 못보낸다. 체크를 보낸 사람은 체크를 보낼 수 없다.
			enable							= Convert.ToBoolean(param["enableHeartSend"]);

			// Even indices get the tint (1, 235/255, 204/255) ≈ (1, 0.92, 0.80), and odd indices
			// take back the cached colour, so rows alternate; for example, index 0 is tinted and
			// index 1 is not.
			if(modelIndex % 2 == 0)
			{
				_spBG.color					= new Color(1.0f, (float)235/255, (float)204/255);
			}
			else
			{
				_spBG.color					= _originBgColor;
			}
		}
	}
}
}

namespace Game
{
using UnityEngine;
using System;
using System.Collections.Generic;
using Evrera;
using Evrera.Net;
using JsonFx.Json;
using Api;
	
/// <summary>
/// Lobby의 소셜창에서 친구초대할때 나오는 UI
/// </summary>
[AddComponentMenu("Game/UI/Friend/UIInviteCoop")]
public class UIInviteCoop : MonoWindow
{
	// Constants.
	private static readonly int			MAX_FRIEND				= 30;
	//----------------------------------------
	// Member variable.
	//----------------------------------------
	private ButtonForNGUI				_btnClose;
	private InviteFriendsScrollView		_scrollview;
	private GameObject					_empty;
	private UILabel						_txtEmpty;
	/// <summary>
	/// Holds the mid of the last chosen friend, or null for the random row; _showCoopWindow reads
	/// it later to set isPrivateRoom.
	/// </summary>
	private string						_strSelectedMid;
	private List<BaseModel>				_models;
	//----------------------------------------
	// Constructor.
	//----------------------------------------
	/// <summary>
	/// Constructor.
	/// </summary>
	public UIInviteCoop() : base()
	{}
	/// <summary>
	/// Initialize.
	/// </summary>
	public override void init()
	{
		base.init();
		// Child lookups finish before the request, so _scrollview exists when the response
		// arrives.
		_initInstances();
		_reqFriendsList();
	}
	//----------------------------------------
	// Private - Instance Methods.
	//----------------------------------------
	/// <summary>
	/// Request friends list.
	/// </summary>
	private void _reqFriendsList()
	{
		Http http	= new Http();
		// Asks for MAX_FRIEND (30) game friends starting at offset 0.
		http["start"]	= 0;
		http["count"]	= MAX_FRIEND;
		
		http.send("social/friends/game", "get", _onLoadFriendsList);
	}
	/// <summary>
	/// Callback method.
	/// </summary>
	/// <param name="res">Response.</param>
	private void _onLoadFriendsList(Response res)
	{
		// A null gameFriends array only logs a warning, which leaves the list unset and
		// _initialized false.
		if(res.result.gameFriends == null)
		{
			MonoConsole.warnning("404 not found, gameFriends");
			return;
		}
		
		_models						= new List<BaseModel>();
		for(int i=0; i<res.result.gameFriends.Length; i++)
		{
			// 튜토리얼 대전중 친구 initStage에서 15스테이지 이상인 친구만 나온다.
			if((Player.instance.m.activeStage == 8
				|| Player.instance.m.activeStage == 9)
				&& res.result.gameFriends[i].activeStage < 15)
			{
				// While the player's activeStage is 8 or 9, friends below stage 15 are skipped;
				// for example, a friend at 14 is dropped and one at 15 is kept.
				continue;
			}
			
			BaseModel friendModel				= new BaseModel();
			_models.Add(friendModel);
			friendModel["name"]					= res.result.gameFriends[i].displayName;
			friendModel["picUrl"]				= res.result.gameFriends[i].pictureUrl;
			friendModel["mid"]					= res.result.gameFriends[i].mid;
			friendModel["category"]				= "game";
			// Every listed friend is also registered in UserDB.
			UserDB.instance.add(res.result.gameFriends[i]);
		}
		
		//Insert random button item.
		BaseModel randomModel					= new BaseModel();
		randomModel["name"]						= "랜덤 함께하기";
		randomModel["picUrl"]					= null;
		randomModel["mid"]						= null;
		randomModel["category"]					= "game";
		// The random row is inserted at index 0 after the loop, so it is always first and appears
		// even when no friend qualifies.
		_models.Insert(0, randomModel);
		
		_scrollview.setModels(_models);
		_scrollview.display(0);
		// The window counts as initialized only once the list is displayed.
		_initialized							= true;
	}
	/// <summary>
	/// Raises the click invite event.
	/// </summary>
	/// <param name="m">M.</param>
	private void _onClickInvite(BaseModel m)
	{
		//Random coop battle.
		_strSelectedMid		= null;
		
		// The random row has a null mid, so _strSelectedMid stays null and no friend mid is sent
		// with the match request.
		if(m["mid"] != null)
		{
			_strSelectedMid = m["mid"].ToString();
		}
		_enterCoopGame(_strSelectedMid);
	}
	/// <summary>
	/// Set the match data.
	/// </summary>
	/// <param name="matchData">Match data.</param>
	private void _setMatchData(STMatchJoinToken matchData)
	{
		// Copies every join token field into the shared SharedPVPJoinData instance; the host flag
		// copied here picks the branch in _onLoadCooperationMaking.
		SharedPVPJoinData.instance.joinToken.matchKey = matchData.matchKey;
		SharedPVPJoinData.instance.joinToken.uri = matchData.uri;
		SharedPVPJoinData.instance.joinToken.token = matchData.token;
		SharedPVPJoinData.instance.joinToken.key = matchData.key;
		SharedPVPJoinData.instance.joinToken.host = matchData.host;
		SharedPVPJoinData.instance.joinToken.matchType = matchData.matchType;
		SharedPVPJoinData.instance.joinToken.bossCooperation = matchData.bossCooperation;
		SharedPVPJoinData.instance.joinToken.stageNum = matchData.stageNum;
	}
	/// <summary>
	/// Requests the cooperation making.
	/// </summary>
	/// <param name="nUserCount">User count.</param>
	/// <param name="strMid">String mid.</param>
	private void _reqCooperationMaking(int nUserCount, string strMid)
	{
		// The current websocket session is left and its UI hidden before a new match is requested.
		WebSocketClient.instance.sendLeave();
		WebSocketClient.instance.hide();
		
		STCoopMaking coopMaking	= new STCoopMaking();
		// param must hold stageNum as an int and stEquipStateList as a List<STGoodsList>, or these
		// casts throw.
		coopMaking.stageNum		= (int)param["stageNum"];
		coopMaking.mode			= nUserCount;
		coopMaking.seq			= 1;
		coopMaking.usedGoods	= (List<STGoodsList>)param["stEquipStateList"];
		
		// joinMids is set only for a chosen friend; for the random row it keeps its default.
		if(strMid != null)
		{
			coopMaking.joinMids	= strMid;
		}
		
		Http http				= new Http();
		http.addParam(coopMaking);
		http.send("match/cooperationMaking", "get", _onLoadCooperationMaking);
	}
	/// <summary>
	/// Callback method.
	/// </summary>
	/// <param name="res">Response.</param>
	private void _onLoadCooperationMaking(Response res)
	{
		// The stage is recorded as last played only after the match server has answered.
		Player.instance.lastPlayedStageNum	= (int)param["stageNum"];
		
		SharedPVPJoinData.instance.pvpMode	= SharedPVPJoinData.PVPMode.COOPERATION_NORMAL;
		
		STMatchJoinToken matchData			= res.result.matchJoinToken;
		_setMatchData(matchData);
		
		STPlayMap coopStage					= res.result.stageInfo;
		
		// Only the host converts the raw blocks and pairs into puzzle data and posts the
		// serialized one-stage array to match/stage/init; the window then opens only if that post
		// succeeds. A non-host stores the stage as received and opens the window at once.
		if(SharedPVPJoinData.instance.joinToken.host)
		{
			coopStage.convertBlocks				= PuzzleUtility.ConvertRowMapDataToPuzzleData(coopStage.blocks, coopStage.pairs);
			
			STPlayMap[] maps					= { coopStage };
			SharedPVPJoinData.instance.pvpPlaymap	= maps;
			
			// The stage array travels as a JSON string in stageInfos, together with the match key.
			string strStageInfos				= JsonWriter.Serialize(maps);
			STCoopStageInit coopStageInit		= new STCoopStageInit();
			coopStageInit.matchKey				= SharedPVPJoinData.instance.joinToken.matchKey;
			coopStageInit.stageInfos			= strStageInfos;
			
			Http http							= new Http();
			http.addParam(coopStageInit);
			http.send("match/stage/init", "post", _onResponseCoopInitStage);
		}
		else
		{
			STPlayMap[] maps					= { coopStage };
			SharedPVPJoinData.instance.pvpPlaymap	= maps;
			
			_showCoopWindow();
		}
	}
	/// <summary>
	/// Casue coop making boss.
	/// </summary>
	/// <param name="_userCount">User count.</param>
	/// <param name="strMid">String mid.</param>
	private void _cooperationMakingBoss(int _userCount, string strMid)
	{
		// Unlike the normal path, the boss path records the last played stage before the request,
		// and the stage number it sends comes from bossStageInfo rather than from param.
		Player.instance.lastPlayedStageNum	= (int)param["stageNum"];
		
		WebSocketClient.instance.sendLeave();
		WebSocketClient.instance.hide();
		
		Http http						= new Http();
		
		STBossCooper bossCoper			= new STBossCooper();
		bossCoper.stageNum				= SharedIngameData.instance.bossStageInfo.stageNum;
		bossCoper.mode					= _userCount;
		bossCoper.seq					= 1;
		bossCoper.joinMids				= strMid;
		bossCoper.usedGoods				= (List<STGoodsList>)param["stEquipStateList"];
		// Boss matches are always requested at EASY difficulty.
		bossCoper.difficulty			= "EASY";
		
		http.addParam(bossCoper);
		
		http.send("match/matchMaking", "get", _onLoadCooperationMakingBoss);
	}
	/// <summary>
	/// Callback method.
	/// </summary>
	/// <param name="res">Response.</param>
	private void _onLoadCooperationMakingBoss(Response res)
	{
		// The boss path has no stage upload, so the window opens as soon as the token is stored.
		SharedPVPJoinData.instance.pvpMode	= SharedPVPJoinData.PVPMode.COOPERATION_BOSS; 
		
		STMatchJoinToken matchData			= res.result.matchJoinToken;
		
		_setMatchData(matchData);
		
		_showCoopWindow();
	}
	/// <summary>
	/// Callback member.
	/// </summary>
	/// <param name="res">Response.</param>
	private void _onResponseCoopInitStage(Response res)
	{
		// A non-200 code and a 200 whose msg is not SUCCESS both clear SharedPVPJoinData and leave
		// CooperationWindow unopened.
		if(res.code == 200)
		{
			if(res.msg == "SUCCESS")
			{
				_showCoopWindow();
			}
			else
			{
				SharedPVPJoinData.instance.clear();
			}
		}
		else
		{
			SharedPVPJoinData.instance.clear();
		}
	}
	private void _enterCoopGame(string strMid)
	{
		// A non-null playmap selects the normal path, and bossStageInfo is checked only when
		// playmap is null; if both are null the click does nothing.
		if(SharedIngameData.instance.playmap != null)
		{
			if(!SharedIngameData.instance.playmap.matchStage)
			{
				SharedIngameData.instance.gameType	= COOPCHECK.COOP;
				
				SharedPVPJoinData.instance.pvpMode	= SharedPVPJoinData.PVPMode.COOPERATION_NORMAL;
				
				//Set player scene.
				if(SceneChanger.currentSceneName == SCENE.STORYWORLD.ToString())
				{
					// scene is set only when the current scene is STORYWORLD; otherwise it keeps
					// its previous value.
					SharedIngameData.instance.scene	= SCENE.STORYWORLD;
				}
				
				// Both paths pass 2 as the user count.
				_reqCooperationMaking(2, strMid);
			}
			else
			{ 
				// A playmap with matchStage set only logs a warning, and no match is requested.
				Debug.LogWarning("Don't Come Here !!!!!!!!!! Wrong Logic!!!!!!!");
			}
		}
		else if(SharedIngameData.instance.bossStageInfo != null)
		{
			SharedIngameData.instance.gameType	= COOPCHECK.COOP;
			
			SharedPVPJoinData.instance.pvpMode	= SharedPVPJoinData.PVPMode.COOPERATION_BOSS;
			
			//Set player scene.
			if(SceneChanger.currentSceneName == SCENE.STORYWORLD.ToString())
			{
				SharedIngameData.instance.scene	= SCENE.STORYWORLD;
			}
			
			_cooperationMakingBoss(2, strMid);
		}
	}
	private void _showCoopWindow()
	{
		WindowParam winParam		= new WindowParam();
		// Closing the room window clears the shared join data, so a later invite starts from an
		// empty token.
		winParam.onClose			= (BaseModel m)=>
		{
			SharedPVPJoinData.instance.clear();
		};
		winParam.aniType			= WindowAniType.THREAD_DROP;
		// With autoCloseViaCancelKey off, the cancel key does not close the room window.
		winParam.autoCloseViaCancelKey	= false;
		
		// A chosen friend makes the room private, and the random row makes it public.
		if(_strSelectedMid == null)
		{
			winParam["isPrivateRoom"]	= false;
		}
		else
		{
			winParam["isPrivateRoom"]	= true;
		}
		WindowsManager.instance.show<CooperationWindow>("ui/ui_roomCooperationWindow", winParam, true, true);
	}
	/// <summary>
	/// Initialize instances.
	/// </summary>
	private void _initInstances()
	{
		_btnClose					= Finder.findChild<ButtonForNGUI>(transform, "btnClose");
		// The close button uses the general mouse-event hook, so _onMouseEvent has to filter for
		// clicks on it.
		_btnClose.onMouseEvent		= _onMouseEvent;
		
		_empty						= Finder.findChild(transform, "scrollview/empty").gameObject;
		_empty.SetActive(false);
		
		_scrollview					= Finder.findChild<InviteFriendsScrollView>(transform, "scrollview");
		_scrollview.itemOrigin		= Finder.findChild(transform, "scrollview/grid/itemOrigin");
		// The template row is hidden, and its transform serves the scroll view as itemOrigin.
		_scrollview.itemOrigin.gameObject.SetActive(false);
		_scrollview.callFromGridItem	= _onClickInvite;
		_scrollview.empty				= _empty;
		
		_txtEmpty						= Finder.findChild<UILabel>(transform, "scrollview/empty/txt");
	}
	/// <summary>
	/// Raises the mouse event event.
	/// </summary>
	/// <param name="evt">Evt.</param>
	private void _onMouseEvent(MouseEvent2D evt)
	{
		// Only MOUSE_CLICK events whose target is the close button hide the window; every other
		// event is ignored.
		if(evt.type != TouchState.MOUSE_CLICK)
		{
			return;
		}
		if(evt.target == _btnClose)
		{
			hide();
		}
	}
}}
