/*
 * Draws a row of star sprites for a character grade by cloning a template sprite. Every multiple
 * of 6 in the grade's integer value becomes a big star and the remainder becomes small stars.
 * Stars are placed left to right from the template's position. The viewer is then shifted left by
 * half the row's width so the row is centred. Earlier clones are destroyed before each new row is
 * built.
 */
using System;
using UnityEngine;
using Api;
using System.Collections.Generic;

namespace Game
{
	public class GradeViewer : MonoBehaviour
	{
		public GradeViewer.ShowType displayType;
		private const int INT_BIG_STAR = 6;
		private const int MENTAL_BIG_SIZE = 60;
		private const int MENTAL_SMALL_SIZE = 30;
		private const int LARVA_BIG_SIZE = 50;
		private const int LARVA_SMALL_SIZE = 30;
		private int _setBigSize;
		private int _setSmallSize;
		private GameObject _star;
		private List<GameObject> _starList = new List<GameObject>();
		private Vector3 _posThis;

		public GradeViewer()
		{
		}

		/// <summary>
		/// Destroys only the clones kept in _starList; the template passed to gradeToStarCreater is
		/// never added to that list.
		/// </summary>
		private void _destroyChild()
		{
			if (0 < _starList.Count)
			{
				for (int i = 0; i < _starList.Count; i++)
				{
					UnityEngine.Object.Destroy(_starList[i]);
				}
			}
			if (0 < _starList.Count)
			{
				_starList.Clear();
			}
		}
		
		public void updatePosition()
		{
			transform.localPosition = _posThis;
		}

		/// <summary>
		/// LARGE_VIEWER sets both star sizes to 50, and every other display type sets both to 30.
		/// </summary>
		public void gradeToStarCreater(EnumCharacterGrade grade, UISprite star)
		{
			if(displayType == ShowType.LARGE_VIEWER)
			{
				_setBigSize = LARVA_BIG_SIZE;
				_setSmallSize = LARVA_BIG_SIZE;
			}
			else
			{
				_setBigSize = MENTAL_SMALL_SIZE;
				_setSmallSize = MENTAL_SMALL_SIZE;
			}

			switch (grade)
			{
			// NONE and END leave the existing stars and position unchanged.
			case EnumCharacterGrade.NONE:
			case EnumCharacterGrade.END:
				break;
			default:
				_star = star.gameObject;
				_destroyChild();

				// For a grade value of 8: big = 1 and small = 2. With LARGE_VIEWER, calPos = 50 +
				// 50 + 50 = 150, and the viewer moves to x = -75.
				int big = (int)Math.Truncate((double)((int)grade / 6));
				int small = (int)grade % 6;
				int total = big + small;
				int calPos = 0;
				if (0 < big)
				{
					for (int i = 0; i < big; i++)
					{
						calPos += _setBigSize;
					}
				}
				if (0 < small)
				{
					for (int i = 0; i < small; i++)
					{
						calPos += _setSmallSize;
					}
				}
				_star.gameObject.SetActive(true);
				if (big > 0)
				{
					for (int i = 0; i < big; i++)
					{
						UISprite spStar = ((GameObject)UnityEngine.MonoBehaviour.Instantiate(_star)).GetComponent<UISprite>();
						spStar.spriteName = CharacterUISpritePath.STAR_BIG;
						spStar.SetDimensions(_setBigSize, _setBigSize);
						spStar.transform.parent = transform;
						spStar.transform.localScale = UnityEngine.Vector3.one;
						// Big stars step by _setBigSize from the template's x. Small stars start
						// after all the big ones.
						spStar.transform.localPosition = new UnityEngine.Vector3(_star.transform.localPosition.x + _setBigSize * i, _star.transform.localPosition.y, _star.transform.localPosition.z);
						_starList.Add(spStar.gameObject);
					}
				}
				if (small > 0)
				{
					for (int i = 0; i < small; i++)
					{
						UISprite spStar = ((GameObject)UnityEngine.MonoBehaviour.Instantiate(_star)).GetComponent<UISprite>();
						spStar.spriteName = CharacterUISpritePath.STAR_SMALL;
						spStar.SetDimensions(_setSmallSize, _setSmallSize);
						spStar.transform.parent = transform;
						spStar.transform.localScale = UnityEngine.Vector3.one;
						spStar.transform.localPosition = new UnityEngine.Vector3(_star.transform.localPosition.x + _setBigSize * big + _setSmallSize * i, _star.transform.localPosition.y, _star.transform.localPosition.z);
						_starList.Add(spStar.gameObject);
					}
				}
				// The template is active only while it is being cloned, so the clones start active
				// and the template itself stays hidden.
				_star.gameObject.SetActive(false);
				// The position is also stored in _posThis so that updatePosition can restore it
				// later.
				_posThis = new Vector3(-calPos * 0.5f, gameObject.transform.localPosition.y, 0);
				gameObject.transform.localPosition = _posThis;
				break;
			}
		}

		public enum ShowType
		{
			LARGE_VIEWER,

			ITEM,

			END
		}
	}
}
