/*
 * Clones a hidden "OriginText" template under the same parent and position and lets each clone
 * animate and remove itself.
 */
using UnityEngine;

public class FloatingTextPrinter : MonoBehaviour {
	FloatingText _originText; // 원본 폰트

	// awake
	public void Awake() {
		if(null == _originText) {
			_originText = Finder.findChild<FloatingText>(transform, "OriginText");

			// The template stays inactive, so only clones are shown, animated and destroyed.
			_originText.gameObject.SetActive(false);
		}
	}

	// 출력 명령문!!!!
	public void print( float fAmount ) {
		FloatingText floatingText = GameObject.Instantiate(_originText);
		floatingText.gameObject.SetActive (true);
		floatingText.transform.parent = _originText.transform.parent;
		floatingText.transform.localPosition = _originText.transform.localPosition;
		floatingText.transform.localScale = Vector3.one;

		// 출력문 짜잔~
		floatingText.print (fAmount);
	}
}
