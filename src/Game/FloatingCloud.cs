using UnityEngine;
using DG.Tweening;

namespace Game
{
	/// <summary>
	/// A cloud of the world map that drifts sideways on its own and is pushed up or down against
	/// the map's scroll (additionalForceY). The push dies away by itself; fadeIn and fadeOut
	/// change the cloud's alpha.
	/// </summary>
	public class FloatingCloud : MonoBehaviour
	{
		private const float DRIFT_RANGE = 6f;
		private const float FADE_TIME = 0.5f;
		private const float FORCE_DAMPING = 0.9f;

		private SpriteRenderer _sprite;
		private Vector3 _originPos;
		private float _fSpeedX;
		private float _fForceY;
		private float _fOffsetY;
		private bool _started;

		public float additionalForceY
		{
			set { _fForceY = value; }
		}

		void Awake()
		{
			_sprite = GetComponent<SpriteRenderer>();
		}

		/// <summary>
		/// The drift speed is random per cloud, from 0.2 to 0.5 units a second, to the left or right.
		/// </summary>
		public void start()
		{
			_originPos = transform.localPosition;
			_fSpeedX = Random.Range(0.2f, 0.5f) * (Random.Range(0, 2) == 0 ? -1f : 1f);
			_fForceY = 0f;
			_fOffsetY = 0f;
			_started = true;
		}

		void Update()
		{
			if (!_started)
			{
				return;
			}

			Vector3 pos = transform.localPosition;
			pos.x += _fSpeedX * Time.deltaTime;
			// Past the range the cloud comes back in from the other side.
			if (pos.x > _originPos.x + DRIFT_RANGE)
			{
				pos.x = _originPos.x - DRIFT_RANGE;
			}
			else if (pos.x < _originPos.x - DRIFT_RANGE)
			{
				pos.x = _originPos.x + DRIFT_RANGE;
			}

			_fOffsetY += _fForceY * Time.deltaTime;
			_fForceY *= FORCE_DAMPING;
			pos.y = _originPos.y + _fOffsetY;

			transform.localPosition = pos;
		}

		public void fadeIn()
		{
			_fade(1f);
		}

		public void fadeOut()
		{
			_fade(0f);
		}

		private void _fade(float fAlpha)
		{
			if (null == _sprite)
			{
				return;
			}

			DOTween.Kill(this);
			DOTween.To(_onUpdateAlpha, _sprite.color.a, fAlpha, FADE_TIME).SetId(this);
		}

		private void _onUpdateAlpha(float fAlpha)
		{
			Color color = _sprite.color;
			color.a = fAlpha;
			_sprite.color = color;
		}
	}
}
