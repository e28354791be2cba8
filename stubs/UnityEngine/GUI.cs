// Stands in for the engine's immediate-mode GUI: nothing is drawn; text fields give back their text and the
// clipboard is a string kept in memory.
using System;

namespace UnityEngine
{
	public class GUIStyle
	{
		public GUIStyle()
		{
		}
	}

	public static class GUI
	{
		public static string TextField(Rect position, string text) { return text; }
	}

	public static class GUIUtility
	{
		public static string systemCopyBuffer = "";
	}
}
