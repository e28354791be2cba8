using System.Collections.Generic;
using UnityEngine;
using Game;

/// <summary>
/// Plays the game's music and sound effects by their code ("bgm_1", "se_6" …), each code on an
/// audio of its own. Codes that start with "bgm" are music: one plays at a time and it repeats.
/// The volumes are the player's settings in the local cache; at 0 nothing of that kind plays.
/// </summary>
public class SoundManager : BaseSingleton<SoundManager> {
	public static SoundManager instance {
		get { return Instance; }
	}

	private const string BGM = "bgm";
	private const string SE = "se";

	private List<MonoAudio> _audios = new List<MonoAudio>( );
	private string _strLastBgm = null;

	public MonoAudio play( string code, float delay = 0f, int loop = 1, float volume = 1f, float duration = -1f ) {
		MonoAudio audio = Load( code, delay, loop, duration );
		if ( null == audio ) {
			return null;
		}
		audio.volume = volume;
		play( audio );
		return audio;
	}

	public void play( MonoAudio audio ) {
		if ( null == audio ) {
			return;
		}

		if ( audio.isBgm ) {
			_strLastBgm = audio.code;
			// One music at a time.
			for ( int i = 0; i < _audios.Count; ++i ) {
				if ( _audios[ i ] != audio && _audios[ i ].isBgm && _audios[ i ].isPlaying ) {
					_audios[ i ].stop( );
				}
			}
		}

		float master = _volume( audio.isBgm );
		if ( 0f >= master ) {
			return;
		}
		audio.play( master );
	}

	/// <summary>
	/// Prepares a sound without playing it; play(MonoAudio) starts it.
	/// </summary>
	public MonoAudio Load( string code, float delay = 0f, int loop = 1, float duration = -1f ) {
		if ( string.IsNullOrEmpty( code ) ) {
			return null;
		}

		// Each code keeps its one audio.
		MonoAudio audio = _find( code );
		if ( null == audio ) {
			GameObject go = new GameObject( "audio_" + code );
			go.transform.parent = transform;
			audio = go.AddComponent<MonoAudio>( );
			audio.code = code;
			audio.isBgm = code.StartsWith( BGM );
			_audios.Add( audio );
		}
		audio.delay = delay;
		audio.loop = loop;
		audio.duration = duration;
		return audio;
	}

	/// <summary>
	/// Plays an effect once its delay (less than 0 is none) has passed, at _soundVol (less than 0
	/// is full).
	/// </summary>
	public MonoAudio playSE( string code, float delay = 0f, int loop = 1, float _soundVol = -1f ) {
		return play( code, delay, loop, _soundVol < 0f ? 1f : _soundVol );
	}

	/// <summary>
	/// "bgm" stops the music, "se" every effect, any other code the sounds of that code.
	/// </summary>
	public void stop( string code ) {
		if ( BGM == code || SE == code ) {
			bool isBgm = BGM == code;
			for ( int i = 0; i < _audios.Count; ++i ) {
				if ( _audios[ i ].isBgm == isBgm ) {
					_audios[ i ].stop( );
				}
			}
			return;
		}
		stopByCode( code );
	}

	public void stopByCode( string code ) {
		for ( int i = 0; i < _audios.Count; ++i ) {
			if ( _audios[ i ].code == code ) {
				_audios[ i ].stop( );
			}
		}
	}

	public void pause( string code ) {
		for ( int i = 0; i < _audios.Count; ++i ) {
			if ( _audios[ i ].code == code ) {
				_audios[ i ].pause( );
			}
		}
	}

	public void unpause( string code ) {
		for ( int i = 0; i < _audios.Count; ++i ) {
			if ( _audios[ i ].code == code ) {
				_audios[ i ].unpause( );
			}
		}
	}

	/// <summary>
	/// Plays again the music that played last, unless it is playing.
	/// </summary>
	public void resumeBgm( ) {
		if ( string.IsNullOrEmpty( _strLastBgm ) ) {
			return;
		}

		for ( int i = 0; i < _audios.Count; ++i ) {
			if ( _audios[ i ].code == _strLastBgm && _audios[ i ].isPlaying ) {
				return;
			}
		}
		play( _strLastBgm );
	}

	private MonoAudio _find( string code ) {
		for ( int i = 0; i < _audios.Count; ++i ) {
			if ( null != _audios[ i ] && _audios[ i ].code == code ) {
				return _audios[ i ];
			}
		}
		return null;
	}

	private float _volume( bool isBgm ) {
		return isBgm ? (float)LocalCache.instance.m.bgmVolume : (float)LocalCache.instance.m.seVolume;
	}
}
