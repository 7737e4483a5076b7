/*
 * Resolves sound names to integer ids and random audio clips loaded from Resources under
 * "Sounds/", and plays them either as a UI click or as positioned sounds at blocks. Lookups go
 * from GetAudioClipEnum, which registers unknown names lazily through AutoAdd and addAudioClip, to
 * GetAudioClip, which picks one of the registered variants for an id. Three dictionaries share the
 * same key: the id from stableHash maps to clips, to the name and back. Positioned sounds are
 * tracked per block so that starting a new one replaces the old.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager
{
	/// <summary>
	/// Must be assigned from outside before PlayButtonClick makes any sound.
	/// </summary>
	public static AudioSource currentLocalAudioSource;
    private static AudioClip buttonClickAudioClip = Resources.Load("Sounds/Misc/buttonclick") as AudioClip;
    
    /// <summary>
    /// Id to every variant of one sound; a one-element array means no variants.
    /// </summary>
    private Dictionary<int, AudioClip[]> audioClipLookup = new Dictionary<int, AudioClip[]>();
    private Dictionary<string, int> mapStringToInt = new Dictionary<string, int>();
    private Dictionary<int, string> mapIntToString = new Dictionary<int, string>();
    /// <summary>
    /// Folders tried in insertion order by AutoAdd; the first folder holding a match wins.
    /// </summary>
    private List<string> searchFolders = new List<string>();

    public AudioManager()
    {
        AddSearchFolder("Misc");
        AddSearchFolder("Step");
        AddSearchFolder("ImpactSurface");
        AddSearchFolder("DestroyBlock");
        AddSearchFolder("ThrowImpact");
    }
    /// <summary>
    /// Does nothing while no local source is set; plays at the global listener volume.
    /// </summary>
    public static void PlayButtonClick()
    {
        if (currentLocalAudioSource != null)
        {
            currentLocalAudioSource.PlayOneShot(buttonClickAudioClip, AudioListener.volume);
        }
    }

    /// <summary>
    /// An exact resource wins; otherwise numbered variants are collected from 1 upward until the
    /// first missing one. With grass1, grass2 and grass3 present this gives three clips, but with
    /// grass2 missing it stops after grass1.
    /// </summary>
    private AudioClip[] getAudioClipArray(string _fileName)
    {
        List<AudioClip> result = new List<AudioClip>();
        string directory = "Sounds/" + _fileName;

        AudioClip tmp = Resources.Load(directory) as AudioClip;
        if (tmp != null)
        {
            result.Add(tmp);
        }
        else
        {
            for (int i = 1; ; )
            {
                AudioClip audioClip = Resources.Load("Sounds/" + _fileName + i++) as AudioClip;
                if (audioClip == null)
                {
                    break;
                }
                result.Add(audioClip);
            }
        }
        return result.ToArray();
    }
    private bool addAudioClip(string _fileName)
    {
        return addAudioClip(_fileName, _fileName);
    }
    /// <summary>
    /// The clips come from _fileName but are registered under _clipName, so a folder-qualified path
    /// can be looked up by its bare name.
    /// </summary>
    private bool addAudioClip(string _fileName, string _clipName)
    {
        AudioClip[] audioClips = getAudioClipArray(_fileName);
        // Registers nothing when neither the exact resource nor variant 1 exists.
        if ((audioClips != null) && (audioClips.Length > 0))
        {
            audioClipLookup.Add(stableHash(_clipName), audioClips);
            mapStringToInt[_clipName] = stableHash(_clipName);
            mapIntToString[stableHash(_clipName)] = _clipName;
            return true;
        }
        return false;
    }

    // string.GetHashCode differs from process to process on .NET, while ids are saved and sent.
    private static int stableHash(string _s) { int h = 0; foreach (char c in _s) h = h * 31 + c; return h; }

    private void AddSearchFolder(string _directoryPath)
    {
        searchFolders.Add(_directoryPath);
    }
    private bool AutoAdd(string _clipName)
    {
        // A name with a slash is first tried as a full path below "Sounds/".
        if (_clipName.Contains("/") && addAudioClip(_clipName))
        {
            return true;
        }
        // For "grass", "Misc/grass" is tried first, then "Step/grass", and so on.
        for (int i = 0; i < searchFolders.Count; ++i)
        {
            if (addAudioClip(searchFolders[i] + "/" + _clipName, _clipName))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns 0 for null, empty or unloadable names; any other name is registered on first use, so
    /// later calls are plain lookups.
    /// </summary>
    public int GetAudioClipEnum(string _clipName)
    {
        if(string.IsNullOrEmpty(_clipName))
        {
            return 0;
        }
        if (mapStringToInt.ContainsKey(_clipName))
        {
            return mapStringToInt[_clipName];
        }
        else
        {
            if (!AutoAdd(_clipName))
            {
                Debug.LogWarning("Trying to access an audio clip with name '" + _clipName + "' but not found!");
                return 0;
            }
            else
            {
                return mapStringToInt[_clipName];
            }
        }
    }
    /// <summary>
    /// Unknown names go through GetAudioClipEnum, which may load and register them.
    /// </summary>
    public AudioClip GetAudioClip(string _clipName)
    {
        if(mapStringToInt.ContainsKey(_clipName))
        {
            return GetAudioClip(mapStringToInt[_clipName]);
        }
        return GetAudioClip(GetAudioClipEnum(_clipName));
    }
    public AudioClip GetAudioClip(int _clipEnum)
    {
        bool bPlayAsOneShot;
        return GetAudioClip(_clipEnum, out bPlayAsOneShot);
    }
    /// <summary>
    /// The out flag is set to false on every path; an unknown id yields null.
    /// </summary>
    public AudioClip GetAudioClip(int _clipEnum, out bool _bPlayAsOneShot)
    {
        _bPlayAsOneShot = false;
        if (!audioClipLookup.ContainsKey(_clipEnum))
        {
            return null;
        }
        var array = audioClipLookup[_clipEnum];
        if (array.Length == 1)
        {
            return array[0];
        }
        if (array.Length == 0)
        {
            return null;
        }
        // Random.Range with ints excludes the upper bound, so every variant index can be chosen.
        return array[UnityEngine.Random.Range(0, array.Length)];
    }

    /// <summary>
    /// At most one playing source per block position.
    /// </summary>
    private Dictionary<Vector3i, AudioSource> soundsAtPosition = new Dictionary<Vector3i, AudioSource>();

    /// <summary>
    /// Plays the clip from the block's centre until stopped; one sound per block.
    /// </summary>
    public void StartSoundAtPosition(Vector3i _pos, int _clipEnum, bool _bLoop)
    {
        // Stopping first destroys any earlier sound's object so the block keeps a single source.
        StopSoundAtPosition(_pos);
        GameObject go = new GameObject("Sound_" + _pos);
        // Offsets by half a block so the sound comes from the block's centre instead of its
        // corner.
        go.transform.position = _pos.ToVector3() + new Vector3(0.5f, 0.5f, 0.5f);
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = GetAudioClip(_clipEnum);
        source.loop = _bLoop;
        source.Play();
        soundsAtPosition[_pos] = source;
    }

    public void StopSoundAtPosition(Vector3i _pos)
    {
        AudioSource source;
        if (soundsAtPosition.TryGetValue(_pos, out source))
        {
            source.Stop();
            // The source's GameObject is destroyed along with it.
            UnityEngine.Object.Destroy(source.gameObject);
            soundsAtPosition.Remove(_pos);
        }
    }

    /// <summary>
    /// Reverse lookup for ids registered through addAudioClip; null for anything else.
    /// </summary>
    public string GetAudioClipName(int _clipEnum)
    {
        if(mapIntToString.ContainsKey(_clipEnum))
        {
            return mapIntToString[_clipEnum];
        }
        return null;
    }
}
