/*
 * Shows a number on its "Text" label, moves up 20 local units over one second with DOTween, then
 * destroys its own object.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

internal class FloatingText : MonoBehaviour {
    private float fAmount;
    private UILabel _text;

	// awake
	public void Awake() {
		_text = Finder.findChild<UILabel> ( transform, "Text" );
	}

	// 텍스트 개시!
    public void print( float fAmount )
    {
		_text.text = fAmount.ToString();
		StartCoroutine( _threadTween() );
    }

	// 위로 이동 후 제거
	IEnumerator _threadTween() {
		transform.DOLocalMoveY( transform.localPosition.y + 20, 1 );

		yield return new WaitForSeconds (1);

		Destroy (gameObject);
	}
}
