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
            Start();
        }
    }


    void Start()
    {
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
        StartCoroutine(PlayClip());
    }

    private IEnumerator PlayClip() {
        AudioSource audio = GetComponent<AudioSource>();
        audio.clip = currentClip;

        // The loop replays the clip after each full length and ends on mute or deactivation.
        // Muting mid-wait still lets one more Play happen only if the unmute arrives before the
        // wait ends.
        while (gameObject.activeSelf && !isMuted) {
            audio.Play();
            yield return new WaitForSeconds(audio.clip.length);
        }
    }
}
