/*
 * A world-map background view that, once init runs, finds its two renderers, cloud layer and stage
 * icon set, then polls every 0.1 seconds in a coroutine until the icons report ready before
 * opening and setting initialized. setWorld destroys the previous world's animations, loads new
 * ones and gives both renderers one shared world texture at different vertical offsets. Actors are
 * parented under this object and either lined up as an audience or placed at a stage; reset
 * returns them to the pool. slideBackGround shifts the back renderer for parallax.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Evrera;
using System;

namespace Game
{
    public class StoryWorldBG : MonoObject
    {
        int _nWorldNum;
        Renderer _renderer_0;
        Renderer _renderer_1;
        float _fPrevDist;
        StageIcons _stageIcons;
        GameObject _animation_0;
        GameObject _animation_1;
        GameObject _animation_2;
        Vector3[] _arrOriginCloudsPos;

        public bool initialized;

        float _fOriginBackGroundX;
        Transform _clouds;

        List<BaseActor> _actors;
        int _nAudienceCount;


        public void init()
        {
            // The guard only takes effect once _waitGenerateIcons has set initialized.
            if (initialized) return;
            _onStart();

            _renderer_0 = Finder.findChild<Renderer>(transform, "renderer_0");
            _renderer_1 = Finder.findChild<Renderer>(transform, "renderer_1");
            _clouds = Finder.findChild(transform, "clouds");
            // Starting x of the back renderer; slideBackGround offsets from this value rather than
            // from the current position.
            _fOriginBackGroundX = _renderer_1.transform.localPosition.x;

            _stageIcons = Finder.findChild<StageIcons>(transform, "stageIconSet");
            _actors = new List<BaseActor>();

            StartCoroutine(_waitGenerateIcons());
        }

        public void reset()
        {
            _nAudienceCount = 0;
            // Each actor goes back to ActorPool before the list is cleared, and the audience count
            // restarts at zero so new audience members line up from the first slot.
            for(int i = 0; i < _actors.Count; i++)
            {
                ActorPool.instance.returnToPool(_actors[i]);
                _actors[i] = null;
            }

            _actors.Clear();
            _stageIcons.reset();
        }


        IEnumerator _waitGenerateIcons()
        {
            while (!_stageIcons.initialized)
                yield return new WaitForSeconds(0.1f);

            open(false);
            initialized = true;
        }


        public List<BaseActor> actors
        {
            get { return _actors; }
        }


        public void updateStatus()
        {
            _stageIcons.updateStatus();
        }

        public void beginTimeRewardTimer()
        {
            _stageIcons.beginTimeRewardTimer();
        }

        public void insertActor(BaseActor actor, int nStageNum = -1)
        {
            actor.transform.parent = transform;

            // A jitter from -1.0 to 0.99: Next(-100, 100) yields -100..99, divided by 100. The
            // seed uses integer division, so worldNum 3 gives seed 3 at count 0 and seed 0 from
            // count 3 on, and the same world and count always give the same jitter.
            float fRevision = System.Convert.ToSingle(new System.Random(worldNum / (_nAudienceCount + 1)).Next(-100, 100)) / 100;

            if (nStageNum == -1)
            {
                // Audience members sit 3 units apart starting at -3.5; at count 2 the x is 2.5
                // plus the jitter.
                actor.transform.localPosition = new Vector3(-3.5f + 3 * _nAudienceCount + fRevision, 0.68f, -2.5f);
                _actors.Add(actor);
                LayerManager.ChangeLayers(actor.transform, gameObject.layer);
                // Only audience placement advances the count; actors placed on a stage leave it
                // unchanged.
                _nAudienceCount++;
            }
            else
            {
                // Sets world position, not local, taking the stage icon's position and moving it
                // -0.8 along z.
                actor.transform.position = _stageIcons.getStagePos(nStageNum)
                    + new Vector3(0, 0, -0.8f);
                _actors.Add(actor);
                LayerManager.ChangeLayers(actor.transform, gameObject.layer);
            }

        }

        public StageIcons.StageIcon findStage(int nStageNum)
        {
            return _stageIcons.findStage(nStageNum);
        }

        public void close()
        {
            // Clouds reappear only when GameConfig.showClouds is on.
            if (GameConfig.showClouds)
            {
                _clouds.gameObject.SetActive(true);
            }
        }

        public void open(bool skipAnimation)
        {
            _clouds.gameObject.SetActive(false);

            Transform tfBuilding;

            for (int i = 0; i < _clouds.childCount; i++)
            {
                tfBuilding = _clouds.GetChild(i);
                // Stops any DOTween tweens still running on each cloud child.
                tfBuilding.DOKill();
            }
        }
        
        public void slideBackGround(float fDist)
        {
            // Skips the work when the back renderer is missing or the distance has not changed.
            if (null == _renderer_1 ||
                fDist.Equals(_fPrevDist))
                return;

            // The back layer moves left twice as far as fDist; fDist 0.5 puts it 1 unit left of
            // its origin.
            _renderer_1.transform.localPosition = new Vector3(_fOriginBackGroundX - fDist * 2,
                _renderer_1.transform.localPosition.y,
                _renderer_1.transform.localPosition.z);

            _fPrevDist = fDist;
        }

        public Vector3 getStagePos(int nStageNum)
        {
            return _stageIcons.getStagePos(nStageNum);
        }



        void _unloadAnimation()
        {
            if (null != _animation_0)
                DestroyImmediate(_animation_0);
            if (null != _animation_1)
                DestroyImmediate(_animation_1);
            if (null != _animation_2)
                DestroyImmediate(_animation_2);
        }

        void _loadAnimation(int nWorldNum)
        {
            // The main animation sits at z 1.0 under this object; the two back animations are then
            // reparented under the back renderer so they slide with it.
            _animation_0 = _generateAnimation("animation/worldani_" + nWorldNum, 1.0f);
            _animation_1 = _generateAnimation("animation/worldani_" + nWorldNum + "_back", 3.0f);
            _animation_2 = _generateAnimation("animation/worldani_" + nWorldNum + "_back_2", 3.0f);

            if(null != _animation_1)
            {
                _animation_1.transform.parent = _renderer_1.transform;
                _animation_1.transform.localPosition = new Vector3(0, -0.48f, -1.0f);
            }

            if(null != _animation_2)
            {
                _animation_2.transform.parent = _renderer_1.transform;
                _animation_2.transform.localPosition = new Vector3(0, -0.50f, -1.0f);
            }
        }

        GameObject _generateAnimation(string strAssetPath, float fDepthZ)
        {
            // Returns null when the asset is missing or instantiation fails, so callers null-check
            // the result.
            GameObject go_0 = AssetBundleManager.instance.loadFromFile<GameObject>(strAssetPath);

            if (null == go_0)
                return null;

            GameObject go_1 = Instantiate(go_0);

            if (null == go_1)
                return null;

            go_1.transform.parent = transform;
            go_1.transform.localScale = Vector3.one;
            go_1.transform.localPosition = new Vector3(0, 0.56f, fDepthZ);
            go_1.layer = gameObject.layer;

            return go_1;
        }

        public int worldNum
        {
            get { return _nWorldNum; }
        }
        public void setWorld(int nWorldNum)
        {
            // The previous world's animations are destroyed before the new ones load.
            _unloadAnimation();
            _loadAnimation(nWorldNum);

            int i = nWorldNum;
            Texture2D texture = null;
            texture = AssetBundleManager.instance.loadFromFile<Texture2D>("worldset/world_" + i);

            _nWorldNum = nWorldNum;

            _stageIcons.worldNum = _nWorldNum;

            _renderer_0.material.mainTexture = null;
            _renderer_1.material.mainTexture = null;

            // Both renderers share one texture; the back renderer is offset 0.49 vertically to
            // show a different band of it.
            _renderer_0.material.mainTexture = texture;
            _renderer_1.material.mainTexture = texture;

            _renderer_0.material.mainTextureOffset = new Vector2(0.0f, 0.0f);
            _renderer_1.material.mainTextureOffset = new Vector2(0.0f, 0.49f);
        }
    }
}
