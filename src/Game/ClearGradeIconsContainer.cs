using UnityEngine;
using Evrera;

namespace Game
{
	/// <summary>
	/// The three stars of a stage's clear grade in the stage windows. Grade n lights the first n
	/// stars ("OriginClearGradeIcon_N/SpStar"); 0 shows only their backgrounds.
	/// </summary>
	public class ClearGradeIconsContainer : MonoObject
	{
		private const int STAR_COUNT = 3;

		private UISprite[] _stars;
		private int _nGrade;

		protected override void _onAwake()
		{
			base._onAwake();

			_stars = new UISprite[STAR_COUNT];
			for (int i = 0; i < STAR_COUNT; i++)
			{
				_stars[i] = Finder.findChild<UISprite>(transform, string.Format("OriginClearGradeIcon_{0}/SpStar", i));
				_stars[i].gameObject.SetActive(false);
			}
		}

		public int grade
		{
			get { return _nGrade; }
			set
			{
				_nGrade = value;
				for (int i = 0; i < STAR_COUNT; i++)
				{
					_stars[i].gameObject.SetActive(i < value);
				}
			}
		}
	}
}
