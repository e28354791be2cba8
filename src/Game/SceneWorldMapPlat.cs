/*
 * Scene behaviour whose Awake is empty, so it adds no setup of its own.
 */
using UnityEngine;

namespace Game
{
	public class SceneWorldMapPlat : MonoBehaviour {
		#region 코루틴 인텐션
		public void Awake()
		{
		}
		#endregion
	}
}
