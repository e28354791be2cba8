using UnityEngine;

/// <summary>
/// One sound of SoundManager on an AudioSource of its own: its code, how many times it plays
/// (loop; 0 or less plays until stopped; music always repeats), after what delay, at what volume and
/// for how long at most (duration; 0 or less is the whole clip).
/// </summary>
public class MonoAudio : MonoBehaviour {
	public string code;
	public bool isBgm;
	public float delay;
	public int loop = 1;
	public float volume = 1f;
	public float duration = -1f;

	private AudioSource _source;
	private int _nRemain;
	private float _fWait;
	private float _fElapsed;
	private bool _isPlaying;
	private bool _isPaused;

	public AudioSource source {
		get {
			if ( null == _source ) {
				_source = gameObject.AddComponent<AudioSource>( );
				_source.playOnAwake = false;
			}
			return _source;
		}
	}

	public bool isPlaying {
		get { return _isPlaying; }
	}

	public bool isPaused {
		get { return _isPaused; }
	}

	public void play( float fMasterVolume ) {
		if ( null == source.clip ) {
			source.clip = Resources.Load<AudioClip>( "sound/" + code );
		}

		source.volume = volume * fMasterVolume;
		source.loop = isBgm || loop <= 0;
		_nRemain = loop;
		_fWait = delay < 0f ? 0f : delay;
		_fElapsed = 0f;
		_isPaused = false;
		_isPlaying = true;

		if ( 0f < _fWait ) {
			source.PlayDelayed( _fWait );
		}
		else {
			source.Play( );
		}
	}

	public void stop( ) {
		_isPlaying = false;
		_isPaused = false;
		source.Stop( );
	}

	public void pause( ) {
		if ( !_isPlaying || _isPaused ) {
			return;
		}
		_isPaused = true;
		source.Pause( );
	}

	public void unpause( ) {
		if ( !_isPaused ) {
			return;
		}
		_isPaused = false;
		source.UnPause( );
	}

	void Update( ) {
		if ( !_isPlaying || _isPaused ) {
			return;
		}

		_fElapsed += Time.deltaTime;
		if ( 0f < duration && _fElapsed - _fWait >= duration ) {
			stop( );
			return;
		}

		if ( source.loop || source.isPlaying || _fElapsed < _fWait ) {
			return;
		}

		// One play ended: play again while plays remain.
		--_nRemain;
		if ( 0 < _nRemain ) {
			source.Play( );
		}
		else {
			_isPlaying = false;
		}
	}
}
