/*
 * Scrolls the world camera in x with drag and inertia, keeping it between 0 and MAX_CAMERA_X.
 */
using UnityEngine;

namespace Game.QuestWorld
{
    public class QuestWorldGameCamera : Evrera.MonoObject
    {
        public static readonly float MAX_CAMERA_X = 23f;
        float _fVelocity;
        /// <summary>
        /// Each update multiplies the velocity by this factor before applying it, so a release at
        /// 1.0 moves 0.85, then 0.7225, and so on, about 5.67 units in total unless a limit is hit.
        /// </summary>
        float _fResistance = 0.85f;
        Transform _target;

        protected override void _onAwake()
        {
            base._onAwake();
        }

        public float velocity
        {
            set
            {
                _fVelocity = value;
            }
        }

        public void mouseDrag(float fDelta)
        {
            // Dragging cancels any inertia, so the camera follows the finger exactly.
            _fVelocity = 0f;
            localX += fDelta;
            _checkLimit();
        }

        protected override void _onUpdate()
        {
            if (_fVelocity.Equals(0f))
            {
                return;
            }

            _fVelocity *= _fResistance;
            localX += _fVelocity;
            _checkLimit();
        }

        /// <summary>
        /// Reaching either end clamps x and zeroes the velocity, so inertia stops at the edges
        /// instead of pushing past them.
        /// </summary>
        void _checkLimit()
        {
            if (0f > localX)
            {
                localX = 0f;
                _fVelocity = 0f;
            }
            else if (MAX_CAMERA_X < localX)
            {
                localX = MAX_CAMERA_X;
                _fVelocity = 0f;
            }
        }
    }
}
