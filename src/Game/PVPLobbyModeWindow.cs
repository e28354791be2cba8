/*
 * Shows the PVP mode menu. Buttons Body/MenuBox_0 to _3 map by index onto E_PVPMODE. A click
 * records the chosen mode and, for 1-on-1 or private, sends a GET match-making request with
 * difficulty EASY.
 */
using UnityEngine;

namespace Game
{
	public class PVPLobbyModeWindow : Evrera.MonoObject
	{
		private enum E_PVPMODE
		{
			_1ON1 = 0,
			_DUEL,
			_TEAM,
			_PRIVATE,
			_END
		}
	
		private E_PVPMODE menuState;
		private Evrera.ButtonForNGUI[] _btnMode;
		
		/// <summary>
		/// Must not exceed the four modes before _END, since the button index is cast directly to
		/// E_PVPMODE.
		/// </summary>
		private int _modeCount = 4;
		protected override void _onAwake()
		{
			base._onAwake();
			_initInstances();
		}
		
		private void _initInstances()
		{
			_btnMode = new Evrera.ButtonForNGUI[_modeCount];
			for(int i = 0; i < _btnMode.Length; ++i)
			{
				_btnMode[i] = Finder.findChild<Evrera.ButtonForNGUI>(transform, "Body/MenuBox_" + i.ToString());
				_btnMode[i].onMouseClick = _onClickStart;
			}
		}
		
		public void show()
		{
		
		}
		
		private void _onClickStart(Evrera.MouseEvent2D evt)
		{
			for(int i = 0; i < _btnMode.Length; ++i)
			{
				// A target that matches no button leaves menuState at its previous value, and
				// _reqMatch then uses that value.
				if(evt.target.Equals(_btnMode[i]))
				{
					menuState = (E_PVPMODE)i;
					break;
				}
			}
			_reqMatch();
		}
		
		private void _reqMatch()
		{
			// Duel and team selections send no request.
			if(menuState == E_PVPMODE._1ON1 || menuState == E_PVPMODE._PRIVATE)
			{
				// 모드, 난이도 설정
				int mode = E_PVPMODE._1ON1 == menuState ? 1 : 4; // MODE_1VS1 ,MODE_PRIVATE
				string difficulty = "EASY";
				
				Evrera.Net.Http http = new Evrera.Net.Http();
				http.addParam(new Api.STPvpMatch() { difficulty = difficulty, mode = mode });
				http.send("match/matchMaking", "get", _onResponseMatch);
			}
			else
			{
				
			}
		}

		
		private void _onResponseMatch(Api.Response res)
		{
            
        }
	}
}
