/*
 * Base for camera-facing map markers: while a billboard target is set, each frame turns the object
 * to share the target's forward and up directions. This keeps it parallel to the view plane rather
 * than pointing it at the camera's position.
 */
using Evrera;

using UnityEngine;

namespace Game {
	public class WorldMapObject : MonoButton {
		protected GameObject			_mesh;
		protected SpriteRenderer		_sprite;
		protected Transform				_billboardTarget;

		public Transform billboardTarget {
			set {
				this._billboardTarget = value;
			}
		}
		
		protected override void _onUpdate() {
			base._onUpdate();

			if (null != this._billboardTarget) {
				this._updateBillboard();
			}
		}

		protected void _updateBillboard() {
			this.transform.LookAt(this.transform.position + _billboardTarget.rotation * UnityEngine.Vector3.forward, 
				_billboardTarget.rotation * UnityEngine.Vector3.up);
		}
	}
}
