using System.Linq;
using Evrera;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	/// <summary>
	/// The tests that play from the story world: labels and taps by a path under a component, a tap
	/// waiting until the game takes touches again, and waiting for a window to open.
	/// </summary>
	public abstract class StoryWorldTest : GameTest
	{
		protected StoryWorldTest(ITestOutputHelper output) : base(output)
		{
		}

		protected static UILabel Label(Component under, string path)
		{
			Transform t = under.transform.Find(path);
			return t == null ? null : t.GetComponents<UILabel>().FirstOrDefault();
		}

		protected static void Tap(Component under, string path)
		{
			Transform t = under.transform.Find(path);
			Assert.NotNull(t);
			Assert.True(Run(() => TouchConfig.enable && !PreLoader.instance.isMiniLoading()), "touch stays off");
			UICamera.Tap(t.gameObject);
			Engine.RunFrames(1);
		}

		protected static T Window<T>(int maxFrames = 120) where T : Component
		{
			T w = null;
			Assert.True(Run(() => (w = Find<T>()) != null, maxFrames), typeof(T).Name + " did not open");
			return w;
		}
	}
}
