using Game;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public class IntroTests : GameTest
	{
		[Fact]
		public void IntroEndsByChangingTheSceneToLogin()
		{
			string loaded = null;
			Engine.sceneLoader = name => loaded = name;
			GameObject root = new GameObject("INTRO");
			root.isPlaceholder = true;
			root.AddComponent<SceneIntro>();

			Assert.True(Engine.RunUntil(() => loaded != null, 300));
			Assert.Equal("LOGIN", loaded);
			Assert.Equal("LOGIN", SceneChanger.currentSceneName);
		}
	}
}
