/*
 * Gives an interactive object a Rigidbody with gravity turned off, and reports its trigger
 * contacts with other PhysicsUnit objects through the onCrush delegate, passing itself as the
 * attacker.
 */
using UnityEngine;

namespace Evrera
{
    public class PhysicsUnit : InteractiveObject
    {
        public delegate void __OnCollisionEnter(PhysicsUnit attacker, PhysicsUnit defender);
        public __OnCollisionEnter onCrush = null;

        protected Rigidbody _rigidbody;
        private float _velocity;

        public float velocity
        {
            get { return _velocity; }
            set { _velocity = value; }
        }

        public void OnTriggerEnter(Collider other)
        {
            if (null != onCrush)
            {
                // Contacts are ignored when onCrush is unset or when the other collider's object
                // has no PhysicsUnit; otherwise that object's PhysicsUnit becomes the defender.
                PhysicsUnit defender = other.gameObject.GetComponent<PhysicsUnit>();
                if (null != defender)
                {
                    onCrush(this, defender);
                }
            }
        }

        protected override void _onAwake()
        {
            base._onAwake();

            // An existing Rigidbody is reused and only has its gravity switched off; one is added
            // only when none exists.
            _rigidbody = gameObject.GetComponent<Rigidbody>();
            if (null == _rigidbody)
            {
                _rigidbody = gameObject.AddComponent<Rigidbody>();
            }
            _rigidbody.useGravity = false;
        }
    }
}
