using UnityEngine;

namespace Game {
	/// <summary>
	/// The game's fixed settings: the reference screen size and where the game's server is.
	/// </summary>
	public static class GameConfig {
		/// <summary>
		/// The reference resolution that the UI is laid out for.
		/// </summary>
		public static Vector2 screeSize = new Vector2( 1080f, 1920f );

		/// <summary>
		/// The platform the game runs on. The device bridges answer only on their own platform;
		/// here there is no device, as in the editor.
		/// </summary>
		public static OSType os = OSType.EDITOR;

		public static class OS {
			public const OSType ANDROID = OSType.ANDROID;
		}

		public static PhaseType phase = PhaseType.RELEASE;

		/// <summary>
		/// The story map: each world is one background of worldWidth × worldHeight holding 15
		/// stages, worldBgBufferNums backgrounds are laid out at a time, and worldHeadNum is the
		/// world of the first of them.
		/// </summary>
		public static int worldHeadNum = 0;
		public static float worldWidth = 15f;
		public static float worldHeight = 20f;
		public static int worldBgBufferNums = 3;

		/// <summary>
		/// The worlds open to the player, set from the stages the server makes available.
		/// </summary>
		public static int maxWorldNums = 10;

		public static int showMaxWorldNums = 10;

		public static bool showClouds = true;

		/// <summary>
		/// Stage icons from this stage on are the ones past the last open world.
		/// </summary>
		public static int endStageIconNum {
			get { return maxWorldNums * 15 + 1; }
		}

		/// <summary>
		/// Seconds an actor takes to jump to the next stage icon.
		/// </summary>
		public static float worldMapActorJumpDelay = 1f;

		public static bool isShowRecommenderCode = true;

		/// <summary>
		/// The coins that entering a competition needs, and how many players it takes.
		/// </summary>
		public static int competitonCoin = 1000;
		public static int competitionUserLimit = 50;

		/// <summary>
		/// The game server's base address, from the setting GAME_SERVER_URL.
		/// </summary>
		public static string serverUrl {
			get {
				string url = System.Environment.GetEnvironmentVariable( "GAME_SERVER_URL" );
				return string.IsNullOrEmpty( url ) ? "http://127.0.0.1:8090/" : url;
			}
		}

		/// <summary>
		/// The more-games list's address (the platform's cross-promotion service), from the setting
		/// GAME_MORE_GAMES_URL; without it, that path on the game server.
		/// </summary>
		public static string moreGamesUrl {
			get {
				string url = System.Environment.GetEnvironmentVariable( "GAME_MORE_GAMES_URL" );
				return string.IsNullOrEmpty( url ) ? serverUrl.TrimEnd( '/' ) + "/:more_Web/index?" : url;
			}
		}

		/// <summary>
		/// The match server's address, from the setting GAME_MATCH_URL; without it, the socket /match
		/// of the game server.
		/// </summary>
		public static string matchUrl {
			get {
				string url = System.Environment.GetEnvironmentVariable( "GAME_MATCH_URL" );
				if ( !string.IsNullOrEmpty( url ) ) {
					return url;
				}
				System.UriBuilder match = new System.UriBuilder( serverUrl );
				match.Scheme = "https" == match.Scheme ? "wss" : "ws";
				match.Path = match.Path.TrimEnd( '/' ) + "/match";
				return match.Uri.ToString( );
			}
		}
	}
}
