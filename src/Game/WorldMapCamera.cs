/*
 * Orbits the camera around a target at radius r and a fixed height, always looking at the target
 * plus an offset. Drags add to the angle directly, while a set velocity makes it coast and shrinks
 * by 10% each frame.
 */
using System;

using Evrera;

using UnityEngine;

namespace Game {
	public class WorldMapCamera : MonoObject {
		private float _fVelocity;
		private float _fOuterZ;
		private float _fOuterX;

		private Transform _target;
		private float _fCurrentDelta = (float)Math.PI;

		public float r = 10;
		public float height = 3.6f;
		public Vector3 targetOffset = new Vector3(0f, 0.5f, 0f);
		public float velocity {
			set {
				this._fVelocity = value;
			}
		}

		public Transform target {
			set {
				this._target = value;
				this._updateDelta(3.14f);
			}
		}

		public void addDelta(float fDelta) {
			float result = this._fCurrentDelta + fDelta;
			this._updateDelta(result);
			this._fCurrentDelta = result;
		}

		private void _updateDelta(float fDelta) {
			if (null == _target) {
				return;
			}
			// The camera sits at x = r·sin θ and z = r·cos θ, so at the starting angle π with r =
			// 10 it is at z = -10 behind the target.
			this._fOuterZ = Convert.ToSingle(r * Math.Cos(fDelta));
			this._fOuterX = Convert.ToSingle(r * Math.Sin(fDelta));
			this.transform.position = _target.position + new Vector3(this._fOuterX,this.height, this._fOuterZ) + this.targetOffset;
			this.transform.LookAt(_target.position + this.targetOffset);
		}

		protected override void _onUpdate() {
			if (0 == this._fVelocity) {
				return;
			}

			this._fVelocity *= 0.9f;
			this._fCurrentDelta += this._fVelocity;
			this._updateDelta(this._fCurrentDelta);
		}

		public float delta {
			get {
				return this._fCurrentDelta;
			}
		}
	}
}
