using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>
	/// Each test starts as the program does: a fresh engine, the game's statics as they are at start,
	/// no saved data, and a fresh server state; the server stand-in runs once for all tests on a free
	/// port of this machine.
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
			// The replies that the last test's requests still wait for arrive in its own world.
			Engine.RunFrames(3);
			lock (server.stateLock)
				server.state = new GameServer.State();
			Engine.Reset();
			Engine.errors.Clear();
			ResetGameStatics();
			foreach (string file in Directory.GetFiles(Application.persistentDataPath))
				File.Delete(file);
		}

		static List<KeyValuePair<FieldInfo, object>> startStatics;

		/// <summary>
		/// Puts every static field of the game's classes back as it was when the first test began:
		/// collections and the game's own objects are made anew, engine objects are dropped.
		/// </summary>
		static void ResetGameStatics()
		{
			const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			if (startStatics == null)
			{
				startStatics = new List<KeyValuePair<FieldInfo, object>>();
				foreach (Type type in typeof(SCENE).Assembly.GetTypes())
				{
					if (type.ContainsGenericParameters)
						continue;
					RuntimeHelpers.RunClassConstructor(type.TypeHandle);
					foreach (FieldInfo field in type.GetFields(flags))
					{
						if (!field.IsLiteral && !field.IsInitOnly)
							startStatics.Add(new KeyValuePair<FieldInfo, object>(field, Fresh(field.GetValue(null))));
					}
				}
			}
			foreach (KeyValuePair<FieldInfo, object> start in startStatics)
				start.Key.SetValue(null, Fresh(start.Value));
		}

		static object Fresh(object value)
		{
			if (value == null || value is string || value.GetType().IsValueType || value is Delegate)
				return value;
			if (value is UnityEngine.Object)
				return null;
			if (value is Array)
				return ((Array)value).Clone();
			if (value is ICollection)
			{
				ConstructorInfo copy = value.GetType().GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsInstanceOfType(value));
				if (copy != null)
					return copy.Invoke(new[] { value });
			}
			if (value.GetType().Assembly == typeof(SCENE).Assembly && value.GetType().GetConstructor(Type.EmptyTypes) != null)
				return Activator.CreateInstance(value.GetType());
			return value;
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
