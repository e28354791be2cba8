/*
 * Animates the four board-edge sprites into view. On awake it finds child sprites named spBottom,
 * spTop, spLeft and spRight. PlayAnim snaps each sprite 100 units outward, shows the object,
 * starts a 0.8 s shake on each sprite, and runs a 0.8 s tween from 0 to 1 whose onUpdateEnable
 * callback slides every sprite inward to its visible position. The shake and the slide both write
 * localPosition during the same 0.8 s. Stop kills the slide tween by TWEEN_ID and the shakes by
 * transform.
 */
using UnityEngine;
using Evrera;
using DG.Tweening;

namespace Game
{
    public class BoardEdge : MonoObject
    {
        /// <summary>
        /// Each DISABLE value is 100 units farther from the centre than the matching VISIBLE value.
        /// onUpdateEnable interpolates between the two.
        /// </summary>
        const float VISIBLE_BOTTOM_POS_Y = -562.0f;
        const float VISIBLE_TOP_POS_Y = 511.0f;
        const float VISIBLE_LEFT_POS_X = 349.0f;
        const float VISIBLE_RIGHT_POS_X = -355.0f;

        const float DISABLE_BOTTOM_POS_Y = -662.0f;
        const float DISABLE_TOP_POS_Y = 611.0f;
        const float DISABLE_LEFT_POS_X = 449.0f;
        const float DISABLE_RIGHT_POS_X = -455.0f;
        

        UISpriteObject m_spBottom;
        UISpriteObject m_spTop;
        UISpriteObject m_spLeft;
        UISpriteObject m_spRight;

        /// <summary>
        /// This id tags the slide tween so it can be killed with DOTween.Kill without keeping a
        /// reference to it.
        /// </summary>
        const int TWEEN_ID = 312300;

        /// <summary>
        /// All four named children must exist, because PlayAnim, Stop and onUpdateEnable
        /// dereference these fields without null checks.
        /// </summary>
        protected override void _onAwake()
        {
            base._onAwake();

            m_spBottom = Finder.findChild<UISpriteObject>(this.transform, "spBottom");
            m_spTop = Finder.findChild<UISpriteObject>(this.transform, "spTop");
            m_spLeft = Finder.findChild<UISpriteObject>(this.transform, "spLeft");
            m_spRight = Finder.findChild<UISpriteObject>(this.transform, "spRight");
        }

        public void PlayAnim()
        {
            Vector3 bottompos = m_spBottom.transform.localPosition;
            Vector3 toppos = m_spTop.transform.localPosition;
            Vector3 leftpos = m_spLeft.transform.localPosition;
            Vector3 rightpos = m_spRight.transform.localPosition;

            // 강ㅈ로 비활성화 시키고 
            bottompos.y = DISABLE_BOTTOM_POS_Y;
            // Only one axis per sprite is reset; each sprite's other coordinates keep their
            // current values.
            toppos.y = DISABLE_TOP_POS_Y;
            leftpos.x = DISABLE_LEFT_POS_X;
            rightpos.x = DISABLE_RIGHT_POS_X;
            m_spBottom.transform.localPosition = bottompos;
            m_spTop.transform.localPosition = toppos;
            m_spLeft.transform.localPosition = leftpos;
            m_spRight.transform.localPosition = rightpos;

            this.visible = true;

            // 상하좌우로 흔들기!
            var shakeTweeenBottom = m_spBottom.transform.DOShakePosition(0.8f, new Vector3(25f, 0f, 0f), 30, 90f, false);
            // Top and bottom shake along x, while left and right shake along y. Each shake has
            // strength 25, vibrato 30 and randomness 90, and lasts 0.8 s, matching the slide.
            // These tweens are bound to the transforms, which is how Stop finds them.
            var shakeTweeenTop = m_spTop.transform.DOShakePosition(0.8f, new Vector3(25f, 0f, 0f), 30, 90f, false);
            var shakeTweeenLeft = m_spLeft.transform.DOShakePosition(0.8f, new Vector3(0f, 25f, 0f), 30, 90f, false);
            var shakeTweeenRight = m_spRight.transform.DOShakePosition(0.8f, new Vector3(0f, 25f, 0f), 30, 90f, false);
            
           // The tween drives the value from 0 to 1 over 0.8 s with InCubic easing, so the slide
           // starts slowly and speeds up at the end.
           var moveTweenEnable =  DOTween.To(onUpdateEnable, 0f, 1f, 0.8f).SetId(TWEEN_ID).SetEase(Ease.InCubic)
                .OnComplete(onCompleteEnableShow);
            
        }

        public void Stop()
        {
            DOTween.Kill(TWEEN_ID);

            DOTween.Kill(m_spBottom.transform);
            DOTween.Kill(m_spTop.transform);
            DOTween.Kill(m_spLeft.transform);
            DOTween.Kill(m_spRight.transform);
        }

        void onUpdateEnable(float _value)
        {
             Vector3 bottompos = m_spBottom.transform.localPosition;
            Vector3 toppos = m_spTop.transform.localPosition;
            Vector3 leftpos = m_spLeft.transform.localPosition;
            Vector3 rightpos = m_spRight.transform.localPosition;

            // Each sign is chosen so the sprite moves inward. For example, at _value 0.5 the
            // bottom sits at -662 + 100 * 0.5 = -612, and at 1 it reaches -562. The top goes from
            // 611 to 511 by subtracting.
            bottompos.y = DISABLE_BOTTOM_POS_Y + Mathf.Abs(VISIBLE_BOTTOM_POS_Y - DISABLE_BOTTOM_POS_Y) * _value;
            toppos.y = DISABLE_TOP_POS_Y - Mathf.Abs(VISIBLE_TOP_POS_Y - DISABLE_TOP_POS_Y) * _value;
            leftpos.x = DISABLE_LEFT_POS_X - Mathf.Abs(VISIBLE_LEFT_POS_X - DISABLE_LEFT_POS_X) * _value;
            rightpos.x = DISABLE_RIGHT_POS_X + Mathf.Abs(VISIBLE_RIGHT_POS_X - DISABLE_RIGHT_POS_X) * _value;

            m_spBottom.transform.localPosition = bottompos;
            m_spTop.transform.localPosition = toppos;
            m_spLeft.transform.localPosition = leftpos;
            m_spRight.transform.localPosition = rightpos;
        }

        void onCompleteEnableShow()
        {
             // When the slide finishes, this kills the id-tagged tween. The shake tweens are not
             // affected.
             DOTween.Kill(TWEEN_ID);
        }

        void onCompleteEnableStop()
        {
            DOTween.Kill(TWEEN_ID);
        }
    }
}
