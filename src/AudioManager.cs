/*
 * Plays named sound sets through two audio sources, one for one-shot effects and one for looping
 * sounds. Each play picks a random volume and pitch within the set's ranges. Play switches a
 * source at once, while SoftPlay runs a coroutine that fades the old clip out and the new one in.
 * Every static call goes through the instance recorded in Awake, and Start begins playOnAwake as a
 * soft loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class AudioSet
{
    public string name;
    public AudioClip clip;
    public float volumeMin = 0.2f;
    public float volumeMax = 0.5f;
    /// <summary>
    /// Pitch is drawn between these bounds like volume, so with both at 1 it never varies.
    /// </summary>
    public float minPitch = 1;
    public float maxPitch = 1;
}
public class AudioManager : MonoBehaviour {

    //============================================================================
    // Member Variables
    //============================================================================
    public string playOnAwake = "Rob_SK";
    /// <summary>
    /// Every static method reads this, so those calls throw a null reference until an AudioManager
    /// has woken; if several exist, the last to wake is used.
    /// </summary>
    private static AudioManager instance = null;

    public AudioSource punchSource;             // The source which is used when playing SFX where there is no looping
    public AudioSource loopedSource;            // The source which is used when playing looping SFX

    public List<AudioSet> audioSets = new List<AudioSet>();

    
    //============================================================================
    // Life Cycle Events
    //============================================================================
    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        SoftPlay(playOnAwake, true);
    }


    //============================================================================
    // Implementation
    //============================================================================
    private IEnumerator SoftSwitchSource(AudioSource _source, AudioSet _audioSet, float _fadeOut = 1f, float _fadeIn = 1f)
    {
        if (_source.isPlaying)
        { 
            // Each frame the lerp removes a deltaTime times _fadeOut share of the remaining
            // volume, so the volume never reaches zero and the 0.01 cutoff ends the loop.
            while (_source.volume > 0.01f)
            { 
                _source.volume = Mathf.Lerp(_source.volume, 0f, Time.deltaTime * _fadeOut); 
                yield return 0;
            }
            _source.Stop();
        }

        _source.clip = _audioSet.clip;
        _source.pitch = Random.Range(_audioSet.minPitch, _audioSet.maxPitch);

        float vol = Random.Range(_audioSet.volumeMin, _audioSet.volumeMax);

        // The clip fades in from silence, however loud the source was left.
        _source.volume = 0f;
        _source.Play();
        while (_source.volume < vol)
        {
            // Aiming 0.1 past the target lets the lerp cross it so the loop ends; with vol 0.3 it
            // eases toward 0.4 and stops on the first frame above 0.3.
            _source.volume = Mathf.Lerp(_source.volume, vol + 0.1f, Time.deltaTime * _fadeIn);
            yield return 0;
        }
    }


    //============================================================================
    // Accessors
    //============================================================================
    public static void Play(string _audioSet, bool _asLoop)
    {
        AudioSet set = GetAudioSet(_audioSet);
        if (set == null) { return; }

        // _asLoop only picks the source, whose clip is replaced and restarted with no fade.
        if (_asLoop)
        {
            instance.loopedSource.clip = set.clip;
            instance.loopedSource.volume = Random.Range(set.volumeMin, set.volumeMax);
            instance.loopedSource.pitch = Random.Range(set.minPitch, set.maxPitch);
            instance.loopedSource.Play();
        }
        else
        {
            instance.punchSource.clip = set.clip;
            instance.punchSource.volume = Random.Range(set.volumeMin, set.volumeMax);
            instance.punchSource.pitch = Random.Range(set.minPitch, set.maxPitch);
            instance.punchSource.Play();
        }
    }

    public static void SoftPlay(string _audioSet, bool _asLoop)
    {
        AudioSet set = GetAudioSet(_audioSet);
        if (set == null) { return; }

        // Cancels any fade still running on either source, so the newest SoftPlay wins and an
        // interrupted source keeps whatever volume it had reached.
        instance.StopAllCoroutines();
        if (_asLoop)
        {
            instance.StartCoroutine(instance.SoftSwitchSource(instance.loopedSource, set, 2f, 0.5f));
        }
        else
        {
            instance.StartCoroutine(instance.SoftSwitchSource(instance.punchSource, set, 2f, 0.5f));
        }
    }

    public static AudioSet GetAudioSet(string _audioSet)
    {
        foreach(AudioSet set in instance.audioSets)
        {
            if(set.name == _audioSet)
            {
                return set;
            }
        }

        // A missing name is logged and gives null, which Play and SoftPlay treat as a no-op.
        Debug.Log("Could Not Find " + _audioSet);

        return null;
    }
}
