using UnityEngine;

namespace Game
{
	/// <summary>
	/// Colour laid over the sky of the belt-scrolled world map; the art carries it.
	/// </summary>
	public class TintColor : MonoBehaviour
	{
	}
}
