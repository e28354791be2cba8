namespace Game
{
	/// <summary>
	/// What every spine animation's events do before the screen's own handler: an event named
	/// after a sound effect ("se_…") plays it.
	/// </summary>
	public static class SpineUtils
	{
		public static void preEventHandler( Spine.TrackEntry trackEntry, Spine.Event e )
		{
			if ( null == e || null == e.Data ) {
				return;
			}

			string name = e.Data.Name;
			if ( !string.IsNullOrEmpty( name ) && name.StartsWith( "se_" ) ) {
				SoundManager.instance.play( name );
			}
		}
	}
}
