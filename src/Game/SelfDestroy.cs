/*
 * Destroys its own GameObject after fDelay seconds, scheduled in Start or again through
 * KillMySelf; a delay of zero or less schedules nothing.
 */
using UnityEngine;

namespace Game
{
	/// <summary>
	/// 지정한 시간 후 자신의 게임오브젝트를 제거
	/// </summary>
	public class SelfDestroy : MonoBehaviour {

		public float fDelay;

		void Start() {
			if ( fDelay > 0f ) {
				Invoke( "DestroyMySelf", fDelay );
			}
		}

		void DestroyMySelf() {
			Object.DestroyObject( gameObject );
		}

		public void KillMySelf( float fLastTime ) {
			fDelay = fLastTime;
			if ( fDelay > 0f ) {
				Invoke( "DestroyMySelf", fDelay );
			}
		}
	}
}
