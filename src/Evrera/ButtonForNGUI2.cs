namespace Evrera {
	/// <summary>
	/// A stage button of the story menu's stage row: the stage it starts, whether it is locked, and
	/// how far its actor stands from the row's start.
	/// </summary>
	public class ButtonForNGUI2 : ButtonForNGUI {
		public int stageIndex;
		public bool stageLock;
		public float startPosLength;
	}
}
