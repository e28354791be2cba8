using UnityEngine;

namespace Game
{
	/// <summary>
	/// Parts of the game that every scene shares.
	/// </summary>
	public class GameSystem
	{
		private static GameSystem _instance;

		public static GameSystem instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new GameSystem();
				}
				return _instance;
			}
		}

		public LocalizeAtlas localizeAtlas = new LocalizeAtlas();
	}

	/// <summary>
	/// The atlas of images that carry text, one per language ("localize_" and the language name).
	/// Sprites drawn from a localize atlas are moved to the atlas of the selected language.
	/// </summary>
	public class LocalizeAtlas
	{
		const string ATLAS_PREFIX = "localize";

		private UIAtlas _atlas;
		private string _language;

		/// <summary>
		/// Loads the atlas of the selected language.
		/// </summary>
		public void ReloadMaterial()
		{
			_language = Languages.instance.language.ToString();
			GameObject prefab = AssetBundleManager.instance.loadFromFile<GameObject>("atlas/" + ATLAS_PREFIX + "_" + _language);
			_atlas = (prefab == null) ? null : prefab.GetComponent<UIAtlas>();
		}

		/// <summary>
		/// Puts the selected language's atlas on every sprite of the scene that shows a localize
		/// atlas. The atlas is loaded first when the language changed since the last load.
		/// </summary>
		public void ApplyLocalize()
		{
			if (_atlas == null || _language != Languages.instance.language.ToString())
			{
				ReloadMaterial();
			}
			if (_atlas == null)
			{
				return;
			}

			foreach (UISprite sprite in Object.FindObjectsOfType<UISprite>())
			{
				if (sprite.atlas != null && sprite.atlas != _atlas && sprite.atlas.name.StartsWith(ATLAS_PREFIX))
				{
					sprite.atlas = _atlas;
				}
			}
		}
	}
}
