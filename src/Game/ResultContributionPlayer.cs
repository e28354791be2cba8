using UnityEngine;
using Evrera;

namespace Game
{
	/// <summary>
	/// One player's contribution in the co-op result: picture, name and share of the removed
	/// blocks as a percentage and a bar. Setting contributionData draws it at once, so the same
	/// data object can be changed and given to the next slot.
	/// </summary>
	public class ResultContributionPlayer : MonoObject
	{
		private UITexture _picProfile;
		private UILabel _txtName;
		private UILabel _txtRate;
		private UIProgressBar _progRate;

		protected override void _onAwake()
		{
			base._onAwake();

			_picProfile = Finder.findChild<UITexture>(transform, "picProfile");
			_txtName = Finder.findChild<UILabel>(transform, "txtName");
			_txtRate = Finder.findChild<UILabel>(transform, "txtRate");
			_progRate = Finder.findChild<UIProgressBar>(transform, "progRate");
		}

		/// <summary>
		/// The share is mine / (mine + other): 63 and 37 give 63%.
		/// </summary>
		public ContributionData contributionData
		{
			set
			{
				if (null == value)
				{
					return;
				}

				_txtName.text = value.displayName;
				ProfileLoaderManager.instance.load(value.mid, value.profilePath, _picProfile);

				int total = value.myRemovedBlock + value.otherRemovedBlock;
				float rate = (0 == total) ? 0f : (float)value.myRemovedBlock / total;
				_txtRate.text = string.Format("{0}%", Mathf.RoundToInt(rate * 100f));
				_progRate.value = rate;
			}
		}
	}
}
