/*
 * Fetches time-box rewards in two chained GET requests and queues the resulting prizes so callers
 * can take them one at a time. ReqeustRewardCan starts the first request, and its callback fires
 * the second without inspecting the reply. Only a successful second reply fills _prizeItemResult
 * and raises onResponseReward, so onResponseReward must be assigned before starting.
 */
using Evrera;
using Evrera.Net;
using System.Collections.Generic;

namespace Game
{
	public class RequestTimeReward
	{
		public delegate void __onResponseRewards();
		public RequestTimeReward.__onResponseRewards onResponseReward;
		public List<Api.STPrize> _prizeItemResult;
		public RequestTimeReward()
		{
		}

		public void ReqeustRewardCan()
		{
			this._reqRewardList();
		}

		public Api.STPrize PopFrontReward()
		{
			// Returns null once the queue is drained, so callers can pop until null.
			if (this._prizeItemResult.Count == 0)
			{
				return null;
			}
			Api.STPrize result = this._prizeItemResult[0];
			this._prizeItemResult.RemoveAt(0);
			return result;
		}

		private void _reqRewardList()
		{
			Http http = new Http();
			http.send("shop/product/itemSpin", "get", new Http.__CallBack(this._onLoadRewardList));
		}

		private void _onLoadRewardList(Api.Response res)
		{
			this._reqRewards();
		}

		private void _reqRewards()
		{
			Http http = new Http();
			http.send("shop/item/spin", "get", new Http.__CallBack(this._onResponseRewards));
		}

		private void _onResponseRewards(Api.Response res)
		{
			if (res.code != 200 || res.msg != "SUCCESS")
			{
				MonoConsole.error(new object[]
				{
					string.Concat(new object[]
					{
						"Error Api ",
						res.api,
						" Code : ",
						res.code,
						"Msg : ",
						res.msg
					})
				});
				return;
			}
			BaseSingleton<ADBrixManager>.Instance.Retention(ADBrixManager.eRetentions.reward_timebox);
			this._prizeItemResult = res.result.itemSpinPrize;
			this.onResponseReward();
		}
	}
}
