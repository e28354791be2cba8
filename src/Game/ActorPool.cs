/*
 * Keeps reusable actor GameObjects under one object that the instance property creates on first
 * access and keeps across scene loads. pull first drops destroyed entries. It then looks for a
 * pooled actor whose param mid matches and whose component of type T has the same class name as T.
 * Failing that, it takes any such actor that has a mid, and otherwise instantiates a new one from
 * the asset path. The chosen actor leaves the list. returnToPool reparents an actor and adds it
 * back, and reset destroys everything pooled.
 */
namespace Game {
	using UnityEngine;
	using System.Collections.Generic;

	public class ActorPool : MonoBehaviour {
		public static ActorPool _instance;

		private List<BaseActor> _pool;
		private int _nGeneratedCount;

		public static ActorPool instance {
			get {
				if (null == _instance) {
					_instance = new GameObject("@" + typeof(ActorPool).Name).AddComponent<ActorPool>();					
					DontDestroyOnLoad(_instance.gameObject);
				}
				return _instance;
			}
		}

		public void reset() {
			if (null == _pool) {
				return;
			}

			// Pooled objects are destroyed at once rather than at frame end, and then the list is
			// emptied.
			for (int i = 0; i < _pool.Count; i++) {
				if (null == _pool[i]) {
					continue;
				}

				DestroyImmediate(_pool[i].gameObject);
				_pool[i] = null;
			}

			_pool.Clear();
		}

		private void _generateActor(System.Type type, string strAssetPath) {
			var count = _pool.Count;
			var objActor = Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>(strAssetPath));

			// The requested component is added only when the prefab lacks it, and the object is
			// then read back as a BaseActor.
			if (null == objActor.GetComponent(type)) {
				objActor.AddComponent(type);
			}

			var actor = objActor.GetComponent<BaseActor>();

			// _nGeneratedCount only grows, even across reset, so generated names stay distinct,
			// e.g. actor_0, then actor_1.
			actor.name = "actor_" + _nGeneratedCount;
			actor.transform.parent = transform;
			actor.transform.localScale = Vector3.one;
			actor.transform.localPosition = new Vector3(0f, 0f, -1f);

			LayerManager.ChangeLayers(actor.transform, "None");

			_pool.Add(actor);
			_nGeneratedCount++;
		}

		private void _removeNullElements() {
			if (null == _pool) {
				return;
			}

			bool isRemove = false;

			// Each pass removes one null or destroyed entry and recurses, until a pass finds none.
			for (int i = 0; i < _pool.Count; i++) {
				if (null == _pool[i]) {
					_pool.RemoveAt(i);
					isRemove = true;
					break;
				}
			}

			if (isRemove) {
				_removeNullElements();
			}
		}

		public T pull<T>(string strAssetPath, string strMid = null) {
			_removeNullElements();

			var findIndex = -1;

			if (null == _pool) {
				_pool = new List<BaseActor>();
			}

			for (int i = 0; i < _pool.Count; i++) {
				// Entries with no param or no mid are skipped in both passes, so a returned actor
				// is reused only while its param carries a mid.
				if (_pool[i].param == null || _pool[i].param["mid"] == null) {
					continue;
				}

				if (strMid != null && _pool[i].param["mid"].ToString() == strMid) {
					if (!object.Equals(null, _pool[i].GetComponent<T>())) {
						// The match is by simple class name, so pull<BaseActor> skips an
						// AudienceActor even though GetComponent finds it.
						if (typeof(T).Name == _pool[i].GetComponent<T>().GetType().Name) {							
							findIndex = i;
							break;
						}
					}
				}
			}

			if (findIndex == -1) {
				for (int i = 0; i < _pool.Count; i++) {
					if (_pool[i].param == null || _pool[i].param["mid"] == null) {
						continue;
					}

					if (!object.Equals(null, _pool[i].GetComponent<T>())) {
						if (typeof(T).Name == _pool[i].GetComponent<T>().GetType().Name) {							
							findIndex = i;
							break;
						}
					}
				}
			}

			if (findIndex == -1) {
				_generateActor(typeof(T), strAssetPath);
				// The new actor was appended, so it sits at the last index.
				findIndex = _pool.Count - 1;
			}

			var actor = _pool[findIndex];
			_pool.RemoveAt(findIndex);
			return actor.GetComponent<T>();
		}

		public void returnToPool(BaseActor actor) {
			if (null == actor) {
				return;
			}

			if (null == actor.gameObject) {
				return;
			}

			LayerManager.ChangeLayers(actor.transform, "None");
			actor.transform.parent = transform;

			// If pull has never run, the list is still null, and the actor is reparented but not
			// kept.
			if (null != _pool) {
				_pool.Add(actor);
			}
		}
	}
}
