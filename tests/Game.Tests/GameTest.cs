using System;
using System.IO;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>
	/// Each test starts from a fresh engine and a fresh server state; the server stand-in runs once
	/// for all tests on a free port of this machine.
	/// </summary>
	public abstract class GameTest
	{
		protected static GameServer.Server server;

		protected GameTest()
		{
			if (server == null)
			{
				server = GameServer.Server.Start(0);
				Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
				Environment.SetEnvironmentVariable("GAME_MATCH_URL", server.MatchUrl);
				string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(data);
				Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
			}
			lock (server.stateLock)
				server.state = new GameServer.State();
			Engine.Reset();
			Engine.errors.Clear();
		}

		/// <summary>
		/// Runs frames until done() holds; false when it never did.
		/// </summary>
		protected static bool Run(Func<bool> done, int maxFrames = 600)
		{
			return Engine.RunUntil(done, maxFrames);
		}
	}
}
