using UnityEngine;
using System.Collections;
using DG.Tweening;

namespace Game
{
	/// <summary>
	/// Number that floats up from a hit: the damage on the boss, or the experience that a
	/// character block gives. The damage text removes itself once it has risen.
	/// </summary>
	public class FloatText : MonoBehaviour
	{
		private const float FLOAT_TIME = 1.0f;
		private const float FLOAT_HEIGHT = 60f;

		private UILabel m_txtNormal;
		private UILabel m_txtCombo;
		private UILabel m_txtLight;

		void Awake()
		{
			m_txtNormal = Finder.findChild<UILabel>(transform, "txtNormal");
			m_txtCombo = Finder.findChild<UILabel>(transform, "txtCombo");
			m_txtLight = Finder.findChild<UILabel>(transform, "txtLight");
		}

		/// <summary>
		/// Combo damage uses its own label; critical shows as combo.
		/// </summary>
		public void SetFloatText(string _text, DamageType _type)
		{
			UILabel label = (DamageType.normal == _type) ? m_txtNormal : m_txtCombo;

			m_txtNormal.gameObject.SetActive(label == m_txtNormal);
			m_txtCombo.gameObject.SetActive(label == m_txtCombo);
			m_txtLight.gameObject.SetActive(false);

			label.text = _text;

			StartCoroutine(_threadFloat(true));
		}

		/// <summary>
		/// Lives inside the moving block effect, which removes it with itself.
		/// </summary>
		public void SetFloatTextLight(string _text)
		{
			m_txtNormal.gameObject.SetActive(false);
			m_txtCombo.gameObject.SetActive(false);
			m_txtLight.gameObject.SetActive(true);

			m_txtLight.text = _text;

			StartCoroutine(_threadFloat(false));
		}

		IEnumerator _threadFloat(bool _destroy)
		{
			transform.DOLocalMoveY(transform.localPosition.y + FLOAT_HEIGHT, FLOAT_TIME);

			yield return new WaitForSeconds(FLOAT_TIME);

			if (_destroy)
			{
				Destroy(gameObject);
			}
		}
	}
}
