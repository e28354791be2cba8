/*
 * Scrolls the world-map camera along x over a looping belt of world background segments. Drags
 * move the camera directly and stop inertia; otherwise _onUpdate applies velocity that decays by
 * 0.9 per update. When x passes the min or max bound, _updateCoords shifts the shared
 * GameConfig.worldHeadNum by one, moves x back one segment, and fires onReachedRight or
 * onReachedLeft. If a target is set, the camera simply follows that target's x and none of the
 * scroll logic runs.
 */
using UnityEngine;
using Evrera;
using DG.Tweening;

namespace Game
{
    public class WorldMapCameraBeltScroll : MonoObject
    {
        public delegate void __onReached();

        public __onReached onReachedLeft;
        public __onReached onReachedRight;

        /// <summary>
        /// Sky sprite whose updateTint tweens its material colour to endColor over one second.
        /// </summary>
        class SkyObject : MonoObject
        {
            public Color endColor;
            public float fDiff;
            SpriteRenderer _renderer;

            override protected void _onAwake()
            {
                base._onAwake();

                _renderer = GetComponent<SpriteRenderer>();
            }

            public void updateTint()
            {
                // Without a SpriteRenderer on the same object, nothing happens.
                if (null == _renderer) return;

                _renderer.material.DOColor( endColor, 1.0f );
            }
        }
        /// <summary>
        /// Velocity is multiplied by this each update; for example 1.0 becomes 0.9 and then 0.81.
        /// </summary>
        float _fResistance = 0.9f;
        int _nPrevWorldNum = -1;

        float _fVelocity;
        bool _isReachedLeft;
        bool _isReachedRight;
        float _fWorldMaxX;
        float _fWorldMinX;
        
        Transform _target;
        
        SkyObject _sky;
        TintColor _color;

        override protected void _onAwake()
        {
            base._onAwake();

            // For example, with worldWidth 20 the min is -3.75 - (10 - 7.5) = -6.25. With 3 buffer
            // segments and at least 3 worlds to show, the max is 3.75 + 2.5 + 20 * 2 = 46.25.
            _fWorldMinX = -3.75f - (GameConfig.worldWidth/2 - 7.5f);
            // When fewer worlds are shown than there are buffer segments, the right bound covers
            // only the shown worlds.
            if (GameConfig.showMaxWorldNums < GameConfig.worldBgBufferNums)
            {
                _fWorldMaxX = 3.75f + (GameConfig.worldWidth/2 - 7.5f) + GameConfig.worldWidth * (GameConfig.showMaxWorldNums - 1);
            }
            else
            {
                _fWorldMaxX = 3.75f + (GameConfig.worldWidth/2 - 7.5f) + GameConfig.worldWidth * (GameConfig.worldBgBufferNums - 1);

                if(SCENE.STORYWORLD.ToString() == SceneChanger.currentSceneName)
                {
                    // In the story world scene, the right bound is pulled in by 6 units.
                    _fWorldMaxX -= 6.0f;
                }
            }

            _sky = Finder.findChild<SkyObject>( this.transform, "sky" );
            _updateFadeClouds();
            
            Camera cam = GetComponent<Camera>();
            cam.orthographicSize = GlobalUtils.getResolutionFixedCameraSize(cam);
        }

        public Transform target
        {
            get
            {
                return _target;
            }

            // While a target is set, _onUpdate follows its world x. Setting it to null returns the
            // camera to velocity scrolling.
            set
            {
                _target = value;
            }
        }

        public float velocity
        {
            set
            {
                _fVelocity = value;
            }
        }

        public void mouseDrag( float fDelta )
        {
            // A drag cancels inertia. Any fling after the drag has to be set through velocity.
            _fVelocity = 0.0f;

            this.x += fDelta;
            this._updateCoords();

            _updateFadeClouds();
        }

        public void moveCameraX(float posX)
        {
            this.x = posX;
            this._updateCoords();
        }

        void _updateFadeClouds()
        {
            // The world number is the head number plus the segment containing x. With width 20 and
            // x 25, (25 + 10) / 20 = 1.75 truncates to 1, giving head + 1.
            int nWorldNum = GameConfig.worldHeadNum + (int)((this.x + GameConfig.worldWidth/2) / GameConfig.worldWidth);
            if(nWorldNum != _nPrevWorldNum)
            {
            }

            _nPrevWorldNum = nWorldNum;
        }

        override protected void _onUpdate()
        {
            if(null != _target)
            {
                // Following a target skips _updateCoords, so x is not clamped and worldHeadNum
                // does not change.
                this.x = _target.position.x;
                return;
            }

            // Only an exact 0 stops the update. Repeated multiplication by 0.9 reaches 0 only
            // after underflow, so tiny steps continue until then.
            if(_fVelocity.Equals( 0.0f )) return;

            _fVelocity *= _fResistance;
            this.x += _fVelocity;
            this._updateCoords();

            _updateFadeClouds();
        }

        public void updateSkyColor( int nWorldNum )
        {
        }

        void _updateCoords()
        {
            // The flags are reset on every call, so a callback fires only on the call that wraps
            // x.
            _isReachedLeft = false;
            _isReachedRight = false;

            // Below the min, the head number drops by one. At 0 it is clamped, x is pinned to the
            // min and inertia stops; otherwise x jumps to worldWidth / 2 + 3.75 and onReachedRight
            // fires.
            if(_fWorldMinX > this.x)
            {
                GameConfig.worldHeadNum--;
                if(0 > GameConfig.worldHeadNum)
                {
                    GameConfig.worldHeadNum = 0;
                    this.x = _fWorldMinX;
                    _fVelocity = 0.0f;
                }
                else
                {
                    this.x = GameConfig.worldWidth/2 + 3.75f;
                    _isReachedRight = true;
                }
            }
            else if(_fWorldMaxX < this.x)
            {
                GameConfig.worldHeadNum++;
                // Above the max, the head number rises, but head + buffer may not exceed
                // showMaxWorldNums. For example, with showMax 10 and buffer 3, a head of 8 is
                // clamped to 7 and x is pinned to the max; otherwise x moves back one worldWidth
                // and onReachedLeft fires.
                if(GameConfig.worldHeadNum + GameConfig.worldBgBufferNums > GameConfig.showMaxWorldNums)
                {
                    GameConfig.worldHeadNum = GameConfig.showMaxWorldNums - GameConfig.worldBgBufferNums;
                    this.x = _fWorldMaxX;
                    _fVelocity = 0.0f;
                }
                else
                {
                    this.x = _fWorldMaxX - GameConfig.worldWidth;
                    _isReachedLeft = true;
                }
            }

            // At most one of the two callbacks runs per call.
            if(_isReachedRight && null != onReachedRight)
            {
                onReachedRight();
            }
            else if( _isReachedLeft && null != onReachedLeft)
            {
                onReachedLeft();
            }
        }
    }
}
