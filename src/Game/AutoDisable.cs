/*
 * Switches its GameObject off after m_fTime seconds of being active, zeroing the timer for the
 * next activation.
 */
using UnityEngine;

namespace Game
{
	public class AutoDisable : MonoBehaviour
	{
		public float m_fTime;
		private float m_fAccum;

		public void Update()
		{
			if(gameObject.activeSelf)
			{
				m_fAccum += Time.deltaTime;

				if(m_fAccum > m_fTime)
				{
					m_fAccum = 0.0f;
					gameObject.SetActive(false);
				}
			}
		}
	}
}
