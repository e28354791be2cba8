/*
 * Runs the intro scene. On wake it hides the intro animator and initializes the manager singleton.
 * Start waits 0.1 seconds, fits the display to the screen aspect, and then shows and plays the
 * start animation. A FinishAniimationEvent component on the animator object calls _nextScene near
 * the end of the current clip. _nextScene moves to the login scene and records the intro
 * first-time-experience step.
 */
using UnityEngine;
using System.Collections;
using Evrera;

namespace Game
{

	public class SceneIntro : MonoBehaviour {
		private class FinishAniimationEvent : MonoBehaviour
		{
			public delegate void _CallEvent ();
			public _CallEvent _finishEvent;

			/// <summary>
			/// Adds an animation event 0.1 seconds before the end of each clip in layer 0's current
			/// clip info; for example, a 2.0 s clip fires at 1.9 s. The event names FinishEvent,
			/// which Unity calls on components of the animator's object, so this component must sit
			/// on that object. A null clip invokes the callback at once and ends the loop.
			/// </summary>
			public void SetLastAnim (ref Animator anim, _CallEvent callback)
			{
				_finishEvent = callback;
				AnimatorClipInfo[] animInfo = anim.GetCurrentAnimatorClipInfo (0);

				// 마지막 프레임에 이벤트 호출
				for (int i = 0; i < animInfo.Length; ++i) {
					AnimationClip clip = animInfo [i].clip;

					if (clip == null) {
						// 애니메이션이 없으면 그냥 호출함.
						if (_finishEvent != null)
							_finishEvent.Invoke ();
						break;
					}

					AnimationEvent evt = new AnimationEvent ();
					evt.time = clip.length - 0.1f;
					evt.functionName = "FinishEvent";
					clip.AddEvent (evt);
				}
			}

			public void FinishEvent ()
			{
				if (_finishEvent != null)
					_finishEvent.Invoke ();
			}
		}

		[SerializeField]
		private Animator _anim;
        Camera _camera;
        GameObject _animation;

		#region 코루틴 인텐션
		/// <summary>
		/// The animator object stays hidden until Start has adjusted the screen.
		/// </summary>
		public void Awake()
		{
			ActiveIPhoneXStatusBar ();
			BaseSingleton<ADBrixManager>.Instance.Init();
            if(_anim != null) _anim.gameObject.SetActive(false);

		}
		private void ActiveIPhoneXStatusBar()
		{
		}
		public IEnumerator Start()
		{
			Application.targetFrameRate = 60;
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			yield return new WaitForSeconds(0.1f);
			float ratio = (float)Screen.width / (float)Screen.height;
			float originRatio = GameConfig.screeSize.x / GameConfig.screeSize.y;

			// If the screen is narrower than the reference aspect, the resolution is kept and the
			// intro camera size is recomputed. Otherwise the width is set to height × 0.5625 in
			// windowed mode; for example, height 1920 gives width 1080.
			if (ratio < originRatio)
			{
				Camera camera = GameObject.Find("introCam").GetComponent<Camera>();
				camera.orthographicSize = GlobalUtils.getResolutionFixedCameraSize(camera);
			}
			else {
				Screen.SetResolution ((int)((float)Screen.height * 0.5625f), (int)Screen.height, false);
			}


			_camera = Finder.find<Camera> ("introCam");
            
            if (_anim != null) {
				_anim.gameObject.SetActive(true);
				_anim.Play ("start");
				// Update(0f) applies the Play at once, so the clip info that SetLastAnim reads
				// belongs to the start state.
				_anim.Update (0f);

				FinishAniimationEvent animEvent = _anim.gameObject.AddComponent<FinishAniimationEvent>();
				if (animEvent != null) {
					// The event must be attached before the clip reaches its end.
					animEvent.SetLastAnim (ref _anim, _nextScene);
				}
				_anim.Play ("start");
			}
        }

        /// <summary>
        /// Event callback: switches to the login scene with both flags false and records the intro
        /// step.
        /// </summary>
        void _nextScene() {
			SceneChanger.instance.change(SCENE.LOGIN, false, false);
			BaseSingleton<ADBrixManager>.Instance.FirstTimeExperience(ADBrixManager.eFirstTimeExperience.start_01_intro);

		}

		#endregion
	}
}
