/*
 * Animates numbers shown on NGUI labels, and one sprite fill amount, with coroutines that step a
 * value frame by frame and then invoke aniEnd. play takes all its values as arguments, starts its
 * own coroutine and tracks progress in isPlay. The other animations read shared fields, so
 * aniSetting must first set the label, start and last numbers and delay before the caller passes
 * aniPlay, aniTime or aniOneAdd to StartCoroutine. aniSetting calls initialized, which clears
 * those fields but not _aniNum, so a later run starts its loop test from the value the previous
 * run left.
 */
using System.Collections;
using UnityEngine;

namespace Game
{
    public class LabelAnimation : MonoBehaviour
    {
        /// <summary>
        /// 애니 종료
        /// </summary>
        public delegate void __AniEnd();

        /// <summary>
        /// Invoked at the end of every coroutine in this class. A null value means no callback
        /// runs.
        /// </summary>
        public __AniEnd aniEnd;

        private int _startNum;      // 값
        private int _lastNum;
        private float _startDelay;  // 시작 지연.
        /// <summary>
        /// Current value of the shared-field animations. It is written only by aniPlay(), aniTime
        /// and aniOneAdd.
        /// </summary>
        private float _aniNum;      // 재생 될 값
        private float _duration;    // 속도
        private bool _isPlay;       // 재생중.
        private UILabel _label;

        // 속성.
        public bool isPlay { get { return _isPlay; } }

        /// <summary>
        /// Returns at once, and isPlay turns false only when the coroutine finishes. Each call
        /// starts an independent coroutine on the given label.
        /// </summary>
        public void play(UILabel label, float startValue, float lastValue, float startDelay = 0.0f, float duration = 1.0f)
        {
            _isPlay = true;
            StartCoroutine(_playing(label, startValue, lastValue, startDelay, duration));
        }

        private IEnumerator _playing(UILabel label, float startValue, float lastValue, float startDelay, float duration)
        {
            yield return new WaitForSeconds(startDelay);
            float time = 0f;
            var aniValue = 0.0f;
            // time is clamped to duration, so the last frame shows exactly lastValue. Example:
            // start 0, last 1000, duration 1 and time 0.25 give 250. The int cast truncates, so
            // 999.7 shows as 999. With a duration of 0 the loop never runs and only aniEnd fires.
            while (time < duration)
            {
                time += Time.deltaTime;
                if (time > duration) time = duration;

                int nowValue = (int)Mathf.Lerp(startValue, lastValue, (time / duration));
                // "#,##0" adds group separators, so 12345 shows as 12,345 with a comma separator.
                label.text = (nowValue).ToString("#,##0");
                yield return null;
            }
            
            _isPlay = false;
            if (aniEnd != null)
                aniEnd();
        }

        /// <summary>
        /// 셋팅 먼저 하고.
        /// </summary>
        /// <param name="label">Label.</param>
        /// <param name="starNum">Star number.</param>
        /// <param name="lastNum">Last number.</param>
        public void aniSetting(UILabel label, int starNum, int lastNum)
        {
            initialized();
            _label = label;
            _startNum = starNum;
            _lastNum = lastNum;
        }

        public void aniSetting(UILabel label, int starNum, int lastNum, float startDelay)
        {
            initialized();
            _label = label;
            _startNum = starNum;
            _lastNum = lastNum;
            _startDelay = startDelay;
        }

        public void initialized()
        {
            if (_label != null)
            {
                _label = null;
            }
            _startNum = 0;
            _lastNum = 0;
            _startDelay = 0;
        }

        public IEnumerator aniPlay()
        {
            float _aniTime = 0;

            yield return new WaitForSeconds(_startDelay);

            // The Lerp factor grows by twice the frame time, so the count takes about half a
            // second. Lerp clamps the factor to 1, so _aniNum reaches _lastNum and the loop ends.
            // If _aniNum is already at or above _lastNum, only aniEnd fires.
            while (_aniNum < _lastNum)
            {
                yield return new WaitForSeconds(Time.deltaTime);
                _aniTime += (Time.deltaTime * 2);
                _aniNum = Mathf.Lerp(_startNum, _lastNum, _aniTime);
                _label.text = _aniNum.ToString("#,##0");
            }

            if (aniEnd != null)
                aniEnd();
        }

        /// <summary>
        /// The loop tests the passed aniNum instead of the _aniNum field. _startNum, _lastNum and
        /// _startDelay still come from aniSetting.
        /// </summary>
        public IEnumerator aniPlay(UILabel label, float aniNum)
        {
            float _aniTime = 0;
            _label = label;
            yield return new WaitForSeconds(_startDelay);

            while (aniNum < _lastNum)
            {
                yield return new WaitForSeconds(Time.deltaTime);
                _aniTime += (Time.deltaTime * 2);
                aniNum = Mathf.Lerp(_startNum, _lastNum, _aniTime);
                label.text = aniNum.ToString("#,##0");
            }

            if (aniEnd != null)
                aniEnd();
        }

        /// <summary>
        /// Fills spriteExp from start to end over about half a second. When the fill reaches 1, it
        /// resets to 0 and writes "0" to the label that aniSetting stored.
        /// </summary>
        public IEnumerator onlyCharacterLevelAniPlay(UISprite spriteExp, float start, float end)
        {
            float _aniTime = 0;

            float aniNum = start;

            yield return new WaitForSeconds(_startDelay);

            while (aniNum < end)
            {
                yield return new WaitForSeconds(Time.deltaTime);
                _aniTime += (Time.deltaTime * 2);
                aniNum = Mathf.Lerp(start, end, _aniTime);
                spriteExp.fillAmount = aniNum;
            }

            if (spriteExp.fillAmount >= 1f)
            {
                spriteExp.fillAmount = 0;
                _label.text = "0";
            }

            if (aniEnd != null)
                aniEnd();
        }

        public IEnumerator aniTime()
        {
            yield return new WaitForSeconds(_startDelay);

            // Adds one per wait and shows at least two digits, so 7 becomes "07".
            while (_aniNum < _lastNum)
            {
                yield return new WaitForSeconds(Time.deltaTime);
                _aniNum += 1;
                _label.text = string.Format("{0}", _aniNum.ToString("00"));
            }

            if (aniEnd != null)
                aniEnd();
        }

        public IEnumerator aniOneAdd()
        {
            yield return new WaitForSeconds(_startDelay);

            // Same one-step counter as aniTime but with group separators. A gap of 1000 takes
            // about 1000 waits.
            while (_aniNum < _lastNum)
            {
                yield return new WaitForSeconds(Time.deltaTime);
                _aniNum += 1;
                _label.text = _aniNum.ToString("#,##0");
            }

            if (aniEnd != null)
                aniEnd();
        }
    }
}
