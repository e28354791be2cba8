// Stands in for TextMeshPro's TMPro.TextMeshPro: a text in the 3D world. It holds its text and draws nothing.
using UnityEngine;

namespace TMPro
{
	public class TextMeshPro : MonoBehaviour
	{
		string m_text = "";

		public string text
		{
			get { return m_text; }
			set { m_text = value ?? ""; }
		}
	}
}
