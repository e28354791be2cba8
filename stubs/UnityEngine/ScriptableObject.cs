// Stands in for the engine's ScriptableObject: the base of data assets.
namespace UnityEngine
{
	public class ScriptableObject : Object
	{
	}
}
