using UnityEngine;
using System.Collections;

/// <summary>
/// Functions for playing sounds, music and audio clips.
/// </summary>
public class GameAudio 
{
	// Classes
	public Main main;
	
	// Variables
	public AudioSource asMusic;
	public AudioSource asSoundFX;
	private GameMusic gmCurrent = GameMusic.none;
	public ArrayList audioClips;
	
	private AudioClip ac;
	private SoundFX sfx;
	private GameObject go;
	private AudioSource source;

	
	#region Init
	// Initializes all variables.
	public void Init(Main csMain)
	{
		main = csMain;
		asMusic = main.asMusic;
		asSoundFX = main.asSoundFX;
		audioClips = new ArrayList();
		
		LoadSounds();
	}
	
	
	// Precache sounds
	public void LoadSounds()
	{
		// The list index equals the SoundFX value, so clips must be added in enum order from 0 up
		// to SoundFX.length; a missing resource still adds null to keep later indices aligned.
		for(int i=0;i<(int)SoundFX.length;i++)
		{
			sfx = (SoundFX)i;
			
			ac = Resources.Load(sfx.ToString(), typeof(AudioClip)) as AudioClip;
			audioClips.Add(ac);
		}
	}
	
	#endregion
	
	#region Music

	// Stop music
	public void MusicStop()
	{
		asMusic.Stop();
		gmCurrent = GameMusic.none;
	}
	
	
	// Play specific music
	public bool MusicPlay(GameMusic gmMusic)
	{
		return MusicPlay(gmMusic, true, 0.7f);
	}
	
	
	// Play specific music
	public bool MusicPlay(GameMusic gmMusic, bool loop, float vol)
	{
		if(!main.bMusic)
			return false;
		
		// Asking for the track already playing returns false without restarting it.
		if(gmMusic==gmCurrent)
			return false;
		
		// Recorded before loading, so a failed load still counts as current until MusicStop resets
		// it.
		gmCurrent = gmMusic;
		
		asMusic.clip = Resources.Load(gmMusic.ToString(), typeof(AudioClip)) as AudioClip;
		asMusic.loop = loop;
		asMusic.volume = vol;
		asMusic.Play();
		return true;
	}
	
	#endregion
	
	#region Audio clips

	// Playes sound.
	public void PlaySound(SoundFX sndFX, float volume)
    {
		// PlayOneShot layers clips on the shared source without replacing its clip, so StopSound
		// will not cut these off.
		asSoundFX.PlayOneShot((AudioClip)audioClips[(int)sndFX], volume);
	}
	
	
	// Playes sound.
	public void PlaySound(SoundFX sndFX)
    {
		PlaySound(sndFX, 1f);
	}
	
	
	// Playes sound and returns Audiosource for other manipulations.
	public AudioSource PlayAudioClip(SoundFX sndFX, float volume, float pitch)
	{
		// A separate temporary object lets the caller change volume or pitch of this one sound
		// without touching the shared source.
		go = new GameObject("audio_" + sndFX.ToString());
		go.transform.position = asSoundFX.transform.position;
		source = go.AddComponent(typeof(AudioSource)) as AudioSource;
		source.clip = (AudioClip)audioClips[(int)sndFX];
		source.volume = volume;
		source.pitch = pitch;
		source.Play();
		// Destroyed once the clip has played at this pitch.
		Object.Destroy(go, source.clip.length / pitch);
		return source;
	}
	
	
	// Playes sound with Stop function.
	public void PlaySoundWithStop(SoundFX sndFX)
	{
		// Replaces the shared source's clip, so only one such stoppable sound plays at a time.
		asSoundFX.clip = (AudioClip)audioClips[(int)sndFX];
		asSoundFX.Play();
	}
	
	
	// Stops sound with PlaySoundWithStop.
	public void StopSound()
	{
		asSoundFX.Stop();
		asSoundFX.clip = null;
	}

	#endregion
}
