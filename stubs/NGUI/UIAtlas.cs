// Stands in for NGUI's UIAtlas: the atlas that a sprite names. It holds no sprites.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
