/*
 * Plays and loops one of four background clips on this object's AudioSource, chosen by songName,
 * which UI_Manager sets on each scene change. Start maps the name to a clip and hands it to a
 * coroutine that restarts the clip whenever it finishes. Muting pauses the source and ends that
 * loop. Unmuting resumes the source and calls Start again to begin a new loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MusicManager : MonoBehaviour
{
    public AudioClip mainMenu;
    public AudioClip playGame;
    public AudioClip credits;
    public AudioClip results;


    [HideInInspector] public string songName;
    public bool isMuted = false;

    private AudioClip currentClip;


    public void SetMute(bool isMute) {
        AudioSource audio = GetComponent<AudioSource>();
        if (isMute) {  
            isMuted = true;
            audio.Pause();
        } else {
            audio.UnPause();
            isMuted = false;
            // The old loop exits once it sees isMuted, so a new one has to be started here.
            Start();
        }
    }


    void Start()
    {
        // A name other than the four listed plays nothing and leaves any running loop alone.
        if (songName != null) {
            switch (songName) {
                case ("Main"): {
                    Play(mainMenu);
                    break;
                } case ("PlayGame"): {
                    Play(playGame);
                    break;
                } case ("Credits"): {
                    Play(credits);
                    break;
                } case ("Results"): {
                    Play(results);
                    break;
                }
            }
        }
    }

    private void Play(AudioClip clip) {
        currentClip = clip;
        StopAllCoroutines();
        StartCoroutine(PlayClip());
    }

    private IEnumerator PlayClip() {
        AudioSource audio = GetComponent<AudioSource>();
        audio.clip = currentClip;

        // The loop replays the clip each time it ends and ends on mute or deactivation. A new loop
        // replaces the old one, and a clip resumed by unmuting plays on from where it paused.
        while (gameObject.activeSelf && !isMuted) {
            if (!audio.isPlaying) {
                audio.Play();
            }
            // Waits only for the part of the clip still left, so a resumed clip is checked again
            // right when it should end.
            yield return new WaitForSeconds(audio.clip.length - audio.time);
        }
    }
}
