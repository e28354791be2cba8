/*
 * Plays a particle effect once and then destroys its object. Awake stores the system's duration
 * and stops it; Show activates, plays, and after that duration calls Hide, which stops the
 * particles and destroys the object.
 */
using UnityEngine;
using System.Collections;

namespace Game
{
    public class ParticleObjHide : MonoBehaviour
    {
        private float _endTime;

        private ParticleSystem _particleSystem;

        private void Awake()
        {
            _particleSystem = GetComponent<ParticleSystem>();
            _endTime = _particleSystem.duration;
            _particleSystem.Stop();
        }

        public void Show()
        {
            gameObject.SetActive(true);
            _particleSystem.Play();
            // The coroutine is started only after activation, because Unity cannot start
            // coroutines on an inactive object.
            StartCoroutine(PlayStop());

        }

        private IEnumerator PlayStop()
        {
            yield return new WaitForSeconds(_endTime);
            Hide();
        }

        public void Hide()
        {
            _particleSystem.Stop();

            if (gameObject != null)
            {
                Destroy(gameObject);
            }
        }
    }
}
