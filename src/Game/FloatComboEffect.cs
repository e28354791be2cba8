using UnityEngine;
using System.Collections;
using DG.Tweening;

namespace Game
{
	/// <summary>
	/// Floating combo image at every fifth combo (5, 10, 15, 20): SetComboImage takes the combo
	/// divided by five. It pops in, holds and removes itself.
	/// </summary>
	public class FloatComboEffect : MonoBehaviour
	{
		private const float SHOW_TIME = 0.2f;
		private const float HOLD_TIME = 0.8f;

		private UISprite m_spCombo;

		void Awake()
		{
			m_spCombo = Finder.findChild<UISprite>(transform, "spCombo");
		}

		public void SetComboImage(int _index)
		{
			m_spCombo.spriteName = string.Format("txt_combo_{0}", _index * 5);
			m_spCombo.MakePixelPerfect();

			StartCoroutine(_threadShow());
		}

		IEnumerator _threadShow()
		{
			transform.localScale = Vector3.zero;
			transform.DOScale(Vector3.one, SHOW_TIME).SetEase(Ease.OutBack);

			yield return new WaitForSeconds(SHOW_TIME + HOLD_TIME);

			Destroy(gameObject);
		}
	}
}
