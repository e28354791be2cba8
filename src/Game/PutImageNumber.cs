using UnityEngine;

namespace Game
{
	/// <summary>
	/// Draws a number with one digit sprite per place, centred on the object. Inited takes the
	/// number and the gap between the digits' centres.
	/// </summary>
	public class PutImageNumber : MonoBehaviour
	{
		private const int MAX_DIGITS = 4;
		public string spritePrefix = "num_";

		public void Inited(int _number, int _gap)
		{
			string digits = Mathf.Abs(_number).ToString();

			for (int i = 0; i < MAX_DIGITS; ++i)
			{
				UISprite sprite = Finder.findChild<UISprite>(transform, "digit" + i);
				if (null == sprite)
				{
					continue;
				}

				if (i >= digits.Length)
				{
					sprite.gameObject.SetActive(false);
					continue;
				}

				sprite.gameObject.SetActive(true);
				sprite.spriteName = spritePrefix + digits[i];
				sprite.MakePixelPerfect();

				Vector3 pos = sprite.transform.localPosition;
				// Centred: two digits with gap 10 sit at -5 and 5.
				pos.x = _gap * i - (_gap * (digits.Length - 1)) / 2.0f;
				sprite.transform.localPosition = pos;
			}
		}
	}
}
