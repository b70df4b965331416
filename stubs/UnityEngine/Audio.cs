// Stand-in for Unity's audio (AudioSource, AudioClip, UnityEngine.Audio.AudioMixerGroup): own code, written from the
// game's calls; data only, nothing is heard. A source plays for its clip's length of game time.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Seconds; settable here so tests can give placeholder clips a length (0: plays until stopped).</summary>
        public float length { get; set; }
        public AudioClip() { }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public float volume = 1f;
        public float pitch = 1f;
        public float maxDistance = 500f;
        public bool loop;
        [NonSerialized] bool playing;
        [NonSerialized] float playingUntil;

        /// <summary>True from Play/PlayOneShot until Stop, or until the clip's length of game time has passed (unless loop).</summary>
        public bool isPlaying => playing && (loop || Time.time < playingUntil);
        static float End(AudioClip c) => c.length > 0f ? Time.time + c.length : float.PositiveInfinity;

        public void Play()
        {
            if (clip == null) return;
            playing = true;
            playingUntil = End(clip);
        }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null) return;
            playingUntil = isPlaying ? Math.Max(playingUntil, End(clip)) : End(clip);
            playing = true;
        }
        public void Stop() => playing = false;

        /// <summary>As in Unity: a temporary "One shot audio" object at the position plays the clip and is destroyed after it.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            if (clip != null && clip.length > 0f) Destroy(go, clip.length);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup() { }
    }
}
