namespace Evrera {
	/// <summary>
	/// A press, release or click on a UI button: target is the button, also as MouseEvent's target.
	/// </summary>
	public class MouseEvent2D : MouseEvent {
		public new ButtonForNGUI target {
			get { return base.target as ButtonForNGUI; }
			set { base.target = value; }
		}
	}
}
