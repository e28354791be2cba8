using Evrera;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The tests of the windows that read the player as the sign-in left it (the shops), with paths
	/// under a window that are never a placeholder.
	/// </summary>
	public abstract class SignedInTest : GameTest
	{
		/// <summary>
		/// The state after sign-in: Player filled from a first reply of the server, as the shops'
		/// windows read it when they open.
		/// </summary>
		protected SignedInTest()
		{
			bool done = false;
			new Evrera.Net.Http().send("character/meta", "get", res => done = true);
			Assert.True(Run(() => done));
		}

		/// <summary>
		/// The object at the path under the window, or null: unlike Finder and Transform.Find, never a placeholder.
		/// </summary>
		protected static Transform At(Component window, string path)
		{
			Transform t = window.transform;
			foreach (string name in path.Split('/'))
			{
				Transform next = null;
				for (int i = 0; i < t.childCount && next == null; i++)
					if (t.GetChild(i).name == name)
						next = t.GetChild(i);
				if (next == null)
					return null;
				t = next;
			}
			return t;
		}

		/// <summary>
		/// The text of the label at the path under the window, or null when there is none there.
		/// </summary>
		protected static string Text(Component window, string path)
		{
			Transform t = At(window, path);
			return t == null ? null : t.GetComponent<UILabel>().text;
		}

		protected static void Tap(Component window, string path)
		{
			Transform t = At(window, path);
			Assert.True(t != null, path);
			UICamera.Tap(t.gameObject);
		}

		/// <summary>
		/// Answers the open question dialog with its OK button.
		/// </summary>
		protected static void Confirm()
		{
			Assert.True(Run(() => Find<Dialogue2ButtonWindow>() != null, 60));
			Tap(Find<Dialogue2ButtonWindow>(), "btnOK");
		}
	}
}
