/*
 * Declares an empty class in the AssemblyCSharp namespace.
 */
using UnityEngine;
using Game;

namespace AssemblyCSharp {
	public class VersionViewer {
	}
}
