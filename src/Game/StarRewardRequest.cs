/*
 * Fetches a star-box spin result from the server and keeps it as two lists that callers pop from
 * the front: prize items and won characters. RequestStarReward sends a GET to shop/item/spin2, and
 * the reply goes to _onResponseReward.
 */
using UnityEngine;
using System.Collections.Generic;
using Evrera.Net;
using Api;
using Evrera;

namespace Game
{
	public class StarRewardRequest : MonoBehaviour
	{
		public delegate void __onResponseRewards();
		/// <summary>
		/// Invoked with no null check after each reply is stored, so it must be assigned before
		/// RequestStarReward is called.
		/// </summary>
		public __onResponseRewards onResponseReward;
		public List<STPrize> _prizeItemResult;
		public List<STUserCharacter> _arrUserChar;

		public void RequestStarReward()
		{
			Http req = new Http();
			req.send("shop/item/spin2", "get", _onResponseReward);	
		}

		public STPrize PopFrontReward()
		{
			if(_prizeItemResult.Count == 0)
				return null;
						
			STPrize returnStPrize = _prizeItemResult[0];
			_prizeItemResult.RemoveAt(0);
			
			return returnStPrize;
		}

		public STUserCharacter PopFrontRewardActor()
		{
			if (_arrUserChar == null)
				return null;
			if (_arrUserChar.Count == 0)
				return null;

			STUserCharacter returnUserChar = _arrUserChar[0];
			_arrUserChar.RemoveAt(0);
		
			return returnUserChar;
		}

		void _onResponseReward(Api.Response res) 
		{
			BaseSingleton<ADBrixManager>.Instance.Retention(ADBrixManager.eRetentions.reward_starbox);
			
			// The prize list is replaced on each reply, but characters are appended to any list
			// left over from earlier replies.
			_prizeItemResult = res.result.itemSpinPrize2;

			if (res.result.spinCharacters != null)
			{
				if(_arrUserChar == null)
					_arrUserChar = new List<STUserCharacter>();

				for (int iLoop = 0; iLoop < res.result.spinCharacters.Length; iLoop++)
				{
					_arrUserChar.Add(res.result.spinCharacters[iLoop]);
				}
			}

			onResponseReward();
		}
	}
}
