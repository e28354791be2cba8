/*
 * Shows a time-over or game-over label, picked by the puzzle scene's sub type, in two stages. Show
 * sets up the sprite and dimming, and one second later DelayedShow plays a sound and tweens the
 * label down. When the tween completes, the base indicator's Show runs.
 */
using UnityEngine;
using DG.Tweening;

namespace Game
{
	public class TimeOverIndicator : BaseUIIndicator 
	{
		////////////////////////////////////////////////////////////////
		// const
		////////////////////////////////////////////////////////////////
		const float POS_Y 			= 220.0f;
		/// <summary>
		/// Tags the show tween so onCompleteShowTween can find and kill it by id.
		/// </summary>
		const int TWEEN_SHOW_ID		= 999884;
	
		
		////////////////////////////////////////////////////////////////
		// var
		////////////////////////////////////////////////////////////////
		UISpriteObject		m_spLabel;
		
		
		public override void Show() 
		{		
			// Dimming is forced off for the one-second wait and forced back on in DelayedShow.
			SingletonMonoDispatchObject<ScenePuzzle>.Instance.GetPuzzleUI().UIIndicatorDimmedSettingForced(false);
			if(SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameTypeSub == StageIngameType.Type_InfinityTime)
			{
				m_spLabel.SpriteName = "txt_gameover";
			}else
			{
				m_spLabel.SpriteName = "txt_timeover";
			}
			m_spLabel.MakePixelPerfect();
			
			Vector3 pos = m_spLabel.transform.localPosition;
			pos.y = POS_Y + 100.0f;
			m_spLabel.transform.localPosition = pos;

			// Invoke looks the method up by its string name, so renaming DelayedShow breaks this
			// call.
			Invoke ("DelayedShow", 1.0f);
		}
		
		public void DelayedShow()
		{
			SingletonMonoDispatchObject<ScenePuzzle>.Instance.GetPuzzleUI().UIIndicatorDimmedSettingForced(true);

			visible = true;
			
			
			if(SingletonMonoDispatchObject<ScenePuzzle>.Instance.GameTypeSub == StageIngameType.Type_InfinityTime)
			{
				SoundManager.instance.play("se_70", 0.0f);
			}else
			{
				SoundManager.instance.play ("se_27",0.0f);	
			}
			
			Tween showTween = DOTween.To(onUpdateShowTween, 0.0f, 1.0f, 1.5f)
				.SetId(TWEEN_SHOW_ID)
					.SetEase(Ease.OutCirc)
						.OnComplete (onCompleteShowTween);
		}

		public override void Hide()
		{	
			visible = false;
			base.Hide ();
		}
	
		#region Private

		protected override void _onAwake()
		{
			base._onAwake ();

			m_spLabel = Finder.findChild<UISpriteObject>(transform,"spLabel");
		}

		private void onUpdateShowTween( float _value )
		{
			Vector3 pos = m_spLabel.transform.localPosition;
			// The value runs from 0 to 1 under OutCirc easing, so y goes 220, then 170 at 0.5,
			// then 120 at 1.
			pos.y = POS_Y - 100.0f * _value;
			m_spLabel.transform.localPosition = pos;
		}

		private void onCompleteShowTween()
		{
			if ( DOTween.IsTweening( TWEEN_SHOW_ID ) )
			{
				DOTween.Kill(TWEEN_SHOW_ID);
			}
			
			// The base Show runs only once the slide tween has finished.
			base.Show();
		}

		#endregion
	}
}
