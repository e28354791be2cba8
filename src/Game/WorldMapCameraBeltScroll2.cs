/*
 * Each update, when both scrollobj and PlayerActor are set, places PlayerActor's local x in
 * proportion to how far scrollobj sits from the StoryWorldMenu centre. The drag, sky and
 * camera-move methods have empty bodies.
 */
using UnityEngine;
using Evrera;
using DG.Tweening;

namespace Game
{
    public class WorldMapCameraBeltScroll2 : MonoObject
    {
        public delegate void __onReached();

        public __onReached onReachedLeft;
        public __onReached onReachedRight;
        public GameObject scrollobj = null;

        float _fVelocity;
        public GameObject PlayerActor = null;

        //이만큼 무빙시키눈다 (기존능 : 1.5)
        public float _flength = 1.5f;
        override protected void _onAwake()
        {
            base._onAwake();
        }
        public float velocity
        {
            set
            {
                _fVelocity = value;
            }
        }
        override protected void _onUpdate()
        {
            base._onUpdate();

            if((null != scrollobj) &&(null != PlayerActor))
            {
                var tmpVector3 = PlayerActor.transform.localPosition;

                // scrollobj must have a parent and a grandparent, and the grandparent must carry a
                // StoryWorldMenu. The component is looked up again on every update.
                StoryWorldMenu stMenu = scrollobj.transform.parent.parent.transform.GetComponent<StoryWorldMenu>();
                var length = stMenu.centerPos - scrollobj.transform.localPosition.x;
                // For example, with centerPos 100 and scrollobj at x -100, length is 200 and rate
                // is 1, so the actor's x becomes 1.5 * 1 * -1 = -1.5, opposite in sign to the
                // offset.
                var rate = length / 200.0f;
                var newvalue = _flength * rate * -1;

                // Only x is replaced; the actor's y and z keep their values.
                tmpVector3.x = newvalue;

                PlayerActor.transform.localPosition = tmpVector3;
            }

        }
        public void mouseDrag( float fDelta )
        {
        }

        public void updateSkyColor( int nWorldNum )
        {
        }

        public void moveCameraX(float posX)
        {
        }
    }
}
