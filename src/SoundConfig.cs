/*
 * Sound entries hold clips, a mixer group and pitch settings. At startup SoundConfig builds its
 * pools and hands each entry the AudioSources from its pool, routed to the entry's mixer group and
 * reparented under this object. getSource then cycles through those sources, giving the next one
 * the requested clip.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;

[Serializable]
public class SoundSpecs : IListItem<SoundIds> {
	public AudioClip[]	sounds;
	[HideInInspector]
	public AudioSource[]	sources;
	public AudioMixerGroup  audioMixerGroup;
	private int         _currentIndex;

	public float Pitch = 1;
	public float PitchShiftRangeFrom = 1;
	public float PitchShiftRangeTo = 1;

	public AudioSource getSource(AudioClip clip) {
		// The index advances before use and wraps to 0, so with three sources successive calls use
		// 1, 2, 0, 1; sources must already be filled by init.
		++_currentIndex;

		if(_currentIndex >= sources.Length) {
			_currentIndex = 0;
		}

		sources[_currentIndex].clip = clip;

		return sources[_currentIndex];
	}
}

public class SoundConfig : ListConfig<SoundSpecs, SoundIds> {
	protected override void Awake() {
		// Only the first instance runs Awake and setup.
		if(instance == null) {
			base.Awake();

			init();
		}
	}

	private void init() {
		createPools();

		SoundConfig config = instance.GetComponent<SoundConfig>();

		foreach (var item in config.specs) {
			item.sources = new AudioSource[config.pool[item.id].Length];

			for(int i = 0; i < item.sources.Length; i++) {
				item.sources[i] = config.pool[item.id][i].GetComponent<AudioSource>();
				item.sources[i].outputAudioMixerGroup = item.audioMixerGroup;
				item.sources[i].gameObject.SetActive(true);
				item.sources[i].transform.SetParent(gameObject.transform);
			}
		}
	}
}
