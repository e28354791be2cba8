/*
 * Turns screen touches into MOUSE_DOWN and MOUSE_UP events for the 3D scene, sent through
 * onMouseEvent with the picked object and both pixel and world coordinates. Each frame Update
 * reads at most the first two touches, maps Unity's touch phases onto NativeTouchPhase, raycasts
 * under the touch with pick, and fires an event when a touch begins or ends. Input is ignored
 * while disabled, while TouchConfig is off, before a camera is set through setCamera or
 * mainCamera, and while PreLoader's spinner is visible.
 */
using UnityEngine;

public class InGameMultiTouch : MonoBehaviour
{
    public delegate void __onMouseEvent(MouseEvent3D evt);
    public __onMouseEvent onMouseEvent = null;

    private bool _uiTouched = false;
    private static InGameMultiTouch _instance = null;

    private Vector3 _posMousePixelCurrent;
    private Vector3 _posMousePrev;
    private Vector3 _posMouseDown;

    //MultiTouch
    private System.Collections.Generic.List<Vector3> _posMousePixelCurrentList;
    private System.Collections.Generic.List<Vector3> _posMousePrevList;
    private System.Collections.Generic.List<Vector3> _posMouseDownList;

    private Camera _camera = null;
    private GameObject _tgt = null;
    private bool _isMouseDown = false;
    private Vector3 _posWorldPoint;
    private float _hitDistance = 100.0f;
    private bool _isEnable = true;


    // touch state check
    private bool _isTouchDown=false;
    private bool _isTouchUp=false;
    private bool _prevTouchDown=false;
    private bool _prevTouchUp=false;
    private TouchPhase _touchPhase;
    //스르륵 움직이는 포인터 처리에 대한 필요가 있어서 기존 Phase 타입에 새로운 타입을 추가한다.
    private NativeTouchPhase _phase = NativeTouchPhase.Ended;

    /// <summary>
    /// Created lazily as a new GameObject but not passed to DontDestroyOnLoad, so a scene change
    /// can destroy it. isAlive checks for a live instance without creating one.
    /// </summary>
    public static InGameMultiTouch instance
    {
        get
        {
            if(null == _instance )
            {
                _instance = (new GameObject("@" + typeof(InGameMultiTouch).Name)).AddComponent<InGameMultiTouch>();
                //아마도 2d에선 조금 처리 방식이 달라질 수 있다.
            }
            return _instance;
        }
    }

    public static bool isAlive
    {
        get
        {
            if(null == _instance )
            {
                return false;
            }
            return true;
        }
    }

    public bool enable
    {
        get { return _isEnable; }
        set { _isEnable = value; }
    }

    public void setCamera( Camera cam )
    {
        _camera = cam;
    }

    public Camera mainCamera
    {
        get { return _camera; }
        set { _camera = value; }
    }
    
    public void Awake()
    {
        _posMousePixelCurrentList = new System.Collections.Generic.List<Vector3>();
        _posMousePrevList = new System.Collections.Generic.List<Vector3>();
        _posMouseDownList = new System.Collections.Generic.List<Vector3>();
    }


