/*
 * Runs a scripted text tutorial over a full-screen dimming button, where each click advances one
 * step. A step with text shows the overlay and disables MonoTouch input; a null step hides the
 * overlay and restores input. The instance getter creates the object from the Tutorial prefab on
 * first use and keeps it across scene loads. When the index passes the last step, the completion
 * callback fires and a static flag makes later calls return early.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialManagerLine : MonoBehaviour {
	public static TutorialManagerLine _instance;
	public static TutorialManagerLine instance {
		get {
			if( null == _instance ) {
				GameObject prefab		= Finder.loadInternalResource<GameObject>( "Prefabs/Tutorial" );
				_instance				= GameObject.Instantiate( prefab ).AddComponent<TutorialManagerLine>();
				_instance.gameObject.transform.position	= Vector3.zero;//look nicely
				_instance.gameObject.transform.localScale= Vector3.one;//look nicely
				GameObject.DontDestroyOnLoad( _instance );
			}
			return _instance;
		}
	}

	public delegate void			__onComleteTutorial();
	public __onComleteTutorial		onComleteTutorial;

	/// <summary>
	/// Static, so once it is set, later instances skip the UI lookup in Awake and every method
	/// returns early.
	/// </summary>
	private static bool				_complete		= false;
	private Button					_dimned;
	private Text					_txt;
	private string[]				_steps;
	/// <summary>
	/// Starts at -1 so that the first call to next() shows step 0.
	/// </summary>
	private int						_iStep			= -1;

	public void Awake() {
		// The null entries hide the overlay and restore input so the player can act. Because the
		// hidden Dimned button can't be clicked, other code has to call next() to continue.
		_steps					= new string[] {
			"welcome, i will teach you how to play",
			"tutorial 1. touch single block",	null,	"weldone!!",
			"tutorial 2. drag more than 2 blocks",	null,	"weldone!!",
			"tutorial 3. make a bingo!",	null,
			"congraturations, enjoy our game:)"
		};
		// _steps is still assigned when complete, so the step getter keeps working.
		if( _complete )
			return;
		_dimned					= Finder.findChild<Button>( this.transform, "Canvas/Dimned" );
		_txt					= Finder.findChild<Text>( _dimned.transform, "Text" );
		_dimned.onClick.AddListener( next );
		_clear();
	}

	private void _show() {
		if( _complete )
			return;
		_dimned.gameObject.SetActive( true );
		_txt.text				= _steps[_iStep];
		MonoTouch.instance.enable	= false;
	}

	private void _clear() {
		if( _complete )
			return;
		_dimned.gameObject.SetActive( false );
		_txt.text				= string.Empty;
		MonoTouch.instance.enable	= true;
	}

	private string _currentStepText() {
		if( _complete )
			return null;
		return _steps[_iStep];
	}

	private bool _isLast() {
		if( _complete )
			return false;
		if( _iStep >= _steps.Length-1 )
			return true;
		return false;
	}

	public void next() {
		if( _complete )
			return;
		_iStep++;
		// There are 10 entries, so the 11th call makes _iStep 10 and completes the tutorial.
		// _clear restores input first, and the callback runs before _complete is set.
		if( _completed() ) {
			_clear();
			if( this.onComleteTutorial != null )
				this.onComleteTutorial();                  
			_complete			= true;
			return;
		}
		if( null == _currentStepText() || string.Empty == _currentStepText() ) {
			_clear();
			return;
		}
		_show();
	}

	public int step {
		get {
			// Clamps to the last index, so after completion the value is 9 instead of 10. Before
			// the first next() it returns -1.
			return _iStep < _steps.Length-1 ? _iStep : _steps.Length-1;
		}
	}

	private bool _completed() {
		if( _iStep >= _steps.Length ) {
			return true;
		}
		return false;
	}
}
