// Stands in for the engine's uGUI components: Graphic, Text, Image and Button hold their values; a Button's
// onClick is a UnityEvent that a tap or a test invokes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class UIBehaviour : MonoBehaviour
	{
	}

	public class Graphic : UIBehaviour
	{
	}

	public class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		public string text = "";
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		void OnClick()
		{
			if (isActiveAndEnabled && interactable)
				onClick.Invoke();
		}
	}
}
