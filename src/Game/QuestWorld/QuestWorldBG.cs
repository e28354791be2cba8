/*
 * Moves one renderer along x opposite to a given distance at twice its rate, relative to the
 * renderer's x captured once in _onAwake.
 */
using System;
using UnityEngine;

namespace Game.QuestWorld
{
    public class QuestWorldBG : Evrera.MonoObject
    {
        bool _initialized;
        float _fPrevDist;
        float _fOriginBackGroundX;
        Renderer _renderer_1;

        protected override void _onAwake()
        {
            if (_initialized) { return; }

            _fOriginBackGroundX = _renderer_1.transform.localPosition.x;
            _initialized = true;
        }

        public void slideBackGround(float fDist)
        {
            // Skips the work when the renderer is missing or the distance has not changed since
            // the last call; a distance of 1 places the renderer 2 units left of its origin.
            if (null == _renderer_1 || fDist.Equals(_fPrevDist)) { return; }

            _renderer_1.transform.localPosition = new Vector3(_fOriginBackGroundX - fDist * 2f, _renderer_1.transform.localPosition.y, _renderer_1.transform.localPosition.z);
            _fPrevDist = fDist;
        }
    }
}
