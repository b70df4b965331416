/*
 * Looks up sounds in lst by their name field, using a case-sensitive ordinal string compare. Every
 * method except isPlaying acts on every matching entry, so duplicate names all play or change
 * together. The volume and pitch ramps add value × deltaTime per call, so they are meant for
 * per-frame calls. They stop once the limit is passed, which can overshoot it by one step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class Sound : MonoBehaviour
{

    [SerializeField] public string name;

    [SerializeField] public bool isLocal;

    [SerializeField] public AudioSource source;


}
public class SoundManager : MonoBehaviour
{

    [SerializeField] public List<Sound> lst;

    /// <summary>
    /// A missing sound or a missing main camera counts as audible. Otherwise the sound plays only
    /// if the main camera is within the source's maxDistance, e.g. 60 units away with a maxDistance
    /// of 50 is skipped.
    /// </summary>
    bool IsOnDistanceToListen(Sound _sound)
    {
        if (_sound == null) { return true; }
        if (_sound.gameObject == null || Camera.main == null) { return true; }

        return Vector3.Distance(Camera.main.transform.position, _sound.gameObject.transform.position) <= _sound.source.maxDistance;

    }

    public void PlaySound(string _string)
    {
        foreach (Sound sound in lst)
        {
            if (sound.name.Equals(_string) && IsOnDistanceToListen(sound))
            {
                // PlayOneShot lets repeated calls overlap on the same source.
                sound.source.PlayOneShot(sound.source.clip);
            }
        }
    }

    public void PlaySound(string _string, Vector3 _posObj)
    {
        foreach (Sound sound in lst)
        {
            if (sound.name.Equals(_string))
            {
                // Plays a temporary copy of the clip at the given point, with no distance check
                // and without using this entry's source.
                AudioSource.PlayClipAtPoint(sound.source.clip, _posObj);
            }
        }
    }

    public void StopSound(string _string)
    {
        foreach (Sound sound in lst)
        {
            if (sound.name.Equals(_string))
            {
                sound.source.Stop();
            }
        }
    }

    public void PlaySoundOneTime(string _string)
    {
        foreach (Sound sound in lst)
        {
            // Skips entries whose source is already playing, so calls made every frame do not
            // stack.
            if (sound.name.Equals(_string) && !sound.source.isPlaying && IsOnDistanceToListen(sound))
            {
                sound.source.PlayOneShot(sound.source.clip);
            }

        }
    }

    public bool isPlaying(string _string)
    {
        foreach (Sound sound in lst)
        {
            if (sound.name.Equals(_string))
            {
                // Returns the state of the first match only.
                return sound.source.isPlaying;
            }
        }

        return false;
    }

    public void IncreaseSound(string _string, float _value, float _volumeMax)
    {
        foreach (Sound sound in lst)
        {
            if (sound.name.Equals(_string) && sound.source.volume < _volumeMax)
            {
                // For example, a value of 0.5 at 60 fps adds about 0.008 per call.
                sound.source.volume += _value * Time.deltaTime;
            }
        }
    }

    public void DecreaseSound(string _string, float _value, float _volumeMin)
    {
        foreach (Sound sound in lst)
        {
            if (sound.name.Equals(_string) && sound.source.volume > _volumeMin)
            {
                sound.source.volume -= _value * Time.deltaTime;
            }
        }
    }

    public void IncreasePitch(string _string, float _value, float _pitchMax)
    {
        foreach (Sound sound in lst)
        {
            if (sound.name.Equals(_string) && sound.source.pitch < _pitchMax)
            {
                sound.source.pitch += _value * Time.deltaTime;
            }
        }
    }

    public void DecreasePitch(string _string, float _value, float _pitchMin)
    {
        foreach (Sound sound in lst)
        {
            if (sound.name.Equals(_string) && sound.source.pitch > _pitchMin)
            {
                sound.source.pitch -= _value * Time.deltaTime;
            }
        }
    }
}
