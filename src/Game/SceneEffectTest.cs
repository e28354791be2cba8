/*
 * Drives a test scene that lets a user browse a list of effect objects with arrow buttons and
 * spawn copies at random points under the UI camera. Awake wires buttons found by scene path and
 * hides goldBarCon. It also fills _effects, depending on effectLoadType, either by loading four
 * effects from asset bundles or by collecting the children of a scene container. _spawnId selects
 * the current effect. Arrow clicks move it with wraparound and update the name label, and the show
 * button instantiates the selected object.
 */
using UnityEngine;
using System.Collections.Generic;
using Evrera;

namespace Game
{
    public class SceneEffectTest : MonoBehaviour
    {
        public enum TestType
        {
            LOAD,
            UNLOAD
        }
        public TestType effectLoadType;

        private ButtonForNGUI _btnShow;
        private ButtonForNGUI _btnLeftArrow;
        private ButtonForNGUI _btnRightArrow;
        private Transform _spawnPoint;
        private UILabel _effectName;

        /// <summary>
        /// Public, so any entries set in the inspector stay first and loaded effects are appended
        /// after them.
        /// </summary>
        public List<GameObject> _effects = new List<GameObject>();
        public GameObject goldBarCon;
        private GameObject _effectObj;

        /// <summary>
        /// Starts at 1, so _effects needs at least two entries when _setEffectObjs reads
        /// _effects[_spawnId].
        /// </summary>
        private int _spawnId = 1;

        private const float _widthPos = 250f;
        private const float _heightPos = 420f;

        private void Awake()
        {
            _setButtons();
            _setEffectObjs();
            goldBarCon.SetActive(false);
        }

        private void Update()
        {

            if (Input.GetKeyDown(KeyCode.P))
            {
            }

            if (Input.GetKeyDown(KeyCode.S))
            {
            }
        }

        private void _setButtons()
        {
            _spawnPoint = GameObject.Find("UI/Camera").transform;
            _btnShow = Finder.find<ButtonForNGUI>("UI/Camera/Button");
            _btnLeftArrow = Finder.find<ButtonForNGUI>("UI/Camera/LeftArrow");
            _btnRightArrow = Finder.find<ButtonForNGUI>("UI/Camera/RightArrow");
            _btnShow.onMouseClick = _spawnAssetBundlesEffect;
            _btnLeftArrow.onMouseClick = _clickArrowButton;
            _btnRightArrow.onMouseClick = _clickArrowButton;
            _effectName = Finder.find<UILabel>("UI/Camera/ObjName");
        }

        private void _setEffectObjs()
        {
            switch (effectLoadType)
            {
                case TestType.LOAD:
                    for (int i = 0; i < 4; i++)
                    {
                        // Takes the first four EnumEffect values by ordinal, 0 to 3, and loads
                        // each from a ui/ bundle path named after the value.
                        _effects.Add(_loadEffectObj((EnumEffect)System.Enum.ToObject(typeof(EnumEffect), i)));
                    }
                    break;
                case TestType.UNLOAD:
                    Transform __sceneEffect = GameObject.Find("UI/Camera/Container_SceneEffect").transform;
                    for (int i = 0; i < __sceneEffect.childCount; i++)
                    {
                        GameObject __effectObj = __sceneEffect.GetChild(i).gameObject;
                        // Scene children are hidden and used as templates; the TimeToDestroy
                        // component added here is copied onto every spawned instance.
                        __effectObj.SetActive(false);
                        __effectObj.AddComponent<TimeToDestroy>();
                        _effects.Add(__effectObj);
                    }
                    break;
            }

            _effectObj = _effects[_spawnId];
            _setEffectName(_effectObj.name);
        }

        private GameObject _loadEffectObj(EnumEffect code)
        {
            GameObject __effectObj = AssetBundleManager.instance.loadFromFile<GameObject>("ui/" + code.ToString());
            __effectObj.AddComponent<TimeToDestroy>();
            return __effectObj;
        }

        private void _setEffectName(string name)
        {
            // A null name shows the text "Null" instead of clearing the label.
            if (name != null)
            {
                _effectName.text = name;
            }
            else
            {
                _effectName.text = "Null";
            }
        }

        private void _spawnAssetBundlesEffect(MouseEvent2D evt)
        {
            switch (evt.type)
            {
                case TouchState.MOUSE_CLICK:
                    GameObject effect = Instantiate(_effectObj);
                    effect.transform.parent = _spawnPoint;
                    effect.transform.localScale = Vector3.one;
                    // Parenting comes first, so the random position falls inside a box of ±250 by
                    // ±420 in the camera transform's local space.
                    effect.transform.localPosition = new Vector3(UnityEngine.Random.Range(-_widthPos, _widthPos), UnityEngine.Random.Range(-_heightPos, _heightPos), 0);
                    // Toggling off and then on makes the copy run its enable logic whether the
                    // template was active or not.
                    effect.gameObject.SetActive(false);
                    effect.gameObject.SetActive(true);
                    break;
            }
        }

        private void _clickArrowButton(MouseEvent2D evt)
        {
            switch (evt.type)
            {
                case TouchState.MOUSE_CLICK:

                    if (evt.target == _btnLeftArrow)
                    {
                        // Wraps in both directions: with four effects, Left at 0 goes to 3 and
                        // Right at 3 goes to 0.
                        if (_spawnId == 0)
                        {
                            _spawnId = _effects.Count - 1;
                        }
                        else
                        {
                            _spawnId = _spawnId - 1;
                        }
                    }
                    else
                    {
                        if (_spawnId == _effects.Count - 1)
                        {
                            _spawnId = 0;
                        }
                        else
                        {
                            _spawnId = _spawnId + 1;
                        }
                    }

                    break;
            }
            // Runs after the switch for every event type, so the label is refreshed even when the
            // index did not change.
            _effectObj = _effects[_spawnId];
            _setEffectName(_effectObj.name);
        }
    }
}
