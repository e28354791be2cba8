using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void DelayedDelegateParameters( DelegateParameters param );

public delegate void DelayedDelegateVector3( Vector3 vec );

/// <summary>
/// Calls a delegate with its parameter after a delay in game seconds. The waits are counted by a
/// runner object of the scene, so they stop with the game's time and go away with the scene.
/// </summary>
public static class DelayedDelegates {
	private class Item {
		public Delegate key;
		public Action call;
		public float delay;
	}

	private class Runner : MonoBehaviour {
		public List<Item> items = new List<Item>( );
		private float _time;

		/// <summary>
		/// An entry runs on the first frame whose elapsed time since it was added reaches its
		/// delay; entries added while calling wait for the next frame.
		/// </summary>
		public void Update( ) {
			_time += Time.deltaTime;

			List<Item> due = null;
			for ( int i = 0 ; i < items.Count ; ) {
				if ( items[ i ].delay <= _time ) {
					if ( null == due ) {
						due = new List<Item>( );
					}
					due.Add( items[ i ] );
					items.RemoveAt( i );
				}
				else {
					i++;
				}
			}

			if ( null == due ) {
				return;
			}

			for ( int i = 0 ; i < due.Count ; i++ ) {
				due[ i ].call( );
			}
		}

		public void add( Delegate key , Action call , float delay ) {
			Item item = new Item( );
			item.key = key;
			item.call = call;
			item.delay = _time + delay;
			items.Add( item );
		}
	}

	private static Runner _runner;

	private static Runner runner {
		get {
			if ( null == _runner ) {
				_runner = new GameObject( "@" + typeof( DelayedDelegates ).Name ).AddComponent<Runner>( );
			}
			return _runner;
		}
	}

	public static void Add( DelayedDelegateParameters d , DelegateParameters param , float delay ) {
		runner.add( d , delegate { d( param ); } , delay );
	}

	public static void Add( DelayedDelegateVector3 d , Vector3 vec , float delay ) {
		runner.add( d , delegate { d( vec ); } , delay );
	}

	/// <summary>
	/// Drops every waiting call.
	/// </summary>
	public static void RemoveAll( ) {
		if ( null != _runner ) {
			_runner.items.Clear( );
		}
	}

	/// <summary>
	/// Drops the waiting calls of this delegate: the same method on the same object.
	/// </summary>
	public static void RemoveAll( DelayedDelegateVector3 d ) {
		if ( null != _runner ) {
			_runner.items.RemoveAll( item => Equals( item.key , d ) );
		}
	}
}
