/*
 * Plays menu music and one-shot sounds by adding AudioSource components to this GameObject. Music
 * tracks play in list order and loop back to the first. Update starts the next track when the
 * current one stops and destroys sound sources that have finished.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class MenuAudioManager : MonoBehaviour
{
    #region Variables
    [SerializeField] List<AudioClip> musicClipList = new List<AudioClip>();
    private List<AudioSource> audioList = new List<AudioSource>();

    private AudioSource curMusic;
    /// <summary>
    /// Index of the next track to play, not of the one playing now.
    /// </summary>
    private int curMusicClip = 0;

    [SerializeField] AudioMixerGroup mixerGroup;
    [SerializeField] AudioMixerGroup musicMixerGroup;
    #endregion

    #region Base Methods
    void Start()
    {
        PlayMusic();
    }

    // Update is called once per frame
    void Update()
    {
        // Walks the list backwards so that removing an entry does not skip the one after it.
        if (audioList.Count > 0)
            for (int i = audioList.Count - 1; i >= 0; i--)
            {
                if (!audioList[i].isPlaying)
                {
                    Destroy(audioList[i]);
                    audioList.Remove(audioList[i]);
                }
            }
        // With an empty clip list, curMusic stays null and this never fires.
        if (curMusic != null && !curMusic.isPlaying)
        {
            PlayMusic();
        }
    }
    #endregion

    #region SoundManagment

    /// <summary>
    /// Each call adds its own source, so overlapping sounds play together; Update destroys the
    /// source once it stops.
    /// </summary>
    public void PlaySound(AudioClip _clip)
    {
        AudioSource _audioSource = gameObject.AddComponent<AudioSource>();
        _audioSource.clip = _clip;
        _audioSource.outputAudioMixerGroup = mixerGroup;
        audioList.Add(_audioSource);
        _audioSource.Play();
    }

    private void PlayMusic()
    {
        if (musicClipList.Count == 0)
            return;

        // The finished source is destroyed before the new one is added, so only one music source
        // exists at a time.
        if (curMusic != null)
            Destroy(curMusic);

        AudioSource _audioSource = gameObject.AddComponent<AudioSource>();
        _audioSource.clip = musicClipList[curMusicClip];
        _audioSource.outputAudioMixerGroup = musicMixerGroup;
        curMusic = _audioSource;
        _audioSource.Play();
        // Wraps the index; with 3 clips, the order is 0, 1, 2, 0.
        curMusicClip = (curMusicClip + 1) % musicClipList.Count;
    }
    #endregion
}
