/*
 * Pools instances of asset prefabs in one dictionary keyed by asset path and key together. pull
 * first drops destroyed entries, then reactivates and returns the first inactive instance;
 * otherwise it loads the prefab, instantiates it, adds it to the pool and returns it. An instance
 * goes back to the pool by being deactivated.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// Reward markers of the story map, one pool per prefab and goods: pull hands out a marker
	/// that is not on screen, or makes one from the prefab.
	/// </summary>
	public class ItemRewardPool
	{
		private static ItemRewardPool _instance = null;

		public static ItemRewardPool instance
		{
			get
			{
				if ( null == _instance )
				{
					_instance = new ItemRewardPool( );
				}
				return _instance;
			}
		}

		private Dictionary<string, List<GameObject>> _pools = new Dictionary<string, List<GameObject>>( );

		public T pull<T>( string strAssetPath, string strKey ) where T : Component
		{
			// Asset path "ui/reward" with key "IT1" gives the pool "ui/reward/IT1".
			string poolKey = strAssetPath + "/" + strKey;
			List<GameObject> pool;
			if ( !_pools.TryGetValue( poolKey, out pool ) )
			{
				pool = new List<GameObject>( );
				_pools[ poolKey ] = pool;
			}

			// Destroyed Unity objects compare equal to null; removing them stops the loop calling
			// activeSelf on a dead object.
			pool.RemoveAll( go => null == go );
			for ( int i = 0; i < pool.Count; ++i )
			{
				if ( !pool[ i ].activeSelf )
				{
					pool[ i ].SetActive( true );
					return _component<T>( pool[ i ] );
				}
			}

			GameObject asset = AssetBundleManager.instance.loadFromFile<GameObject>( strAssetPath );
			// A missing prefab returns null and adds nothing to the pool.
			if ( null == asset )
			{
				MonoConsole.warnning( "404 not found", strAssetPath );
				return null;
			}

			GameObject item = Object.Instantiate( asset ) as GameObject;
			item.SetActive( true );
			pool.Add( item );
			return _component<T>( item );
		}

		/// <summary>
		/// When the instance lacks the component, it is added, so an instance never yields null.
		/// </summary>
		private static T _component<T>( GameObject go ) where T : Component
		{
			T component = go.GetComponent<T>( );
			if ( null == component )
			{
				component = go.AddComponent<T>( );
			}
			return component;
		}
	}
}
