/*
 * Keeps a pool of match effect prefabs, keyed by name, and spawns copies of them on request. The
 * lazy instance getter creates a persistent host object and fills the waiting list with ITEM_COUNT
 * references to each of three loaded prefabs. Each show or getSpawnObj call finds the first
 * waiting entry whose name equals the code. It instantiates that entry, records the copy in the
 * active list and drops the entry, so a fresh code can be spawned up to ITEM_COUNT times before
 * clear. clear moves every active copy back into the waiting list under its original name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class EffectPullManager : MonoBehaviour
    {

        private static EffectPullManager _instance;

        public static EffectPullManager instance
        {
            get
            {
                if (null == _instance)
                {

                    // The host object is created and kept across scene loads before the pool is
                    // filled, because _createPull runs on this new instance.
                    _instance = new GameObject("@" + typeof(EffectPullManager).Name).AddComponent<EffectPullManager>();
                    DontDestroyOnLoad(_instance.gameObject);
                    _instance._createPull();
                }
                return _instance;
            }
        }

        private void _createPull()
        {
            _addPullObj(AssetBundleManager.instance.loadFromFile<GameObject>("ingame/matchEffect_1"));
            _addPullObj(AssetBundleManager.instance.loadFromFile<GameObject>("ingame/matchEffect_2"));
            _addPullObj(AssetBundleManager.instance.loadFromFile<GameObject>("ingame/matchEffect_3"));
        }

        private void _addPullObj(GameObject pullObj)
        {
            // The loaded object is deactivated before it is queued, so copies made from it by show
            // or getSpawnObj start out inactive.
            pullObj.SetActive(false);
            for (int i = 0; i < ITEM_COUNT; i++)
            {
                // The same reference is added ITEM_COUNT times, so with three prefabs the waiting
                // list starts with 60 entries.
                _waitinglist.Add(pullObj);
            }

        }
        const int ITEM_COUNT = 20;
        List<GameObject> _waitinglist = new List<GameObject>();
        List<GameObject> _activeList = new List<GameObject>();

        public void show(string sCode, Vector3 setPos)
        {

            for (int i = 0; i < _waitinglist.Count; i++)
            {
                // Names are compared exactly, so only entries whose name matches sCode, with no
                // "(Clone)" suffix, are found.
                if (sCode == _waitinglist[i].name)
                {
                    var __obj = GameObject.Instantiate(_waitinglist[i]) as GameObject;

                    __obj.transform.localPosition = setPos;
                    _activeList.Add(__obj);
                    _waitinglist.RemoveAt(i);
                    break;
                }
            }
        }

        public void show(string sCode, Vector3 setPos, Transform setParent)
        {

            for (int i = 0; i < _waitinglist.Count; i++)
            {
                if (sCode == _waitinglist[i].name)
                {
                    var __obj = GameObject.Instantiate(_waitinglist[i]) as GameObject;
                    // Parenting happens first, so setPos is read in setParent's local space and
                    // the scale is then reset to one.
                    __obj.transform.parent = setParent;
                    __obj.transform.localPosition = setPos;
                    __obj.transform.localScale = Vector3.one;
                    _activeList.Add(__obj);
                    _waitinglist.RemoveAt(i);
                    break;
                }
            }
        }

        public GameObject getSpawnObj(string sCode, Vector3 setPos)
        {
            // This object is returned unchanged when no waiting entry matches sCode, so callers
            // get a GameObject in either case, possibly an empty one.
            GameObject __obj = new GameObject();
            for (int i = 0; i < _waitinglist.Count; i++)
            {
                if (sCode == _waitinglist[i].name)
                {
                    __obj = GameObject.Instantiate(_waitinglist[i]) as GameObject;

                    __obj.transform.localPosition = setPos;
                    _activeList.Add(__obj);
                    _waitinglist.RemoveAt(i);
                    break;
                }
            }
            return __obj;
        }

        public GameObject getSpawnObj(string sCode, Vector3 setPos, Transform setParent)
        {
            GameObject __obj = new GameObject();
            for (int i = 0; i < _waitinglist.Count; i++)
            {
                if (sCode == _waitinglist[i].name)
                {
                    __obj = GameObject.Instantiate(_waitinglist[i]) as GameObject;
                    __obj.transform.parent = setParent;
                    __obj.transform.localPosition = setPos;
                    __obj.transform.localScale = Vector3.one;
                    _activeList.Add(__obj);
                    _waitinglist.RemoveAt(i);
                    break;
                }
            }

            return __obj;
        }

        public void effectPlayEnd(GameObject obj)
        {

        }

        public void clear()
        {
            while (_activeList.Count > 0)
            {

                var __obj = _activeList[0];
                __obj.SetActive(false);
                __obj.transform.parent = transform;
                // Instantiate adds a "(Clone)" suffix to names; stripping it lets this object
                // match its code again in show and getSpawnObj.
                __obj.name = __obj.name.Replace("(Clone)", "");
                _waitinglist.Add(__obj);
                _activeList.RemoveAt(0);
            }
        }
    }
}
