// Stands in for NGUI's UICenterOnChild: centres a scroll view on its nearest child after a drag; nothing drags here.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
}
