/*
 * Base top bar that owns the pause button. The `Enable` setter calls the virtual
 * `changeEnableState` only when the value changes, so subclasses can toggle extra controls. A
 * pause click dispatches "pause" only while tiles remain, the bar is enabled and the board is
 * unlocked. `ShowPauseMenu` goes through the same checks.
 */
using UnityEngine;

namespace Game
{
	public class PuzzleTopBaseUI : MonoDispatchObject
	{
		protected bool m_enable;
		private Evrera.ButtonForNGUI m_buttonPause;

		/*
		 * Public Methods
		*/
		public bool Enable
		{
			get
			{
				return m_enable;
			}

			set
			{
				if(m_enable.Equals(value) == false)
				{
					m_enable = value;
					changeEnableState();
				}
			}
		}
		
		public virtual void Initialize() {}
		
		public void ShowPauseMenu()
		{
			onClickPause(null);
		}

		
		/*
		 * Protected Methods
		*/
		protected override void _onAwake()
		{
			base._onAwake();
			
			initializePauseButton();			
			// Set after the button lookup. The button's own enable state is not changed here.
			m_enable = false;
		}
		
		protected virtual void initializePauseButton()
		{
			m_buttonPause = Finder.findChild<Evrera.ButtonForNGUI>(transform, "spPauseButton");
			m_buttonPause.onMouseClick = onClickPause;
		}
		
		protected virtual void changeEnableState()
		{
			m_buttonPause.enable = m_enable;
		}
		
		/*
		 * Private Methods
		 */
		private void onClickPause( Evrera.MouseEvent2D _event )
		{
			// When no tiles remain, pause requests are ignored even if the bar is enabled.
			if(SingletonMonoDispatchObject<ScenePuzzle>.Instance.GetRemainTilesCount() == 0)
			{
				return;
			}


			if(m_enable)
			{
				// A locked board blocks the pause and only logs the attempt.
				if(SingletonMonoDispatchObject<BoardManager>.Instance.BoardLock != true)
				{
					DispatchEvent( new BaseEvent("pause", this) );
				}
                else
	                Debug.Log("!!!!!!!!!!! onClickPause  BoardManager.Instance.BoardLock == true");
			}
		}
	}
}
