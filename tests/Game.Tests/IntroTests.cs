using Game;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public class IntroTests : StoryWorldTest
	{
		public IntroTests(ITestOutputHelper output) : base(output)
		{
		}

		/// <summary>
		/// The start as the host plays it: the intro, the sign-in scene's terms and platform windows
		/// (the platform sign-in refused, then a guest), the story world; a second start goes from
		/// the sign-in straight on.
		/// </summary>
		[Fact]
		public void StartGoesFromTheIntroThroughTheSignInIntoTheStoryWorld()
		{
			Engine.sceneLoader = name =>
			{
				GameObject root = new GameObject(name);
				root.isPlaceholder = true;
				if (name == "LOGIN")
					root.AddComponent<SceneLogin>();
				else if (name == "STORYWORLD")
					root.AddComponent<SceneStoryMode>();
			};
			GameObject intro = new GameObject("INTRO");
			intro.isPlaceholder = true;
			intro.AddComponent<SceneIntro>();

			UITermsOfUse terms = Window<UITermsOfUse>(300);
			Assert.Equal("LOGIN", SceneChanger.currentSceneName);
			Tap(terms, "box_00/checkBox");
			Tap(terms, "box_01/checkBox");
			Tap(terms, "btnOk");
			UISelectPlatform platform = Window<UISelectPlatform>();
			Tap(platform, "Container_0/grid/btn0");
			Engine.RunFrames(30);
			Assert.Equal(platform, WindowsManager.instance.current());
			Assert.Equal(LoginType.NONE, Player.instance.loginType);
			Tap(platform, "Container_0/grid/btn3");
			UserStatusPanel panel = Window<UserStatusPanel>(300);
			Assert.True(Run(() => Label(panel, "coin/txtValue").text == "3000"));
			Assert.Equal(LoginType.GUEST, Player.instance.loginType);
			Assert.True(CharacterInspector.instance.hasSkillMetas());

			LocalCache.instance.reset();
			SceneChanger.instance.change(SCENE.LOGIN, true, false);
			Assert.True(Run(() => SceneChanger.currentSceneName == "STORYWORLD", 300));
			Assert.Null(Find<UITermsOfUse>());
			Dump();
			Assert.Empty(Engine.errors);
		}
	}
}
