/*
 * Runs the full-screen loading overlay that persists across scenes. Awake looks up its NGUI
 * widgets once and subscribes to SceneChanger.onProgress, and Update animates a row of dots while
 * _isWorking is set. intoLoading prepares the screen with a random loading animation, a random tip
 * row and the player's avatar, then shows the image container; show and hide change the comment
 * text and the container. A separate spinner, toggled by miniLoading, blocks NGUI buttons and
 * MonoTouch input while visible, and other classes check it through isMiniLoading.
 */
using UnityEngine;
using System;
using Character;
using Evrera;


namespace Game
{
    public class PreLoader : MonoBehaviour
    {
        /// <summary>
        /// One-shot flag read by the next intoLoading call, which hides the character, particle and
        /// tip text for that call and then clears the flag.
        /// </summary>
        public static bool needAssetBundleUpdate = false;

        private static PreLoader _instance = null;
        private static float _delay = 0.01f;

        private bool _initialized = false;
        private bool _showProgress = true;
        private int _nProgress;
        private int _nFrameCount;
        private int _nDotOrder;
        /// <summary>
        /// Starts at -1 so that the first _displayTip call asks for TIP_0.
        /// </summary>
        private int _nOrder = -1;
        private string _sComment;

        //--
        private UILabel     _txtProgress;
        private UILabel     _txtComment;        
        private UIProgressBar _progressBar;
        private UISprite[]  _dots;
        private Transform _imgContainer;
        private GameObject[] _doors;
        private GameObject _black;
        private Vector2[] _originDoorPositions;
        private bool _isWorking;

        private UITexture   _bgTexture;
        private GameObject  _spine = null;
        private MiniLoading _miniLoading;
        
        private UILabel _txtTip;

        private GameObject _staticTipTxt;
        private GameObject _particle;

        private UISpriteAnimation _spAni;
        private UISprite _spriteAni;
        private string[] _arrAniPrefix = new string[] { "a_", "b_", "c_", "d_" };
        private UITip _tip;

