using UnityEngine;
using DG.Tweening;

namespace Game
{
	/// <summary>
	/// Combo count that pops up over the board where the pair was made, drawn above the tile that
	/// it stands on, and fades after the combo time.
	/// </summary>
	public class ComboAnimation : MonoBehaviour
	{
		private const float POP_TIME = 0.15f;

		private UILabel m_txtCombo;
		private UISprite m_spCombo;
		private float m_fRemainTime;

		void Awake()
		{
			m_txtCombo = Finder.findChild<UILabel>(transform, "txtCombo");
			m_spCombo = Finder.findChild<UISprite>(transform, "spCombo");
			gameObject.SetActive(false);
		}

		public void ShowCombo(int _combo, float _time, Vector3 _pos, int _depth)
		{
			gameObject.SetActive(true);

			transform.localPosition = _pos;
			m_txtCombo.text = _combo.ToString();
			m_txtCombo.depth = _depth + 2;
			m_spCombo.depth = _depth + 1;

			DOTween.Kill(transform);
			transform.localScale = Vector3.one * 1.5f;
			transform.DOScale(Vector3.one, POP_TIME);

			m_fRemainTime = _time;
		}

		void Update()
		{
			if (m_fRemainTime <= 0f)
			{
				return;
			}

			m_fRemainTime -= Time.deltaTime;
			if (m_fRemainTime <= 0f)
			{
				gameObject.SetActive(false);
			}
		}
	}
}
