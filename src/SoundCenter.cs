/*
 * Plays sound effects and looping background music through one persistent object that the first
 * GetInstance call creates. SetInit adds one AudioSource for one-shot effects and one looping
 * source for background music, and keeps the object alive across scene loads. Effects go through
 * PlaySound, which may wait first in a coroutine that calls PlaySound again with no delay.
 * Background requests go through BGPlaySound or BGPauseSound(false), which restart the named
 * LoadBGAudioClip coroutine. That coroutine loads the clip, assigns it to bgSource and plays it.
 * Playback is skipped when the matching PlayerSettings flag is off.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SoundCenter : MonoBehaviour
{
	private static SoundCenter m_SoundCenter;
	private GameObject m_EffectSoundObj;	
	/// <summary>
	/// Guards SetInit so that repeated calls do not add extra AudioSources to the same object.
	/// </summary>
	private bool m_IsInit = false;
	private AudioSource m_SoundAudioSrc;
	private AudioSource m_EffectSoundAudioSrc;
	public AudioSource bgSource;
	private float m_BGCurrentTime;
	/// <summary>
	/// Key of the clip that LoadBGAudioClip last started loading; it is compared with new requests
	/// so a track that is already playing is not reloaded.
	/// </summary>
	private string m_BGKey;
	/// <summary>
	/// Last key requested through BGPlaySound, stored even when background sound is disabled, so
	/// that BGPauseSound(false) can later resume that track.
	/// </summary>
	private string m_BGKeyPrev;

    public GameObject CenterObject
    {
        get { return m_EffectSoundObj; }
    }

	public static SoundCenter GetInstance( )
	{
		if( m_SoundCenter == null )
		{
			GameObject _obj = new GameObject( );

			m_SoundCenter = _obj.AddComponent<SoundCenter>( );
			m_SoundCenter.SetInit();
		}
		
		return m_SoundCenter;		
	}

	public void SetInit()
	{
		if( m_IsInit == true )
			return;

		m_IsInit = true;

		gameObject.name = "SoundCenterObj";

		// The first source added takes one-shot effects; the second is the background source,
		// which loops by default.
		m_SoundAudioSrc = gameObject.AddComponent<AudioSource>();
		bgSource = gameObject.AddComponent<AudioSource>();
		bgSource.loop = true;

		DontDestroyOnLoad( gameObject );
	}
	public void DestroySound()
	{
		BGStopSound( );
	}

	/// <summary>
	/// Non-looping clips use PlayOneShot, so repeated effects overlap on one source; looping clips
	/// replace the clip on a separate, lazily created looping source.
	/// </summary>
	public void PlaySound( string p_SndElemKey, bool p_IsLoop = false, float p_Volume = 1f, float p_DelayTime = 0f, float p_Pitch = 1f,
					AudioSource p_AudioSource = null )
	{
        if(PlayerSettings.GetInstance().UseEffectSound == false)
        {
            return;
        }

		if( p_DelayTime > 0 )
		{
			// The coroutine calls back here with zero delay, so the settings check runs again when
			// the sound is actually due.
			StartCoroutine( DelayPlaySound(p_SndElemKey, p_IsLoop, p_Volume, p_DelayTime, p_Pitch, p_AudioSource) );
			return;
		}
		
		try
		{
			AudioClip _ac = Resources.Load( p_SndElemKey ) as AudioClip;
			
			if( p_AudioSource == null )
				p_AudioSource = m_SoundAudioSrc;

			// Volume and pitch are set on the source itself, so they stay in effect for later
			// sounds that use the same source.
			p_AudioSource.volume = p_Volume;
            p_AudioSource.pitch = p_Pitch;
			
			if( p_IsLoop == false )
			{
				p_AudioSource.PlayOneShot( _ac );
			}
			else
			{
				if( m_EffectSoundAudioSrc == null )
				{
					m_EffectSoundAudioSrc = m_EffectSoundObj.AddComponent<AudioSource>();
					m_EffectSoundAudioSrc.loop = true;
				}
				
				m_EffectSoundAudioSrc.clip = _ac;
				m_EffectSoundAudioSrc.Play( );
			}
		}catch( Exception _e )
		{
			// Failures are shown to the user, and they are rethrown only inside the editor.
			MessageBox.GetInstance().ShowMessage( "SoundCenter>PlaySound Exception :" + _e.Message );						
			
			if(Application.isEditor)
			{
				throw new Exception("SoundCenter>PlaySound  Exception", _e);
			}
		}
	}

	IEnumerator DelayPlaySound( string p_SndElemKey, bool p_IsLoop = false, float p_Volume = 1f, float p_DelayTime = 0f, float p_Pitch = 1f,
		AudioSource p_AudioSource = null)
	{
		yield return new WaitForSeconds( p_DelayTime );
		
		PlaySound(p_SndElemKey, p_IsLoop, p_Volume, 0f, p_Pitch, p_AudioSource);
	}
	
	/// <summary>
	/// Stops only the default effect source and the looping effect source; a source passed to
	/// PlaySound by the caller is not stopped here.
	/// </summary>
	public void StopSound( )
	{
		if( m_SoundAudioSrc.isPlaying == true )
			m_SoundAudioSrc.Stop( );

		if( m_EffectSoundAudioSrc != null )
			m_EffectSoundAudioSrc.Stop( );
	}
	
	/// <summary>
	/// Boxed as the single argument of StartCoroutine by name. Async selects LoadAsync over Load,
	/// and BGPlaySound fills it from p_IsBG.
	/// </summary>
	struct AudioLoadRequest 
	{
	    public string ClipName;
	    public bool Async;
		public float Delay;
		public System.Action OnLoaded;

		public AudioLoadRequest(string p_key, bool p_isloop, float p_delaytime, System.Action p_completeAction)
		{
			ClipName = p_key;
			Async = p_isloop;
			Delay = p_delaytime;
			OnLoaded = p_completeAction;
		}
	}

	/// <summary>
	/// Does nothing when the same key is requested while bgSource is playing. For example,
	/// BGPlaySound("A") while A is playing leaves A running, but the same call after a pause or
	/// stop loads and plays A again.
	/// </summary>
	IEnumerator LoadBGAudioClip(AudioLoadRequest p)
	{		
		string _key = p.ClipName;
		
		if(m_BGKey != _key || bgSource.isPlaying ==false)
		{
			m_BGKey = _key;
			
			if(p.Delay > 0)
				yield return new WaitForSeconds(p.Delay);
			
			
			AudioClip _ac = null;
			if( p.Async )
			{
				// BG로 선언된 Audio만 로딩
				ResourceRequest req = Resources.LoadAsync(_key);
				yield return req;
				_ac = req.asset as AudioClip;
			}
			else
			{
				// load audio effect
				_ac = Resources.Load(_key) as AudioClip;
			}
			
			// _ac is null when the resource is missing or is not an AudioClip; Play is still
			// called.
			bgSource.clip = _ac;
			OnCompleteBGAudioSource();
			
			if(p.OnLoaded != null)
			{
				p.OnLoaded();
			}
		}
	}

	public void BGPlaySound( string p_SndElemKey, bool p_IsLoop = true, AudioSource p_AudioSource = null, 
		bool p_IsVoice = false, bool p_IsBG = true, float p_DelayTime = 0f, float p_Pitch = 1f, System.Action p_CompleteAction = null )
	{
		// Recorded before the settings check, so a request made while music is off is remembered.
		m_BGKeyPrev = p_SndElemKey;
        if (PlayerSettings.GetInstance().UseBgSound == false)
        {
            return;
        }

		// A coroutine is stopped by name only if it was started by name, which is why both calls
		// use the string form; this cancels a pending delayed load.
		StopCoroutine("LoadBGAudioClip");
	
		try
		{
			// A supplied source replaces bgSource for every later background call, not just this
			// one.
			if( p_AudioSource != null )
				bgSource = p_AudioSource;

			bgSource.loop = p_IsLoop;
            bgSource.pitch = p_Pitch;
		}catch( Exception _e )
		{
			MessageBox.GetInstance().ShowMessage( "SoundCenter>BGPlaySound Exception :" + _e.Message );						
			
			if(Application.isEditor)
			{
				throw new Exception("SoundCenter>BGPlaySound  Exception", _e);
			}
		}

		StartCoroutine("LoadBGAudioClip", new AudioLoadRequest(m_BGKeyPrev, p_IsBG, p_DelayTime, p_CompleteAction));
	}
	
	public void BGStopSound( AudioSource p_AudioSource = null )
	{
		if( p_AudioSource == null )
			p_AudioSource = bgSource;

		p_AudioSource.Stop( );
	}
	
	/// <summary>
	/// Pausing records the playback time and pauses the source. Resuming goes through
	/// LoadBGAudioClip with asynchronous loading and no delay, using m_BGKeyPrev when no key is
	/// given.
	/// </summary>
	public void BGPauseSound( bool p_IsPause , string p_SndElemKey = null)
	{
		if( p_IsPause == false )
		{
            if (PlayerSettings.GetInstance().UseBgSound == false)
            {
                return;
            }
			if(p_SndElemKey == null)
				p_SndElemKey = m_BGKeyPrev;
				
			StopCoroutine("LoadBGAudioClip");
			
			StartCoroutine("LoadBGAudioClip", new AudioLoadRequest(p_SndElemKey, true, 0f, null));
		}
		else
		{
			m_BGCurrentTime = bgSource.time;
			
			if(bgSource.isPlaying == true)
				bgSource.Pause();
		}	
	}

	public bool IsPlayBGSnd()
	{
		return (bgSource != null && bgSource.isPlaying);
	}

	public bool IsPlayEffectSnd( )
	{
		return (m_EffectSoundAudioSrc != null && m_EffectSoundAudioSrc.isPlaying);
	}

	/// <summary>
	/// Changes only the current bgSource; effect volume is set per PlaySound call.
	/// </summary>
	public void ChangeBGSndVolume( float p_Volume )
	{
		bgSource.volume = p_Volume;
	}

	private void OnCompleteBGAudioSource()
	{
		bgSource.Play();
	}
}
