/*
 * Keeps one scene-persistent audio player that fades music tracks in and out on a main source,
 * runs a separate looping source for special sounds, and plays effects from a pool of child
 * sources. Music fading, ducking and unducking all share one coroutine handle, so starting any of
 * them cancels whichever was running. While a current track name is set, Update restarts the music
 * whenever it stops. Sound and music playback are gated by the DBM.res flags at the time each call
 * is made.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent( typeof( AudioSource ) )]
public class SoundManager : MonoBehaviour {
    public bool playAudioOnStart = false;
    public AudioClip sceneMusic;
    public AudioClip[] sfx;

   /// <summary>
   /// Assigned in Awake, so the most recently awakened instance is the one callers reach.
   /// </summary>
   public static SoundManager inst;

    /// <summary>
    /// Volume captured when ducking starts and used as the target when unducking.
    /// </summary>
    float mNormalVolume;
    /// <summary>
    /// Empty means no music is requested, which leaves Update idle.
    /// </summary>
    string mCurrentMusic = string.Empty;
    bool mDucked = false;

    public AudioSource _musicSrc;
    public AudioSource loop2;
    List<AudioSource> _sfxList;

    /// <summary>
    /// Only one fade or duck routine runs at a time through this handle.
    /// </summary>
    IEnumerator _musicCR;

    /// <summary>
    /// Remembers whether music was already ducked when focus was lost, so that regaining focus does
    /// not undo a duck made elsewhere.
    /// </summary>
    bool _pauseDuck = false;
    /// <summary>
    /// Mute state saved by AdMute and restored by AdUnmute.
    /// </summary>
    bool _adMuted = false;  

    void Awake() {
        inst = this;
        GameObject.DontDestroyOnLoad( gameObject );

        _musicSrc = GetComponent<AudioSource>();

        // ADD EXTRA AUDIOSOURCE FOR SPECIAL SOUNDS
        GameObject go = new GameObject();
        // Parenting keeps the new object alive across scene loads along with this one.
        go.transform.parent = _musicSrc.transform;
        loop2 = go.AddComponent<AudioSource>();

        loop2.loop = true; //using as a looping sfx track

        _musicSrc.playOnAwake = false;

        // The pool order decides roles: index 1 serves PlaySfxD, and indices from 2 up serve
        // PlaySfx.
        _sfxList = new List<AudioSource>(transform.FindChild("SFXSources").GetComponentsInChildren<AudioSource>());
        if( playAudioOnStart ) {
			PlayMusic ();
		}

		_pauseDuck = false;
	}

    void OnApplicationFocus( bool focusStatus ) {
        // Focus lost: record the prior duck state, then duck.
        if( !focusStatus ) {
            _pauseDuck = mDucked;
            DuckMusic();
        }
        else if(!_pauseDuck) {
            UnDuckMusic();
        }
    }

	void Update () {
		if( string.IsNullOrEmpty( mCurrentMusic ) ) {
			return;
		}
		if( !_musicSrc.isPlaying ) {
			_musicSrc.Play();
		}
	}

	/// <summary>
	/// Compares names case-insensitively and skips null slots.
	/// </summary>
	public bool DoesExist(string sfxName){
		foreach( AudioClip clip in sfx ) {
			if( null != clip && clip.name.ToLower() == sfxName.ToLower()) {

				return true;
			}
		}

		return false;

	}


	/// <summary>
	/// Rebuilds the array without null entries and renames the clip so name lookups can find it.
	/// Names are not checked for duplicates, and lookups return the first match.
	/// </summary>
	public void AddSFX(string sfxName, AudioClip clip){
		List<AudioClip> tempList = new List<AudioClip>();

		foreach( AudioClip cp in sfx ) {
			if( null != cp) {
				tempList.Add(cp);
			}
		}

		clip.name = sfxName;
		tempList.Add (clip);//add the new sfx to the back of the array


		sfx = tempList.ToArray();	

	}
    public void PlayLoopSpecial(AudioClip clip)
    {
        if (DBM.res.SoundOn == false)
            return;

        loop2.clip = clip;
        loop2.Play();
 
    }


    public void StopSpecial()
    {
        loop2.Stop();
    }

  
    public void PlayMusic () {
        // Fades in with no delay, up to 0.4 volume.
        PlayMusic(sceneMusic, 0, true, 0.4f);
	}

    public void PlayMusic(AudioClip clip) {
        PlayMusic(clip, 0, true, 0.4f);
    }

    /// <summary>
    /// Switches tracks immediately, with no fade.
    /// </summary>
    public void PlayMusicQuick(AudioClip clip) {
        PlayMusic(clip, 0, false, 0.4f);
    }


    /// <summary>
    /// Uses only reserved source 1, stopping whatever it is playing so these sounds never overlap
    /// each other. The pitch stays on that source for later sounds.
    /// </summary>
    public void PlaySfxD(string name, float volume =1.0f, float pitch =1.0f) {
		if (DBM.res.SoundOn == false)
			return;
		
		foreach( AudioClip clip in sfx ) {
			if( null != clip && clip.name.ToLower() == name.ToLower()) {

                //stop looping sf right now
                _sfxList[1].Stop();
                _sfxList[1].PlayOneShot(clip, volume);
                _sfxList[1].pitch = pitch;
				return;
			}
		}
	}

    public void PlaySfx(string name, float volume = 1.0f, float pitch = 1.0f)
    {
        if (DBM.res.SoundOn == false)
            return;

        foreach (AudioClip clip in sfx)
        {
            if (null != clip && clip.name.ToLower() == name.ToLower())
            {

                PlaySfx(clip, volume, pitch);
                return;
            }
        }
    }

    /// <summary>
    /// Takes the first idle source from index 2 up. If every one is busy, the sound is dropped. For
    /// example, with sources 2–4 all playing, nothing plays.
    /// </summary>
    public void PlaySfx( AudioClip clip, float volume =1.0f, float pitch =1.0f) {
		if (DBM.res.SoundOn == false)
			return;

        //start at [2], the lower sources are reserved.
        for (int i = 2; i < _sfxList.Count; i++)
        {
            if (!_sfxList[i].isPlaying)
            {
                _sfxList[i].PlayOneShot(clip, volume);
                _sfxList[i].pitch = pitch;
                break;
            }
        }
	}

	public void PlayMusic(AudioClip clip, float delay, bool fadeMusic, float maxVol = 0.4f) {
		if( null == clip ) {
			StopMusic();
            Debug.LogWarning( "Music clip not found!" );
			return;
		}
		// A second request for the current clip name is ignored; StopMusic clears it.
		if( mCurrentMusic == clip.name ) {
			return;
		}
		if( null != _musicCR ) {
			StopCoroutine( _musicCR );
			_musicCR = null;
		}
		mCurrentMusic = clip.name;
		StartCoroutine( _musicCR = PlayMusicRoutine( clip, delay, fadeMusic, maxVol ) );
	}


	IEnumerator PlayMusicRoutine( AudioClip clip, float delay, bool fadeMusic, float maxVol ) {
      
        bool bMuted = false;
        // Muted tracks still play, so volume fades and Update behave as usual.
        if (DBM.res.MusicOn == false || DBM.res.SoundOn == false)
            bMuted = true;

        _musicSrc.mute = bMuted;

		if( !fadeMusic ) {
			_musicSrc.clip = clip;
			_musicSrc.volume = maxVol;
			_musicSrc.PlayDelayed( delay );
			mDucked = false;
		}
		else {
			// fade music out
			if( _musicSrc.isPlaying ) {
				// Drops by 0.03 per frame, so a fade from 0.4 takes about 14 frames.
				while( _musicSrc.volume > 0 ) {
					_musicSrc.volume -= 0.03f;
					yield return null;
				}
			}

			if( null == clip ) {
				StopMusic();
                Debug.LogWarning( "Music clip not found!" );

				yield break;
			}

			// pause for a bit
			yield return new WaitForSeconds( delay );

			// start playing, slowly fade in
			_musicSrc.clip = clip;
			_musicSrc.Play();

			// Steps overshoot the target (0.39 becomes 0.42), so the volume is snapped to maxVol
			// afterwards.
			while( _musicSrc.volume < maxVol ) {
				_musicSrc.volume += 0.03f;
				yield return null;
			}
			_musicSrc.volume = maxVol;
			// Starting a new track clears any duck.
			mDucked = false;
		}

		yield return null;
	}

	public void StopMusic() {
		if( null != _musicCR ) {
			StopCoroutine( _musicCR );
			_musicCR = null;
		}
		mCurrentMusic = string.Empty;
		_musicSrc.Stop();
	}

	public void AdMute() {
		_adMuted = _musicSrc.mute;
		_musicSrc.mute = true;
	}
	public void AdUnmute() {
		_musicSrc.mute = _adMuted;
	}
	public void MuteAllSound() {
		_musicSrc.mute = true;
	}
    public void UnMuteSound()
    {
        _musicSrc.mute = false;
    }
    /// <summary>
    /// Repeated calls are ignored. The volume captured here may be partial if a fade-in was
    /// interrupted.
    /// </summary>
    public void DuckMusic() {
		if( mDucked ) {
			return;
		}
		mDucked = true;

		if( null != _musicCR ) {
			StopCoroutine( _musicCR );
			_musicCR = null;
		}
		mNormalVolume = _musicSrc.volume;
		StartCoroutine( _musicCR = _DuckMusic() );
	}

	IEnumerator _DuckMusic() {
		// If nothing is playing, the volume is left unchanged.
		if( _musicSrc.isPlaying ) {
			// Stops at about 0.1 rather than silence, roughly ten frames from 0.4.
			while( _musicSrc.volume > 0.1f ) {
				_musicSrc.volume -= 0.03f;
				yield return null;
			}
		}
	}

	public void UnDuckMusic() {
		if( !mDucked ) {
			return;
		}
		mDucked = false;

		if( null != _musicCR ) {
			StopCoroutine( _musicCR );
			_musicCR = null;
		}
		StartCoroutine( _musicCR = _UnDuckMusic() );
	}
	IEnumerator _UnDuckMusic() {
		// When nothing is playing, mNormalVolume is not restored here.
		if( _musicSrc.isPlaying ) {
			while( _musicSrc.volume < mNormalVolume ) {

                    _musicSrc.volume += 0.03f;
                yield return null;
			}
			_musicSrc.volume = mNormalVolume;
		}
		
	}
}
