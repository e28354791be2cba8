/*
 * On wake, instantiates the 3D world map prefab, adds a WorldMap3D component and resets its
 * transform. It also renames the instance worldmap3d, replacing Unity's default clone name.
 */
using UnityEngine;

namespace Game
{
	public class SceneWorldMap3D : MonoBehaviour {

		#region 코루틴 인텐션
		public void Awake()
		{
			GameObject go = AssetBundleManager.instance.loadFromFile<GameObject>("worldmap/worldmap3d");
			WorldMap3D map = GameObject.Instantiate(go).AddComponent<WorldMap3D>();
			map.transform.localScale = Vector3.one;
			map.transform.localPosition = Vector3.zero;
			map.name = "worldmap3d";
		}
		#endregion
	}
}
