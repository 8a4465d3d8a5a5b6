/*
 * Base class that keeps every registered audio source of three kinds, menu, effects and music, in
 * static lists shared by all instances and scenes, and sets each one's volume from PlayerPrefs.
 * Subclasses call an add method once their AudioSource exists and the matching remove method when
 * destroyed; notifyAll reapplies the saved settings to every registered source after a change.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundSource : MonoBehaviour {
	/// <summary>
	/// Default levels on the 0 to 10 scale, used while nothing is saved yet.
	/// </summary>
	public const int MENU_SOUND_VOLUME = 3;
	public const int MUSIC_SOUND_VOLUME = 3;
	public const int FX_SOUND_VOLUME = 5;

	protected AudioSource audioSource;
	static List<SoundSource> menuSources;
	static List<SoundSource> FXSources;
	static List<SoundSource> musicSources;

	protected void addToMenuSources(){
		audioSource = this.GetComponent<AudioSource> ();
		if(menuSources == null){
			menuSources = new List<SoundSource>();
		}
		// A SoundMute value of 1 silences; otherwise the level times 0.1 is the volume, e.g. the
		// default 3 gives 0.3.
		if(PlayerPrefs.GetInt("SoundMute",0) == 1){
			audioSource.volume = 0;
		}else{
			audioSource.volume = PlayerPrefs.GetInt("MenuSoundVolume", MENU_SOUND_VOLUME)*0.1f;
		}
		// The list is static, so the entry outlives scene changes until removeFromMenuSources is
		// called.
		menuSources.Add (this);
	}
	protected void addToFXSources(){
		audioSource = this.GetComponent<AudioSource> ();
		if(FXSources == null){
			FXSources = new List<SoundSource>();
		}
		if(PlayerPrefs.GetInt("SoundMute",0) == 1){
			audioSource.volume = 0;
		}else{
			audioSource.volume = PlayerPrefs.GetInt("FXSoundVolume", FX_SOUND_VOLUME)*0.1f;
		}
		FXSources.Add (this);
	}
	protected void addToMusicSources(){
		audioSource = this.GetComponent<AudioSource> ();
		if(musicSources == null){
			musicSources = new List<SoundSource>();
		}
		if(PlayerPrefs.GetInt("SoundMute",0) == 1){
			audioSource.volume = 0;
		}else{
			audioSource.volume = PlayerPrefs.GetInt("MusicSoundVolume", MUSIC_SOUND_VOLUME)*0.1f;
		}
		musicSources.Add (this);
	}

	/// <summary>
	/// Valid only after an add of the same kind has created the list; removing an entry that is not
	/// there changes nothing.
	/// </summary>
	protected void removeFromMenuSources(){
		menuSources.Remove (this);
	}
	
	protected void removeFromFXSources(){
		FXSources.Remove (this);
	}
	
	protected void removeFromMusicSources(){
		musicSources.Remove (this);
	}
	
	/// <summary>
	/// Lists never created are skipped; each registered source's AudioSource, cached when it was
	/// added, gets the same rule as in the add methods.
	/// </summary>
	public static void notifyAll(){
		if(menuSources != null){
			foreach(SoundSource ss in menuSources){
				if(PlayerPrefs.GetInt("SoundMute",0) == 1){
					ss.audioSource.volume = 0;
				}else{
					ss.audioSource.volume = PlayerPrefs.GetInt("MenuSoundVolume", MENU_SOUND_VOLUME)*0.1f;
				}
			}
		}
		if(FXSources != null){
			foreach(SoundSource ss in FXSources){
				if(PlayerPrefs.GetInt("SoundMute",0) == 1){
					ss.audioSource.volume = 0;
				}else{
					ss.audioSource.volume = PlayerPrefs.GetInt("FXSoundVolume", FX_SOUND_VOLUME)*0.1f;
				}
			}
		}
		if(musicSources != null){
			foreach(SoundSource ss in musicSources){
				if(PlayerPrefs.GetInt("SoundMute",0) == 1){
					ss.audioSource.volume = 0;
				}else{
					ss.audioSource.volume = PlayerPrefs.GetInt("MusicSoundVolume", MUSIC_SOUND_VOLUME)*0.1f;
				}
			}
		}
	}
}