        /// <summary>
        /// Reuses an object named "@" plus the type's full name (Game.PreLoader), and otherwise
        /// instantiates the loading/pref_preloader prefab from the asset bundle. AddComponent runs
        /// Awake at once on an active object, so the position set here replaces the one Awake sets.
        /// </summary>
        public static PreLoader instance
        {
            get
            {
                if (null == _instance)
                {
                    string objectName = "@" + typeof(PreLoader);
                    GameObject go = GameObject.Find(objectName);
                    if (go == null)
                    {
                        go = GameObject.Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("loading/pref_preloader"));
                    }

                    _instance = go.AddComponent<PreLoader>();
                    _instance.gameObject.name = "@" + typeof(PreLoader);
                    _instance.gameObject.transform.position = new Vector3(5.0f, 10.0f, 0.0f);
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        public void Awake()
        {
            if (_initialized)
            {
                return;
            }

            transform.position = new Vector3(0.0f, 5.0f, 0.0f);

            _imgContainer = Finder.findChild(transform, "camera/imgContainer");
            _txtProgress = Finder.findChild<UILabel>(_imgContainer.transform, "txtProgress");
            _txtComment = Finder.findChild<UILabel>(_imgContainer.transform, "txtComment");
            _txtTip = Finder.findChild<UILabel>(_imgContainer.transform, "txtTip");
            _progressBar = Finder.findChild<UIProgressBar>(_imgContainer.transform, "progressBar");
            
            _bgTexture = Finder.findChild<UITexture>(_imgContainer.transform, "bgTexture");
            _staticTipTxt = Finder.findChild(_imgContainer.transform, "tip").gameObject;

            _progressBar.value = 0.0f;
            _spine = Finder.findChild(_imgContainer.transform, "spine").gameObject;
            _particle = Finder.findChild(_spine.transform, "loadingEffect").gameObject;

            _spAni = Finder.findChild<UISpriteAnimation>(_imgContainer.transform, "bg/loadani");

            {
                // The tip prefab is parented under the static tip node with an identity local
                // transform. If the asset or its instance is missing, _tip stays null and SetTip
                // shows nothing.
                GameObject tipParent = Finder.find("camera/imgContainer/tip");
                
                var tempObject = AssetBundleManager.instance.loadFromFile("ui/pref_tip");
                if (tempObject != null)
                {
                    var obj = Instantiate(tempObject) as GameObject;
                    if (obj != null)
                    {
                        obj.transform.SetParent(tipParent.transform);
                        obj.transform.localPosition = Vector3.zero;
                        obj.transform.localScale = Vector3.one;
                        obj.transform.localRotation = Quaternion.identity;
                        if (_tip == null)
                        {
                            _tip = obj.AddComponent<UITip>();
                        }
                    }
                }
            }

            // From here on, scene-loading progress reaches _onProgress, which only draws while
            // _showProgress is true.
            SceneChanger.instance.onProgress = _onProgress;


            _dots = new UISprite[4];
            for (int i = 0; i < _dots.Length; ++i)
            {
                // Each dot is looked up under txtComment first and then under the loading
                // animation's node. All four start inactive until Update begins stepping.
                _dots[i] = Finder.findChild<UISprite>(transform, "camera/imgContainer/txtComment/containerDots/dot_" + i);

                if (_dots[i] == null)
                {
                    _dots[i] = Finder.findChild<UISprite>(_spAni.transform, "txtComment/containerDots/dot_" + i);
                }

                _dots[i].spriteName = "im_dot_inactive";
            }

            _doors = new GameObject[4];
            _originDoorPositions = new Vector2[4];
            for (int i = 0; i < _doors.Length; ++i)
            {
                _doors[i] = Finder.findChild(transform, "camera/door_" + i).gameObject;
                _originDoorPositions[i] = _doors[i].transform.localPosition;
            }

            _miniLoading = Finder.findChild<MiniLoading>(transform, "camera/miniLoading");
            _black = Finder.findChild(transform, "camera/black").gameObject;
            
            setLoadAni();
            // The overlay starts hidden with the dot animation stopped. miniLoading(false) also
            // re-enables NGUI buttons and MonoTouch input. The whole hierarchy is then moved to
            // the Emergency layer.
            _imgContainer.gameObject.SetActive(false);
            _isWorking = false;
            miniLoading(false);
            
            LayerManager.ChangeLayers(transform, "Emergency");
            _initialized = true;
        }

        private void SetTip()
        {
            // The integer Random.Range excludes its upper bound, so the index runs from 0 to
            // LoadingListCnt - 1. Line breaks in the localized text are flattened to spaces.
            int index = UnityEngine.Random.Range(0, ProductInspector.instance.LoadingListCnt);
            CSVRow row = ProductInspector.instance.GetLoadingList(index);
            var txt = Languages.instance.exchangeItem(row["code"], row["value"]);
            var img = row["imgcode"];
            txt = txt.Replace("\n", " ");
            if (_tip != null)
            {
                _tip.DisplayItem(txt, img);
            }
        }

        public void Update()
        {
            if (_initialized == false || _isWorking == false)
                return;

            // The lit dot advances once every 5 frames. With 4 dots, _nDotOrder 1 lights dot 1 and
            // 4 lights dot 0, so a full cycle takes 20 frames.
            if ((++_nFrameCount) % 5 != 0)
                return;

            _nDotOrder++;
            for (int i = 0; i < _dots.Length; ++i)
            {
                if (_nDotOrder % _dots.Length == i)
                {
                    _dots[i].spriteName = "im_dot";
                }
                else
                {
                    _dots[i].spriteName = "im_dot_inactive";
                }

                _dots[i].MakePixelPerfect();
            }
        }

        public bool isMiniLoading()
        {
            if (null == _miniLoading)
            {
                return false;
            }
            return _miniLoading.gameObject.activeSelf;
        }

        /// <summary>
        /// While the spinner is visible, NGUI buttons and MonoTouch are disabled, and
        /// InGameMultiTouch also skips input through isMiniLoading. Hiding it turns both back on,
        /// whatever their state was before.
        /// </summary>
        public void miniLoading(bool visible)
        {
            MonoConsole.log("miniLoading" + visible);
            _miniLoading.gameObject.SetActive(visible);
            ButtonForNGUI.globalEnable = !visible;
            MonoTouch.instance.enable = !visible;
        }

        /// <summary>
        /// Clearing _showProgress stops progress callbacks from updating the bar and the percent
        /// label on this screen. The container stays hidden while the avatar parts are equipped on
        /// the spine, and is shown only at the end, after which Update starts the dot animation.
        /// </summary>
        public void intoLoading(string str)
        {
            _progressBar.value = 0;
            _showProgress = false;
            _sComment = str;
            setLoadAni();
            SetTip();
            _imgContainer.gameObject.SetActive(false);

            AvatarSystem.instance.equipMyCharacterParts(_spine, null, "win", true);
            AvatarSystem.instance.play(_spine, "idle", true);

            _displayTip();

            if(needAssetBundleUpdate)
            {
                //검은 화면 등장할시 전신상과 스타틱 텍스쳐 미노출 (에셋번들 다운로딩 체크되었을경우  true 아닐경우 false)
                _staticTipTxt.SetActive(false);
                _spine.SetActive(false);
                _particle.SetActive(false);

                _txtTip.gameObject.SetActive(false);
            }
            else
            {
                _staticTipTxt.SetActive(true);
                _spine.SetActive(true);
                _particle.SetActive(true);

                _txtTip.gameObject.SetActive(true);
            }

            // Clearing the flag limits the hidden-character mode to this one call.
            needAssetBundleUpdate = false;
            _imgContainer.gameObject.SetActive(true);
            _isWorking = true;
        }

        /// <summary>
        /// Turns progress display back on. _show refreshes the labels and bar only when this
        /// GameObject is inactive; otherwise only the comment text set here changes.
        /// </summary>
        public void show(string str)
        {
            _showProgress = true;
            _sComment = str;
            _txtComment.text  = _sComment;
            _show();
        }

        /// <summary>
        /// Does nothing before Awake has finished or while the GameObject is inactive. A fresh
        /// random animation is set up before the container is hidden.
        /// </summary>
        public void hide()
        {
            if (!_initialized || !gameObject.activeSelf)
                return;

            setLoadAni();
            _imgContainer.gameObject.SetActive(false);
            _isWorking = true;
        }

        /// <summary>
        /// Each call moves on to the next numbered key (TIP_0, TIP_1, ...). A missing key clears
        /// the label instead of leaving the previous tip showing.
        /// </summary>
        private void _displayTip()
        {
            _nOrder++;

            string tip = Languages.instance.find("TIP_" + _nOrder);


            if (_txtTip != null)
            {
                if (tip == null)
                    _txtTip.text = string.Empty;
                else
                    _txtTip.text = tip;
            }
            
        }

        /// <summary>
        /// Spinner for the mini-loading overlay: each frame it rotates its sprite child by -5
        /// degrees around Z, scaled by Time.timeScale, so it stands still while time is paused.
        /// </summary>
        private class MiniLoading : MonoBehaviour
        {
            Transform _sprite;
            int _nFrameCount;

            public void Awake()
            {
                if (null != _sprite)
                {
                    return;
                }

                // If no child is named sprite, the loop ends holding the last child, so that child
                // spins instead. With no children, _sprite stays null and Update does nothing.
                _sprite = Finder.findChild(transform, "sprite");
                if (null == _sprite)
                {
                    for (int i = 0; i < transform.childCount; i++)
                    {
                        _sprite = transform.GetChild(i);
                    }
                }
            }

            public void Update()
            {
                if (null == _sprite || !gameObject.activeSelf)
                {
                    return;
                }

                _sprite.Rotate(new Vector3(0.0f, 0.0f, -5.0f * Time.timeScale));
            }
        }
        /// <summary>
        /// Tip panel added onto the instantiated ui/pref_tip object. During _onAwake it finds its
        /// icon sprite under spbox/item and its text label under txt.
        /// </summary>
        class UITip : Evrera.MonoObject
        {
            UISprite _spItem = new UISprite();
            UILabel _txt = new UILabel();
            protected override void _onAwake()
            {
                base._onAwake();
                initInstances();
            }
            void initInstances()
            {
                _spItem         = Finder.findChild<UISprite>(transform, "spbox/item");
                _txt            = Finder.findChild<UILabel>(transform, "txt");
            }
            /// <summary>
            /// Each widget is updated only if it was found, and the image code is used directly as
            /// the sprite name.
            /// </summary>
            public void DisplayItem(string strDesc, string strItemImg)
            {
                if (_spItem != null)
                {
                    _spItem.spriteName = strItemImg;
                }
                if (_txt != null)
                {
                    _txt.text = strDesc;
                }                
            }
        }
        /// <summary>
        /// Picks one of the four frame sets at random and shows its first frame, for example b_0,
        /// sized to that frame. The animation then restarts with that name prefix, so it plays only
        /// that set's frames.
        /// </summary>
        private void setLoadAni()
        {
            if (_spriteAni == null)
                _spriteAni = _spAni.GetComponent<UISprite>();

            int randAni = UnityEngine.Random.Range(0, _arrAniPrefix.Length);

            _spriteAni.spriteName = _arrAniPrefix[randAni] + "0";
            _spriteAni.MakePixelPerfect();
            _spAni.namePrefix = (_arrAniPrefix[randAni]);
            _spAni.Play();
        }

        private void _show()
        {
            if (!_initialized || gameObject.activeSelf)
                return;

            if (null == _sComment)
            {
                _txtComment.text = string.Empty;
            }
            else
            {
                _txtComment.text = _sComment;
            }

            _txtProgress.text = "0%";
            if (null != _progressBar)
            {
                _progressBar.value = 0;
            }
        }

        /// <summary>
        /// Progress arrives as 0..1. For example, 0.457 truncates to 45 and shows as "45 %", while
        /// the bar takes the raw value.
        /// </summary>
        private void _onProgress(float fProgress)
        {
            if (!_initialized)
                return;

            if (false == _showProgress)
            {
                return;
            }

            _nProgress = (int)(fProgress * 100);
            _txtProgress.text = _nProgress + " %";
            _progressBar.value = fProgress;
        }
    }
}
