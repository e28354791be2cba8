// Stands in for NGUI's TypewriterEffect: reveals a label's text a letter at a time. Here the label's text shows
// whole at once, so starting it over changes nothing.
using UnityEngine;

public class TypewriterEffect : MonoBehaviour
{
	public void ResetToBeginning()
	{
	}
}
