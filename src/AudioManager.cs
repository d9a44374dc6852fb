/*
 * Keeps one audio manager alive across scene loads and sends sound and music requests through it.
 * Callers reach it through the static Instance, which returns the component on the first object
 * that ran Awake; any later copy destroys itself. Sound ids are resolved to spec entries and a
 * random clip source is picked. Muting follows the current sound or music setting, and the source
 * is recorded in _sounds or _musics so settingsChanged can re-mute it later. Sound entries are
 * pruned every five seconds and all are stopped and dropped when a scene finishes loading; music
 * entries are never removed here.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;

//------------------------------------------------------//
//                  AudioManager Class                  //
//------------------------------------------------------//
// @desc : 
//      Singleton class for playing sounds 
//		Run as prefab.

public class AudioManager : MonoBehaviour {
    #region Singleton
    /// <summary>
    /// Holds the GameObject rather than the component, so Instance does a GetComponent lookup on
    /// each access and returns null when no manager exists or it has been destroyed.
    /// </summary>
    private static GameObject instance = null;
    //singleton properties
    public static AudioManager Instance
    {
        get
        {
            if (instance) { return instance.GetComponent<AudioManager>(); }
            return null;
        }
    }
    #endregion

    /// <summary>
    /// Sources started through playSound; entries can become null when their objects are destroyed,
    /// which is why every reader checks for null.
    /// </summary>
    public List<AudioSource> _sounds;
    /// <summary>
    /// Sources started through playMusic; nothing in this class removes them, so the list grows
    /// with each call.
    /// </summary>
    public List<AudioSource> _musics;

    /// <summary>
    /// Time of the last prune of _sounds; Update compares Time.time against it to run the cleanup
    /// at most once every five seconds.
    /// </summary>
    private float _cleanUpStamp;

    //sound logging
    private bool SoundLogging = false;
    /// <summary>
    /// Ids already logged, checked before adding so each id is stored once; the file is read in
    /// Awake and rewritten in full for each new id, and only when SoundLogging is true.
    /// </summary>
    private List<string> UsedSoundIds = new List<string>();
    private string UsedSoundIdsFilename = "SoundsUsed.dat";

    void Awake()
    {
        // The first manager becomes the instance and survives scene loads; any later copy is
        // destroyed at once, so only one pair of lists exists.
        if (!instance)
        {
            instance = gameObject;
            DontDestroyOnLoad(gameObject);
            gameObject.hideFlags = HideFlags.HideInHierarchy;

            _sounds = new List<AudioSource>();
            _musics = new List<AudioSource>();
            _cleanUpStamp = Time.time;

            // load already found sounds
            if (SoundLogging) LoadSoundListFromFile();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        // Clear instance if it's this instance
        if (instance == gameObject)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Sources read the setting only when they start, so call this after a settings change to
    /// re-apply sound and music muting to every tracked source.
    /// </summary>
    public void settingsChanged()
    {
        foreach (AudioSource source in _sounds)
        {
            if (source != null)
            {
                source.mute = !GameData.Instance.isSoundEnabled();
            }
        }

        foreach (AudioSource source in _musics)
        {
            if (source != null)
            {
                source.mute = !GameData.Instance.isMusicEnabled();
            }
        }
    }

    //music manager
    public void playMusic(SoundIds id)
    {
        SoundSpecs specs = ListConfig<SoundSpecs,SoundIds>.getSpecs(id); 
        // Picks one of the spec's clips at random; Random.Range with int arguments excludes the
        // upper bound, so for three clips the index is 0, 1 or 2.
        playMusic(specs.getSource(specs.sounds[Random.Range(0,specs.sounds.Length)]));
    }

	public void playMusic(AudioSource music)
	{
		if (music.outputAudioMixerGroup == null) Debug.LogWarning("Playing "+music+" which doesn't use AudioMixer");
		// Only mutes and never unmutes; a source muted here stays muted until settingsChanged
		// runs.
		if (!GameData.Instance.isMusicEnabled()) music.mute = true;
		_musics.Add(music);
		music.Play();
	}

    //sound manager
    public void playSoundLoop(SoundIds id)
    {
        // SOUND_NONE is ignored, so no spec lookup happens for it.
        if (id != SoundIds.SOUND_NONE)
            playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(id), true);
    }
    public void stopSoundLoop(SoundIds id)
    {
        if (id != SoundIds.SOUND_NONE)
            stopSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(id), true);
    }

    public void playSound(SoundIds id)
    {
        if (id != SoundIds.SOUND_NONE)
        {
            // With logging on, a first use of an id is added and the whole list is saved straight
            // away.
            if (SoundLogging && !(UsedSoundIds.Contains(id.ToString())))
            {
                UsedSoundIds.Add(id.ToString());
                SaveSoundListToFile();
            }
            playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(id));
        }
    }

    public void playSound(SoundSpecs specs, bool IsLoop=false)
    {
        AudioSource source = specs.getSource(specs.sounds[Random.Range(0, specs.sounds.Length)]);
        if (IsLoop)
        {
            source.loop = true;
        }
        playSound(source, specs.Pitch, specs.PitchShiftRangeFrom, specs.PitchShiftRangeTo, specs);
    }

	/// <summary>
	/// Final pitch is Pitch times a random factor between the two range ends; with both ends at 1
	/// no factor is drawn. For Pitch 1.2 and range 0.9 to 1.1, a draw of 0.95 gives 1.14. The pitch
	/// is written only when the product differs from 1, so a reused source keeps a pitch set by an
	/// earlier call.
	/// </summary>
	public void playSound(AudioSource sound, float Pitch = 1, float PitchShiftRangeFrom =1, float PitchShiftRangeTo =1, SoundSpecs specs = null)
	{
		if (sound.outputAudioMixerGroup == null) Debug.LogWarning("Playing "+sound+" which doesn't use AudioMixer");
		sound.mute = !GameData.Instance.isSoundEnabled();
		_sounds.Add(sound);

        float totalShift = Pitch;
        if (PitchShiftRangeFrom != 1f || PitchShiftRangeTo != 1f)
        {
            float pitchShift = UnityEngine.Random.Range(PitchShiftRangeFrom, PitchShiftRangeTo);
            totalShift *= pitchShift;
        }
        if (totalShift != 1f)
            sound.pitch = totalShift;

		sound.Play();
	}

    //sound manager
    public void stopSound(SoundIds id)
    {
        if (id != SoundIds.SOUND_NONE)
            stopSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(id));
    }

    public void stopSound(SoundSpecs specs, bool IsLoop = false)
    {
        // Chooses a source the same random way playSound does; here the choice supplies the name
        // used by the lookup in the overload below.
        AudioSource source = specs.getSource(specs.sounds[Random.Range(0, specs.sounds.Length)]);
        if (IsLoop)
        {
            //for making sure the sound is not repeated again and again
            source.loop = false;
        }
        stopSound(source, specs);
    }

	public void stopSound(AudioSource sound, SoundSpecs specs = null)
	{
		// Matches tracked sources whose name contains the given source's name, so "Shot" also
		// matches "Shot_2". With specs given, a match stops only if it is one of the spec's own
		// sources; without specs every match stops.
		List<AudioSource> matchingSingleSound = _sounds.FindAll(x => x != null && x.name.Contains(sound.name));
		if(matchingSingleSound.Count> 0)
		{
			foreach(AudioSource source in matchingSingleSound)
			{
				if (specs != null) {
					//deal with being called from PlayMakerGetSystemVolume
					foreach (AudioSource spec in specs.sources) {
						if (source == spec) {
							source.Stop();
						}
					}
				} else {
					source.Stop();
				}
			}
		}
	}

    /// <summary>
    /// Subscribes while enabled and unsubscribes in OnDisable, so a disabled or destroyed manager
    /// receives no scene callbacks.
    /// </summary>
    void OnEnable()
    {
        //Tell our ‘OnLevelFinishedLoading’ function to start listening for a level.
        //Create an event for when we load a new scene
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    void OnDisable()
    {
        //Tell our ‘OnLevelFinishedLoading’ function to stop listening for a level.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    void OnLevelFinishedLoading(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        //clean up sounds
        for (int i = _sounds.Count - 1; i >=0; i--)
        {
            if (_sounds[i] != null) {
				if (_sounds[i].isPlaying) {
					_sounds [i].Stop ();
				}
            }
            _sounds.RemoveAt(i);
        }
    }

    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
        // Drops finished or destroyed sources at most once every five seconds; a looping source
        // keeps isPlaying true and stays listed until it is stopped.
        if (Time.time - _cleanUpStamp > 5) {
			_cleanUpStamp = Time.time;
            //clean up list of sounds
            for (int i = _sounds.Count - 1; i >=0; i--)
            {
                if (_sounds[i] == null || !_sounds[i].isPlaying)
                {
                    _sounds.RemoveAt(i);
                }
            }
        }
	}

    // For tracking sound use for optimization
    private void SaveSoundListToFile()
    {
        // Rewrites the whole file each time, one id per line.
        File.WriteAllLines(Application.persistentDataPath + "/" + UsedSoundIdsFilename, UsedSoundIds.ToArray());
        if (SoundLogging) SaveSoundsAsTxt();
    }

    private void LoadSoundListFromFile()
    {
        if (File.Exists(Application.persistentDataPath + "/" + UsedSoundIdsFilename))
        {
            // Replaces the in-memory list so ids logged in earlier runs are not saved again.
            UsedSoundIds = new List<string>(File.ReadAllLines(Application.persistentDataPath + "/" + UsedSoundIdsFilename));
        }
    }

    private void SaveSoundsAsTxt()
    {
        // Writes the same ids to a second text file in persistentDataPath, each followed by a
        // newline.
        string filename = Path.Combine(Application.persistentDataPath, "SoundsUsedList.txt");
        string text = string.Empty;
        foreach (string soundId in UsedSoundIds)
        {
            text += soundId + "\n";
        }
        File.WriteAllText(filename, text);
    }
}
