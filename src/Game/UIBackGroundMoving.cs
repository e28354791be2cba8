/*
 * Remembers a background's starting local position in Start so OpenRest can snap it back there.
 * Start also sets a default size of 378 and a maximum of twice that, 756.
 */
using UnityEngine;

namespace Game
{
	public class UIBackGroundMoving : MonoBehaviour
	{
		private float _maxSize;
		private float _defautlSize;
		public GameObject _nextImage;
		private float _moveSpeed = 0.5f;
		private Vector3 vStartPos;
		public UIBackGroundMoving()
		{
		}

		private void Start()
		{
			this.vStartPos = base.transform.localPosition;
			this._defautlSize = 378f;
			this._maxSize = this._defautlSize * 2f;
		}

		public void OpenRest()
		{
			base.transform.localPosition = this.vStartPos;
		}

		private void Update()
		{
		}
	}
}
