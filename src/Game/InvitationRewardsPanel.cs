using System.Collections.Generic;
using UnityEngine;
using Api;
using Evrera;
using Evrera.Net;

namespace Game
{
	/// <summary>
	/// Invite tab panel of the social and post windows: how many friends the player has brought
	/// in against the referral milestones, and a button that claims the rewards reached since
	/// the last claim.
	/// </summary>
	public class InvitationRewardsPanel : MonoObject
	{
		private UILabel _txtCount;
		private UIProgressBar _progressbar;
		private ButtonForNGUI _btnReceive;

		private STReferReward[] _referRewards;
		private int _referCurrCount;
		private int _lastRecvReferCount;

		protected override void _onAwake()
		{
			base._onAwake();

			_txtCount = Finder.findChild<UILabel>(transform, "txtCount");
			_progressbar = Finder.findChild<UIProgressBar>(transform, "progressbar");
			_btnReceive = Finder.findChild<ButtonForNGUI>(transform, "btnReceive");
			_btnReceive.onMouseClick = _onReceiveBtn;
			_btnReceive.enable = false;
		}

		public void show()
		{
			gameObject.SetActive(true);
		}

		public void reqHttp()
		{
			Http http = new Http();
			http.send("social/refer/list", "get", _onLoadReferList);
		}

		private void _onLoadReferList(Response res)
		{
			_referRewards = (null == res.result.referRewards) ? new STReferReward[0] : res.result.referRewards;
			_referCurrCount = res.result.referCount;
			_lastRecvReferCount = res.result.lastRecvReferCount;

			_updateUI();
		}

		private void _onReceiveBtn(MouseEvent2D evt)
		{
			Http http = new Http();
			http.send("social/refer/recv", "get", _onReferRecv);
		}

		private void _onReferRecv(Response res)
		{
			_referCurrCount = res.result.referCount;
			_lastRecvReferCount = res.result.lastRecvReferCount;

			STGoodsList[] referRewarded = res.result.referRewarded;
			if (null != referRewarded && 0 < referRewarded.Length)
			{
				ProductInspector.instance.showRewardPop(Languages.instance.find("REWARD_CLEAR_TITLE"), string.Empty, 1, new List<STGoodsList>(referRewarded), true);
			}

			_updateUI();
		}

		/// <summary>
		/// The bar is the share of the largest milestone: 4 invites of 10 give 0.4. Claiming is
		/// open while a milestone lies above the last claim and at or below the current count.
		/// </summary>
		private void _updateUI()
		{
			if (null == _referRewards)
			{
				return;
			}

			int max = 0;
			bool canReceive = false;
			for (int i = 0; i < _referRewards.Length; i++)
			{
				if (max < _referRewards[i].count)
				{
					max = _referRewards[i].count;
				}

				if (_lastRecvReferCount < _referRewards[i].count && _referRewards[i].count <= _referCurrCount)
				{
					canReceive = true;
				}
			}

			_txtCount.text = string.Format("{0}/{1}", _referCurrCount, max);
			_progressbar.value = (0 == max) ? 0f : Mathf.Clamp01(_referCurrCount / (float)max);
			_btnReceive.enable = canReceive;
		}
	}
}
