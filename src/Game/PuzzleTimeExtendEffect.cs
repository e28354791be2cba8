/*
 * Shows the time-plus and time-freeze overlays on the puzzle screen. On awake both are found and
 * hidden. A freeze spawns a "start" particle prefab and pauses it after 0.15 s. The first
 * `UpdateFreezeState` call resumes it and starts the freeze sound, while later calls refresh the
 * gauge and countdown. `HideTimeExtendEffect` spawns an "end" prefab when the freeze is showing,
 * stops that sound and hides both overlays 0.3 s later, and `bHideChaeck` blocks repeat hides in
 * between.
 */
using UnityEngine;

namespace Game
{
	public class PuzzleTimeExtendEffect : Evrera.MonoObject 
	{
		private Transform transTimePlus;
		private Transform transTimeFreeze;
		private ParticleSystem particleEffect;

		private UISpriteObject sprGaugeFreeze;
		private UILabel labelFreezeTime;
		
		private GameObject TimeStopObj;
		private bool bHideChaeck;

		private const string spFreezePath = "spTimeFreeze/spTimeBar";

		protected override void _onAwake()
		{
			base._onAwake();

			transTimePlus = Finder.findChild<Transform>(transform,"spTimePlus");
			transTimeFreeze = Finder.findChild<Transform>(transform,"spTimeFreeze");
			particleEffect = Finder.findChild<ParticleSystem>(transform,"spTimePlus/matchEffect_3");
			particleEffect.playOnAwake = true;

			sprGaugeFreeze = Finder.findChild<UISpriteObject>(transform,spFreezePath + "/spRemainTimeProgress");
			labelFreezeTime = Finder.findChild<UILabel>(transform, spFreezePath + "/textRemainTime");

			transTimePlus.gameObject.SetActive(false);
            transTimeFreeze.gameObject.SetActive(false);

			bHideChaeck = false;
			TimeStopObj = null;
		}

		public void SetTimePlusEffect()
		{
			if(transTimePlus != null)
			{
				transTimePlus.gameObject.SetActive(true);
			}
		}
							
		public void SetTimeFreezeEffect(float fFreezeTime)
		{
			TimeStopObj = Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ingame/pref_Timestop(Start)"));

			TimeStopObj.transform.parent = transTimeFreeze;
			TimeStopObj.transform.localScale = Vector3.one;
			TimeStopObj.transform.localPosition = new Vector3(295.0f,550.0f,0.0f);


			transTimeFreeze.gameObject.SetActive(true);
			// The first label drops the fraction, while later updates show the whole seconds plus
			// one.
			labelFreezeTime.text = ((int)fFreezeTime).ToString();

			TimeStopObj.SetActive(true);
			// Pauses the start particles after 0.15 s so they hold on a frame until the freeze
			// countdown begins.
			Invoke("DelayedPauseTimeStop", 0.15f);
		}
		void DelayedPauseTimeStop()
		{
			ParticleSystem partSyst = TimeStopObj.GetComponent<ParticleSystem>();
			partSyst.Pause(true);
		}

		private void TimeStopEffectMoveEnd(GameObject _obj)
		{
			Destroy(_obj);
		}


		public float GetAnimationTimeTimePlus()
		{
			if(transTimePlus != null)
			{
				float duration = transTimePlus.gameObject.GetComponent<Animation>().GetClip("timePlus").length;
				return duration;
			}
			return 0.0f;
		}

		public void UpdateFreezeState(float fTime , float fFreezeTime)
		{
			sprGaugeFreeze.FillAmount = fTime / fFreezeTime;
			// The gauge is remaining over total time. For example, 2.3 s shows "3", so the label
			// never reads 0 while time remains.
			labelFreezeTime.text = ((int)fTime + 1).ToString();
			if(TimeStopObj != null)
			{
			    ParticleSystem partSyst = TimeStopObj.GetComponent<ParticleSystem>();
				// Resumes only while the particles are paused, so the sound starts once per freeze
				// and not on every update.
				if(partSyst.isPaused )
				{
				    partSyst.Play(true);
					SoundManager.instance.play("se_CG10109", 0, 10);
				}
			}
				
               
		}
		public void HideTimeExtendEffect()
		{
			if(transTimePlus == null)
				return;

			if(!transTimePlus.gameObject.activeSelf && 
			   !transTimeFreeze.gameObject.activeSelf )
			{
				return;
			}

			// Set until `DelayedHideEffect` runs, so a second call within the 0.3 s delay is
			// ignored.
			if( bHideChaeck)
				return;
			
            if(transTimeFreeze.gameObject.activeSelf)
            {
				GameObject tempTimeStopObj = Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ingame/pref_Timestop(End)"));
				
				// The end effect is parented to this object, not `transTimeFreeze`, so it stays
				// visible when the freeze node is turned off.
				tempTimeStopObj.transform.parent = transform;
				tempTimeStopObj.transform.localScale = Vector3.one;
				tempTimeStopObj.transform.localPosition = new Vector3(295.0f,550.0f,0.0f);

				tempTimeStopObj.SetActive(true);

				// Stops the freeze sound that `UpdateFreezeState` started.
				SoundManager.instance.stopByCode("se_CG10109");
				SoundManager.instance.play("se_AFG2656", 0, 1);

            }

			Invoke("DelayedHideEffect", 0.3f);
			bHideChaeck = true;
		}
		private void DelayedHideEffect()
		{
		    transTimePlus.gameObject.SetActive(false);
		    transTimeFreeze.gameObject.SetActive(false);
			bHideChaeck = false;
		}
	}
        			
}
