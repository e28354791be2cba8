// Stands in for the platform SDK's example base component (SelleDor.Unity.Example.PPExampleBase).
using UnityEngine;

namespace SelleDor.Unity.Example {
	public class PPExampleBase : MonoBehaviour {
	}
}