    public void Update ()
    {
		if(false == _isEnable || false == TouchConfig.enable || (null == _camera))
		{
			return ;
		}

        // Reading PreLoader.instance here creates the preloader if it does not exist yet.
        if (Game.PreLoader.instance.isMiniLoading())
        {
            return;
        }

        _isTouchDown=false;
        _isTouchUp=false;

        if( 0 == Input.touchCount )
        {
            return ;
        }

        for(int i=0; i < Input.touchCount; i++)
        {
            // Only touch indices 0 and 1 are handled; a third touch ends processing for this
            // frame.
            if( 1 < i )
            {
                return;
            }

            _posMousePixelCurrent = Input.GetTouch(i).position;

            if( 0 < Input.touchCount )
            {
                _touchPhase = Input.GetTouch(i).phase;

                // Moved and Stationary only record the phase; no event is sent for them below.
                if (_touchPhase == TouchPhase.Moved)
                {
                    _phase = NativeTouchPhase.Moved;
                }
                else if (_touchPhase == TouchPhase.Stationary)
                {
                    _phase = NativeTouchPhase.Stationary;
                }
                else if (_touchPhase == TouchPhase.Began)
                {
                    _phase = NativeTouchPhase.Began;
                }
                else if (_touchPhase == TouchPhase.Canceled)
                {
                    // A cancelled touch maps to Ended, so it sends MOUSE_UP like a normal release.
                    _phase = NativeTouchPhase.Ended;
                }
                else if (_touchPhase == TouchPhase.Ended)
                {
                    _phase = NativeTouchPhase.Ended;
                }
            }
            else // 계속 업이 발생한다.
            {
                _phase = NativeTouchPhase.None;
            }

            if (_phase == NativeTouchPhase.Null)
            {
                if ((_isTouchDown && !_isTouchUp && !_isTouchDown && !_isTouchUp) || (!_prevTouchDown && _isTouchDown && !_prevTouchUp && _isTouchUp) || (_isTouchDown && _isTouchUp))
                {
                    _phase = NativeTouchPhase.BeganAndEnded;
                }
                else if (!_prevTouchDown && _isTouchDown)
                {
                    _phase = NativeTouchPhase.Began;
                }
                else if (!_isTouchDown && _isTouchUp)
                {
                    _phase = NativeTouchPhase.Ended;
                }
                else
                {
                    _phase = NativeTouchPhase.None;
                }
            }
            
            // A raycast runs for every handled touch on every frame, not only when a touch begins
            // or ends.
            _tgt = pick(Input.GetTouch(i).position);

            if (_phase == NativeTouchPhase.BeganAndEnded || _phase == NativeTouchPhase.Began)
            {
                _posMouseDown = UnityEngine.Input.mousePosition;
            }

            // The world point is stored as an offset from the camera's position.
            _posWorldPoint = _camera.ScreenToWorldPoint(_posMousePixelCurrent) - _camera.transform.position;

            if (_phase == NativeTouchPhase.BeganAndEnded)
            {
            }
            else if (_phase == NativeTouchPhase.Began)
            {
                if (null != onMouseEvent)
                {
                    onMouseEvent(new MouseEvent3D
                    {
                        type = TouchState.MOUSE_DOWN,
                        target = _tgt,
                        coordsPixel = _posMousePixelCurrent,
                        coordsWorld = _posWorldPoint
                    });
                }
            }
            else if (_phase == NativeTouchPhase.Ended)
            {
                if (null != onMouseEvent)
                {
                    onMouseEvent(new MouseEvent3D
                    {
                        type = TouchState.MOUSE_UP,
                        target = _tgt,
                        coordsPixel = _posMousePixelCurrent,
                        coordsWorld = _posWorldPoint
                    });
                }
            }

            _prevTouchDown = _isTouchDown;
            _prevTouchUp = _isTouchUp;
        }
    }

    private bool _isValidThresHold(Vector2 a, Vector2 b)
    {
        float fThreshold = System.Math.Abs(CMath.distance((Vector3)a, b));

        if (20.0f > fThreshold)
        {
            return true;
        }
        return false;
    }

    public void OnDestroy()
    {
        _camera = null;
        onMouseEvent = null;
    }

    public GameObject pick()
    {
        return pick(UnityEngine.Input.mousePosition);
    }

    /// <summary>
    /// Raycasts through the screen point up to _hitDistance (100 units) and returns the hit object
    /// whose transform origin is nearest the camera, not the nearest hit point. For example, hits
    /// on objects centred 12 and 8 units away return the 8-unit one, and on a tie the earlier hit
    /// in the array wins. Returns null when there is no camera, the camera is disabled or nothing
    /// is hit.
    /// </summary>
    public GameObject pick( Vector3 pos )
    {
        if( null == _camera)
        {
            return null;
        }

        Ray ray;
        RaycastHit[] rhList;

        int nColliderIndex = -1;
        float fDistance = -1;
        float fFrameDistance = 0.0f;


        if (_camera.enabled)
        {
            ray = _camera.ScreenPointToRay(pos);
            rhList = Physics.RaycastAll(ray, _hitDistance);

            for (int i=0; i<rhList.Length; i++)
            {
                fFrameDistance = System.Math.Abs(CMath.distance(rhList[i].transform.position, _camera.transform.position));

                // 최소 (-1) 또는 다음 프레임 데이터 < 저장된 최근 데이터
                if (fDistance.Equals(-1) || (fDistance > fFrameDistance))
                {
                    fDistance = fFrameDistance;
                    nColliderIndex = i;
                }
            }
            if (-1 != nColliderIndex)
            {
                return rhList[nColliderIndex].transform.gameObject;
            }
        }
        return null;
    }
}
