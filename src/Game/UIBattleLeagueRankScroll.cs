/*
 * Shows one league's ranking as an endless scrolling list, with rows 130 units apart cloned from a
 * hidden template. SetModelList replaces the whole model list, then syncs and redraws from the
 * first row. Each GridItem renders one STUserMatch with its rank, name and score, plus a marker on
 * the player's own entry.
 */
using UnityEngine;
using Evrera;
using System.Collections.Generic;
using Evrera.Net;
using Api;

namespace Game
{
	public class UIBattleLeagueRankScroll : EndlessScrollView2
	{
		class GridItem : GridItemBase2
		{
			private UILabel _txtRank;
			private UILabel _txtName;
			private UILabel _txtScore;
			private UITexture _txProfile;
			private UISprite _spRank;
			private UISprite _spMe;

			private const string matchRanking = "matchRanking";

			/// <summary>
			/// Name colours: index 0 for other players, index 1 for the player's own row.
			/// </summary>
			private Color[] _colorName = { new Color(142f/255f,82f/255f, 59f/255f), new Color(61f/255f,194f/255f, 227f/255f)};

			protected override void _onAwake ()
			{ 
				base._onAwake();
				initInstance ();
			}

			private void initInstance()
			{
				_txtRank = Finder.findChild<UILabel> (transform, "txtRank");
				_txtName = Finder.findChild<UILabel> (transform, "txtName");
				_txtScore = Finder.findChild<UILabel> (transform, "txtScore");
				_txProfile = Finder.findChild<UITexture> (transform, "profilePic");
				_spRank = Finder.findChild<UISprite> (transform, "spRank");
				_spMe = Finder.findChild<UISprite> (transform, "me");
			}

			public override void display ()
			{
				if(param == null)
					return;

				// param is cast with as, so a model of another type gives null here.
				STUserMatch userMatch = param as STUserMatch;

				int rank = userMatch.matchRanking.ranking;
				_txtName.text = userMatch.matchRanking.gameFriend.displayName;
				_spMe.gameObject.SetActive(userMatch.matchRanking.mine);

				if(userMatch.matchRanking.mine) //NOTE. 나 일때 
				{
					_txtName.color = _colorName[1];
				}
				else
				{
					_txtName.color = _colorName[0];
				}

				// Ranks of 3 and below, including 0 or negative values, use a medal sprite named
				// after the number; for example rank 2 gives "ic_rank_2". Higher ranks show the
				// number as text.
				if (rank <= 3)
				{
					_spRank.enabled = true;
					_txtRank.text = string.Empty;
					_spRank.spriteName = "ic_rank_" + rank.ToString();
				}
				else
				{
					_txtRank.text = rank.ToString();
					_spRank.enabled = false;
				}

				_txtScore.text = userMatch.matchRanking.score.ToString("N0");

			}

			protected override void _onSetModel ()
			{

			}
		}

		List<BaseModel> _models = new List<BaseModel> ();

		protected override void _onAwake ()
		{
			base._onAwake ();

			cellSpaceY = 130;
			itemType = typeof(GridItem);
			itemOrigin = Finder.findChild (this.transform, "grid/itemOrigin");
			// The template stays hidden, so only the clones the scroll view creates are visible.
			itemOrigin.gameObject.SetActive(false);
		}

		public void SetModelList(STUserMatch[] arrUserMatch)
		{
			// The same list is reused and emptied first, so an empty array clears the view.
			_models.Clear ();

			for (int i = 0; i < arrUserMatch.Length; i++) 
			{
				_models.Add (arrUserMatch[i]);
			}

			setModels (_models);
			this.sync ();
			this.display (0);
		}
	}
}
