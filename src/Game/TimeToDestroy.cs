using UnityEngine;

namespace Game
{
	/// <summary>
	/// Removes its game object a set time after it starts; effect objects carry it so that each
	/// spawned copy cleans itself up.
	/// </summary>
	public class TimeToDestroy : MonoBehaviour
	{
		public float fTime = 2.0f;

		void Start()
		{
			Destroy(gameObject, fTime);
		}
	}
}
