/*
 * Plays a star rating animation. After a one second pause, the first ratingNum stars under the
 * Full child appear one by one with a sound and a particle burst, and then a clear effect is
 * spawned. isPlay stays true from show until the whole sequence ends, so callers can poll it.
 */
using System.Collections;
using UnityEngine;

namespace Game
{
	public class RatingEffect : MonoBehaviour
	{
		private GameObject[] _starObj;
		private GameObject _shakeObj;
		private bool _isPlay = false;

		public RatingEffect ()
		{
		}

		public bool isPlay
		{
			get { return _isPlay; }
		}

		/// <summary>
		/// Every child of Full becomes a star and starts hidden, so the star count comes from the
		/// hierarchy.
		/// </summary>
		private void Awake()
		{
			var full = transform.Find("Full").gameObject;
			var cont = full.transform.childCount;
			_starObj = new GameObject[cont];
			for (int i = 0; i < cont; i++)
			{
				_starObj[i] = full.transform.GetChild(i).gameObject;
				_starObj[i].SetActive(false);
			}
		}

		public void show(int ratingNum, GameObject shakeObj)
		{
			_isPlay = true;
			_shakeObj = shakeObj;
			StartCoroutine(_ratingEvent(ratingNum));
		}

		private IEnumerator _ratingEvent(int ratingNum)
		{
			yield return new WaitForSeconds(1.0f);
			yield return StartCoroutine(_ratingEffect(ratingNum));
			yield return StartCoroutine(_clearEffect());

			_isPlay = false;
		}

		/// <summary>
		/// One particle instance is created and moved onto each newly shown star after that star's
		/// TweenAlpha duration. ratingNum 2 with three stars lights stars 0 and 1; values above the
		/// count light every star, and zero or less lights none.
		/// </summary>
		private IEnumerator _ratingEffect(int ratingNum)
		{
			var effectObj = AssetBundleManager.instance.loadFromFile<GameObject>("ui/ratingEffect");
			var effect = GameObject.Instantiate<GameObject>(effectObj).GetComponent<ParticleSystem>();

			for (int i = 0; i < _starObj.Length; i++)
			{
				if (i < ratingNum)
				{
					SoundManager.instance.play("se_11", 0f, 1, 1f, -1f);
					_starObj[i].SetActive(true);
					var delay = _starObj[i].GetComponent<TweenAlpha>().duration;
					yield return new WaitForSeconds(delay);

					effect.transform.parent = _starObj[i].transform;
					effect.transform.localPosition = Vector3.zero;
					effect.transform.localScale = Vector3.one;
					effect.transform.localRotation = Quaternion.identity;
					effect.Play();
				}
			}
		}

		private IEnumerator _clearEffect()
		{
			var prefab = GameObject.Instantiate<GameObject>(AssetBundleManager.instance.loadFromFile<GameObject>("ui/clearEffect"));
			// The position is set before parenting, and assigning transform.parent keeps the world
			// position, so the effect stays at world (0.4, 1, 0).
			prefab.transform.localPosition = new Vector3(0.4f,1.0f,0);
			prefab.transform.parent = transform;
			prefab.GetComponent<ParticleSystem>().Play();
			yield break;
		}
	}
}
