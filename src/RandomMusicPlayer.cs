using UnityEngine;

/// <summary>
/// Music source of the main menu: registers for the music volume and plays a clip picked at
/// random from Resources/Music.
/// </summary>
public class RandomMusicPlayer : SoundSource {

	void Start () {
		addToMusicSources ();
		Object[] clips = Resources.LoadAll ("Music", typeof(AudioClip));
		audioSource.clip = (AudioClip)clips [Random.Range (0, clips.Length)];
		audioSource.Play ();
	}

	void OnDestroy () {
		removeFromMusicSources ();
	}
}
