using UnityEngine;

/// <summary>
/// Component singleton: Instance makes it on an object of its own the first time it is asked for,
/// kept across scene changes.
/// </summary>
public class BaseSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance = null;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("@" + typeof(T).Name);
				_instance = go.AddComponent<T>();
				DontDestroyOnLoad(go);
			}
			return _instance;
		}
	}
}
