/*
 * Sets up the PVP lobby window: init finds the close button and the mode sub-window, then marks
 * the window initialized. Closing clears the character inspector's save-exit callback and switches
 * to the story world scene.
 */
using UnityEngine;

namespace Game
{
	public class PVPLobbyWindow : Evrera.MonoWindow
	{
		private Evrera.ButtonForNGUI _btnClose;
		private PVPLobbyModeWindow _modeWindow;
		
		
		
		public override void init()
		{
			base.init();
			_initInstances();
			
			_show();
		}
		
		private void _initInstances()
		{
			_btnClose = Finder.findChild<Evrera.ButtonForNGUI>(transform, "Container_0/BtnClose");
			_btnClose.onMouseClick = _onClickClose;
			
			_modeWindow = Finder.findChild<PVPLobbyModeWindow>(transform, "Container_0/Daily");
			
			_localize();
		}
		
		private void _localize()
		{
		}
		
		private void _show()
		{
			_initialized = true;
		}
		
		private void _onClickClose(Evrera.MouseEvent2D evt)
		{
			CharacterInspector.instance.onClickSaveExit = null;
			SceneChanger.instance.change(SCENE.STORYWORLD, true, false);
		}
	}
}
