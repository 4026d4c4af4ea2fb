/*
 * Loads audio clips from Resources at Awake into one name-to-clip table per SoundType, then plays
 * them on fixed sources. Each holder's clips load from Path/Folder/name into the table for its
 * type. Play uses a random clip of that type for Random and otherwise looks up the name. It sends
 * Farm and UI to a pooled or repeat source and Background to the background source. Stop halts the
 * matching source and clears its clip.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SoundManager : MonoBehaviour
{

    /// <summary>
    /// Init fills this with one empty table per SoundType, so types with no holders still resolve
    /// to an empty table.
    /// </summary>
    private readonly Dictionary<SoundType, Dictionary<string, AudioClip>> _audioClipsDictionary = new Dictionary<SoundType, Dictionary<string, AudioClip>>();

    public AudioSource BackgroundAudio;

    public AudioSource RepeatAudioSource;
	public List<AudioSource> AudioSources;

	[Header("UI Sound")]
	public string Path;

    public List<SoundHolder> Holders; 

    void Awake()
    {
        Init();
    }

    /// <summary>
    /// A sourceIndex of -1 selects RepeatAudioSource for Farm and UI; Background and Random ignore
    /// sourceIndex.
    /// </summary>
    public void Play(SoundType type, string soundName, int sourceIndex = 0)
    {
	    Dictionary<string, AudioClip> dictionary;
	    if (!_audioClipsDictionary.TryGetValue(type, out dictionary))
	    {
		    return;
	    }

	    if (type == SoundType.Random)
	    {
		    // Random ignores soundName and replaces the background track with a uniformly chosen
		    // loaded clip of that type.
		    var newRandomSound = dictionary.ElementAt(UnityEngine.Random.Range(0, dictionary.Count));
		    SetAndPlay(BackgroundAudio, newRandomSound.Value);
		    return;
	    }
	    AudioClip audioClip;
	    // A missing name is only logged; audioClip stays null, so SetAndPlay leaves the source
	    // unchanged.
	    if (!dictionary.TryGetValue(soundName, out audioClip))
	    {
		    Debug.Log(string.Format("Clip with name \" {0} \" not found)", soundName));
	    }

	    switch (type)
	    {
		    case SoundType.Farm:
		    case SoundType.UI:
			    if (sourceIndex == -1)
			    {
					SetAndPlay(RepeatAudioSource, audioClip);
				}
			    else
			    {
				    SetAndPlay(AudioSources[sourceIndex], audioClip);
				}
			    break;
		    case SoundType.Background:
			    SetAndPlay(BackgroundAudio, audioClip);
			    break;
	    }
		
    }

    /// <summary>
    /// Only Farm maps -1 to RepeatAudioSource. Random has no source of its own because its clips
    /// play on BackgroundAudio.
    /// </summary>
    public void Stop(SoundType type, int sourceIndex = 0)
    {
	    AudioSource source;
	    switch (type)
	    {
			case SoundType.UI:
			    source = AudioSources[sourceIndex];
			    source.Stop();
			    source.clip = null;
			    break;
		    case SoundType.Background:
			    BackgroundAudio.Stop();
			    BackgroundAudio.clip = null;
			    break;
		    case SoundType.Random:
			    break;
			case SoundType.Farm:
				if (sourceIndex != -1)
				{
					source = AudioSources[sourceIndex];
				}
				else
				{
					source = RepeatAudioSource;
				}
			    source.Stop();
			    source.clip = null;
			    break;
	    }

    }

    void Init()
    {
	    var audioClipTypes = System.Enum.GetValues(typeof(SoundType)).OfType<SoundType>().ToList();
	    foreach (SoundType soundType in audioClipTypes)
	    {
		    _audioClipsDictionary.Add(soundType, new Dictionary<string, AudioClip>());
	    }
        LoadHolders();
    }

    void LoadHolders()
    {
	    foreach (SoundHolder holder in Holders)
	    {
		    Dictionary<string, AudioClip> dictionary;
		    if (!_audioClipsDictionary.TryGetValue(holder.Type, out dictionary))
		    {
			    continue;
		    }

		    foreach (string sound in holder.Sounds)
		    {
			    // A clip that fails to load is logged and skipped. When one type repeats a name,
			    // the first loaded clip is kept.
			    AudioClip clip = LoadSound(Path, holder.Folder, sound);
			    if (clip == null)
			    {
				    Debug.LogWarning(string.Format("Sound with name: \"{0}\" and path: \"{1}\"", sound, holder.Folder));
			    }
				
			    if (clip != null)
			    {
				    if (dictionary.ContainsKey(sound))
				    {
					    Debug.LogWarning(string.Format("Sound with name: {0} already added", sound));
				    }
				    else
				    {
					    dictionary.Add(sound, clip);
				    }
			    }
		    }
		}
    }

	void SetAndPlay(AudioSource source, AudioClip clip)
	{
		if (clip == null)
		{
			return;
		}

		source.clip = clip;
		source.Play();
	}

	AudioClip LoadSound(string path, string folder, string soundName)
	{
		// For Path "Sounds", folder "UI" and name "BackButton", this loads "Sounds/UI/BackButton";
		// Resources paths have no file extension.
		return Resources.Load<AudioClip>(string.Format("{0}/{1}/{2}",path, folder, soundName));
	}
}
