/*
 * Turns the Escape key, which is also Android's back button in Unity, into a back action. A lazily
 * created singleton that survives scene loads polls for Escape release each frame. It either hides
 * the current window or, when WindowsManager.next(true) returns null, runs a scene-specific action
 * such as leaving the scene or asking to quit.
 */
using UnityEngine;


using Game;

namespace Evrera {
	/// <summary>
	/// Device input manager.
	/// responsible containered device input event by this device.
	/// belong to the singleton this class instance.
	/// </summary>
	public class DeviceInputManager : MonoBehaviour {
		private static DeviceInputManager _instance;

		bool _enable = true;
		bool _enableAskQuit = true;

		public static DeviceInputManager instance {
			get {
				if ( null == _instance ) {
					// Creates a GameObject named "@DeviceInputManager" on first access and keeps
					// it across scene loads.
					_instance = new GameObject( "@" + typeof( DeviceInputManager ).Name ).AddComponent< DeviceInputManager >( );
					DontDestroyOnLoad( _instance.gameObject );
				}

				return _instance;
			}
		}

		public bool enable { set { _enable = value; } }
		public bool enableAskQuit { set { _enableAskQuit = value; } }

		// Update is called once per frame.
		public void Update( ) {
			if ( false == _enable ) {
				return;
			}
			
			if ( Input.GetKeyUp( KeyCode.Escape ) ) { // 27. Escape.
				_onClickCancel( );
			}
		}

		private void _onClickCancel( ) {
			// Escape is ignored during mini loading, in the loading and login scenes, and while
			// any tutorial step plays.
			if ( PreLoader.instance.isMiniLoading( ) || SceneChanger.currentSceneName == SCENE.LOADING.ToString() ||  SceneChanger.currentSceneName == SCENE.LOGIN.ToString() || TutorialManager.instance.GetCurrentPlayingTutorial() != TutorialStep.NONE )
				return;

			if ( null == WindowsManager.instance.next( true ) ) {
				// With enableAskQuit off, the story world does nothing, since no later branch
				// matches it. Battle, everyday and league return to the story world, the quest
				// world goes to everyday, and the puzzle opens its pause menu.
				if ( _enableAskQuit && SceneChanger.currentSceneName == SCENE.STORYWORLD.ToString( ) ) {
					_askQuit( );
				}
				else if ( SceneChanger.currentSceneName == SCENE.BATTLEWORLD.ToString( ) ) {
					SceneChanger.instance.change( SCENE.STORYWORLD , true, false );
				}
				else if ( SceneChanger.currentSceneName == SCENE.QUESTWORLD.ToString( ) ) {
					SceneChanger.instance.change( SCENE.EVERYDAY , true);
				}
				else if ( SceneChanger.currentSceneName == SCENE.PUZZLE.ToString( ) )
				{
					SingletonMonoDispatchObject<ScenePuzzle>.Instance.GetPuzzleUI().ShowPauseMenu();
				}
		        else if ( SceneChanger.currentSceneName == SCENE.EVERYDAY.ToString() )
		        {
		            SceneChanger.instance.change( SCENE.STORYWORLD , true , false );
		        }
				else if( SceneChanger.currentSceneName == SCENE.LEAGUE.ToString() )
				{
					SceneChanger.instance.change( SCENE.STORYWORLD , true , false );
				}
				return;
			}

			// A window whose param is null is hidden outright; otherwise it closes only if its
			// param allows closing via the cancel key.
			if ( null != WindowsManager.instance.current() && null == WindowsManager.instance.current().param ) {
				//means system err is occured.
				WindowsManager.instance.hide( );
			}
			else if ( null != WindowsManager.instance.current() && WindowsManager.instance.current().param.enableCloseViaCancelKey ) {
				WindowsManager.instance.hide( );
			}
		}

		private void _askQuit( ) {
			// The dialogue prefab folder depends on the version fields: nVersion up to 1 together
			// with fVersion up to 2.9 uses ui, any other pair uses basic.
			WindowParam p = new WindowParam( );
			p["msg"] = Languages.instance.find( "ASK_QUIT" );

			if ( AppInfo.instance.nVersion <= 1 && AppInfo.instance.fVersion <= 2.9 ) // 구글이 1.2.9 버전을 1.3으로 설정했는데
				WindowsManager.instance.dialogue<DialogueApplicationQuit>( "ui/ui_dialogue2ButtonWindow" , p );
			else
				WindowsManager.instance.dialogue<DialogueApplicationQuit>( "basic/ui_dialogue2ButtonWindow" , p );
			// basic/ui_dialogue2ButtonWindow , ui/ui_dialogue2ButtonWindow timing에 basic이 준비되지 않은 경우 강제 적용한 코드
			// 안드로이드 vs iOS 호환성을깨어 에셋 폴더가 달라질 수 있어 예외처리 함.
		}
	}
}
