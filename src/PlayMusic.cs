/*
 * Creates a new object holding a 2D source for the clip and hands it to AudioManager, either at
 * once or after delay seconds of real time, optionally fading volume from 0 to 1 with iTween.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;

public class PlayMusic : MonoBehaviour {
	public AudioClip music;
	public AudioMixerGroup group;
	public float delay = 0;
	public bool fadeIn = false;
	AudioSource _source;
	Hashtable _volumeArgs = new Hashtable{
		{"easeType", iTween.EaseType.linear},
		{"from",0f}, {"to", 1f}, {"onupdate","volumeChanged"}
	};

	// Use this for initialization
	void Start () {
		if (music) {
			_source = Utils.add2DAudioSource (new GameObject (), group, music, true);
			if (delay <= 0) {
				playMusic ();
			} else {
				StartCoroutine (delayedPlay ());
			}
		}
	}

	/// <summary>
	/// Receives each iTween value through the onupdate name set in _volumeArgs.
	/// </summary>
	void volumeChanged(float volume) {
		_source.volume = volume;
	}

	void playMusic() {
		if (fadeIn) {
			_source.volume = 0;
			iTween.ValueTo (gameObject, _volumeArgs);
		}
		AudioManager.Instance.playMusic (_source);
	}
	IEnumerator delayedPlay() {
		yield return new WaitForSecondsRealtime (delay);
		playMusic ();
	}
}
