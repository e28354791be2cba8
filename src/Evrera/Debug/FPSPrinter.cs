/*
 * Shows a running frame rate in a small GUI text field. Each OnGUI call adds one sample, and every
 * half second the average is formatted and the totals reset.
 */
using UnityEngine;

namespace Evrera.Debug
{
	public class FPSPrinter : MonoBehaviour
	{
		public void Start()
		{
            _fTimeleft = _fUpdateInterval;
		}

        void _calculate()
        {
            _fTimeleft -= Time.deltaTime;
            // timeScale / deltaTime gives one per-frame rate; summing these and dividing by the
            // frame count averages them over the interval.
            _fAccum += Time.timeScale / Time.deltaTime;
            ++_iFrames;

            // Interval ended - update GUI text and start new interval
            if (_fTimeleft <= 0.0)
            {
                // display two fractional digits (f2 format)
                _sOutput = (_fAccum / _iFrames).ToString("f2");

                _fTimeleft = _fUpdateInterval;
                _fAccum = 0f;
                _iFrames = 0;
            }
        }

        float _fAccum = 0.0f;
        float _fTimeleft = 0.0f;
        int _iFrames = 0;
        string _sOutput = string.Empty;
        float _fUpdateInterval = 0.5f;

        Rect _rect = new Rect(0f, 0f, 40f, 20f);
		public void OnGUI()
		{
            _calculate();
            _sOutput = GUI.TextField(_rect, _sOutput);
		}
	}
}
