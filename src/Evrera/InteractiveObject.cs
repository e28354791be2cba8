using UnityEngine;

namespace Evrera
{
	/// <summary>
	/// Base of the scene objects that take part in touches and collisions.
	/// </summary>
	public class InteractiveObject : MonoObject
	{
	}
}
