/*
 * One day's cell in the daily check-in grid. Awake finds the day label, item icon, amount label
 * and check mark by child name. SettingComponent fills them, and AnimationPlay stamps the check
 * mark with DOTween tweens that end in a shake of the owning window.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;

namespace Game
{
	public class DailyCheckDayCompo : MonoBehaviour {
		private UILabel label_Day		;
		private UISprite		spr_Item		;
		private UILabel label_Amount	;
		private UISprite		spr_Complete;

		public void Awake()
		{
			CompoSetting();
		}

		void CompoSetting()
		{
			label_Day		= Finder.findChild<UILabel>(this.transform, "Lebel_Day");
			spr_Item		= Finder.findChild<UISprite>(this.transform, "spr_Item");
			label_Amount	= Finder.findChild<UILabel>(this.transform, "Lebel_ItemNum");
			spr_Complete	= Finder.findChild<UISprite>(this.transform, "spr_Complete");
		}

		/// <summary>
		/// Type 1 labels the day as "Day3"; any other value gives just "3".
		/// </summary>
		public void		SettingComponent(int nDay, string strItem, int nItemAmount, bool bCheck, int Type)
		{
			if( Type == 1 )
			{
				label_Day.text		= string.Format("Day{0}", nDay);
			}
			else
			{
				label_Day.text		= string.Format("{0}", nDay);
			}

			spr_Item.spriteName = GetItemSpriteName(strItem);

			label_Amount.text = string.Format("x{0}", nItemAmount);
			if (bCheck)
			{	
				spr_Complete.gameObject.SetActive(true);	
			}
			else
			{
				spr_Complete.gameObject.SetActive(false);
			}
		}

		public void	SetActiveCompleteSprite(bool bActive)
		{
			spr_Complete.gameObject.SetActive(bActive);
		}

		/// <summary>
		/// Returns an empty sprite name when the item has no row.
		/// </summary>
		string GetItemSpriteName(string strItemName)
		{
			string strSprite = string.Empty;

			MCsvItem row = ProductInspector.instance.findItemRow(strItemName);
			if (null != row)
			{
				strSprite = row.imgcode;
			}

			return strSprite;
		}

		/// <summary>
		/// The mark starts tilted -30° at triple size and settles to 0° and 0.9 scale over 0.25 s.
		/// Both tweens register onCompleteTween, so it runs once per finished tween.
		/// </summary>
		public void	AnimationPlay()
		{
			spr_Complete.transform.localEulerAngles = new Vector3(0f, 0f, -30f);
			spr_Complete.transform.localScale = new Vector3(3f, 3f, 3f);

			Tween TweenRotation		= spr_Complete.transform.DORotate(new Vector3(0f, 0f, 0f), 0.25f);
			Tween TweenScale 		= spr_Complete.transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.25f);

			TweenRotation.OnComplete(this.onCompleteTween);
			TweenScale.OnComplete(this.onCompleteTween);
		}

		/// <summary>
		/// Shakes the window root sideways for 0.2 s while the mark eases to scale 1.
		/// </summary>
		private void	onCompleteTween()
		{
			Tween TweenShake = WindowsManager.instance.getMother(this.transform).transform.DOShakePosition
			(
				0.2f,
				new Vector3(10.0f,0.0f,0.0f),
				30,
				90
			);

			TweenShake.OnComplete(this.onCompleteShake);
			Tween TweebScaleSmall = spr_Complete.transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f);
			SoundManager.instance.play("se_9", 0.2f, 1, 1f, -1f);
		}

		/// <summary>
		/// Puts the window root back at its local origin after the shake.
		/// </summary>
		private void	onCompleteShake()
		{
			WindowsManager.instance.getMother(this.transform).transform.localPosition = new Vector3(0f, 0f, 0f);
		}
	}
}
