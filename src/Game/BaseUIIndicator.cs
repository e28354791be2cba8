using UnityEngine;

namespace Game
{
	/// <summary>
	/// Base of the in-game indicators that UIIndicatorController finds under itself. Show
	/// dispatches "show" once the indicator has played, and Hide dispatches "hide"; subclasses
	/// call the base once their own effect ends.
	/// </summary>
	public class BaseUIIndicator : MonoDispatchObject, IUIIndicator
	{
		public virtual void Show()
		{
			DispatchEvent(new BaseEvent("show", this));
		}

		public virtual void Hide()
		{
			DispatchEvent(new BaseEvent("hide", this));
		}
	}
}
