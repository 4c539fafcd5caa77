/*
 * Plays game audio through four AudioSource objects that are referenced as GameObjects, and checks
 * the model's Music and Sound flags on each call. Other code reaches it through the static
 * instance that Awake sets. Each AudioSource component is fetched on first use and cached after
 * that. A missing GameObject makes the matching call do nothing.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{
    public static SoundController instance;

    public GameObject soundButton;
    public GameObject soundTiles;
    public GameObject soundAbilities;
    public GameObject soundMusic;

    private AudioSource button;
    private AudioSource tiles;
    private AudioSource abilities;
    private AudioSource music;

    public void PlayMusic()
    {
        if (soundMusic == null)
        {
            return;
        }

        // The source is looked up only once, and loop is set at that moment, so the music repeats
        // until the flag turns off.
        if (music == null)
        {
            music = soundMusic.GetComponent<AudioSource>();
            music.loop = true;
        }

        // PlayMusic keeps playback in step with the setting: calling it after the Music flag
        // changes starts or stops the music, and repeated calls with the same flag leave current
        // playback alone.
        if (Mahjong.Model.Model.Values.Music)
        {
            if (!music.isPlaying) music.Play();
        }
        else
        {
            if (music.isPlaying) music.Stop();
        }
    }

    public void PlayAbilities()
    {
        if (soundAbilities == null)
        {
            return;
        }

        if (Mahjong.Model.Model.Values.Sound)
        {
            if (abilities == null)
                abilities = soundAbilities.GetComponent<AudioSource>();
            abilities.Play();
        }
    }

    public void PlayButton()
    {
        if (soundButton == null)
        {
            return;
        }

        if (Mahjong.Model.Model.Values.Sound)
        {
            if (button == null)
                button = soundButton.GetComponent<AudioSource>();
            button.Play();
        }
    }

    public void PlayTiles()
    {
        if (soundTiles == null)
        {
            return;
        }

        if (Mahjong.Model.Model.Values.Sound)
        {
            if (tiles == null)
                tiles = soundTiles.GetComponent<AudioSource>();
            tiles.Play();
        }
    }

    void Awake()
    {
        // Each Awake overwrites the static reference, so if there are several controllers, the
        // last one awakened is the one used.
        instance = this;
    }
    void Start()
    {
    }
}
