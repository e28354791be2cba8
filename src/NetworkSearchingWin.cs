/*
 * Busy overlay: Awake finds a spinner child and a "txt" label once, Update turns the spinner each
 * frame, and SetText writes to the label.
 */
using UnityEngine;


public class NetworkSearchingWin : MonoBehaviour
{
	private Transform	_sprite;
	private UILabel		uiLabel;
	
	// for effect
	private int			_nFrameCount;

	public NetworkSearchingWin ()
	{
		
	}
	
	public void Awake ()
	{
		if (null != _sprite)
		{
			return;
		}
		_sprite = Finder.findChild(transform, "sprite");
		if( null == _sprite )
		{
			// Without a child named "sprite", this loop leaves the last child as the spinner; with
			// no children it stays null and Update does nothing.
			for( int i = 0 ; i < transform.childCount ; ++i )
			{
				_sprite = transform.GetChild( i );
			}
		}
		
		uiLabel = Finder.findChild<UILabel>(transform, "txt");
	}

	// Update is called once per frame
	public void Update ()
	{
		if (null == _sprite)
		{
			return;
		}
		_sprite.Rotate( new Vector3(0,0,-3) );
	}
	
	public void SetText( string text )
	{
		uiLabel.text = text;
	}

}
