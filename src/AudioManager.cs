/*
 * Plays background music through one persistent AudioSource, and plays player sound effects
 * through AudioSources that callers pass in. A music change takes one of two paths. Play_Music
 * restarts the source at zero volume and lets a DOTween fade raise it. PlayOverworldMusic and
 * PlayDungeonMusic run a coroutine that fades the current track out, swaps the clip and fades back
 * in. Clip fields are filled in the inspector, and enum values with no clip mapping resolve to a
 * null clip.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AudioManager : MonoBehaviour
{
    private static AudioManager _instance;
    /// <summary>
    /// The single source every music path drives. Awake adds one to this object when none is
    /// assigned, and clears its clip so nothing plays until a Play method picks one.
    /// </summary>
    [SerializeField] private AudioSource Master_MusicSource;

    [Header("Music Audio Clips")]
    [SerializeField] private AudioClip Music_GentleStroll_Clip;
    [SerializeField] private AudioClip Music_IntoTheDepths_Clip;

    [Space]
    [Header("SFX Audio Clips")]
    [SerializeField] private AudioClip sfx_playerAttackHit_Clip;
    [SerializeField] private AudioClip sfx_playerPickUpItem_Clip;
    [SerializeField] private AudioClip sfx_playerLevelUp_Clip;


    /// <summary>
    /// Lazy accessor. It falls back to a scene search and then to a fresh empty object, so callers
    /// always get an instance, but a created one has no clips assigned and makes its own source.
    /// </summary>
    public static AudioManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AudioManager>();

                if (_instance == null)
                {
                    GameObject newInstance = new GameObject(typeof(AudioManager).Name);
                    _instance = newInstance.AddComponent<AudioManager>();
                    DontDestroyOnLoad(newInstance);
                }
            }
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (_instance != this)
        {
            Destroy(this.gameObject);
        }

        if (Master_MusicSource == null)
        {
            Master_MusicSource = gameObject.AddComponent<AudioSource>();
        }

        Master_MusicSource.clip = null;
    }
    private void Start()
    {
        Master_MusicSource.Stop();
    }


    private AudioClip SelectMusic(SceneMusic newMusicChoice)
    {
        return newMusicChoice switch
        {
            SceneMusic.GentleStroll => Music_GentleStroll_Clip,
            SceneMusic.IntoTheDepths => Music_IntoTheDepths_Clip,
            _ => null,
        };
    }

    /// <summary>
    /// Length in seconds of each half of CrossfadeMusic, so a full switch takes about two seconds.
    /// </summary>
    private float fadeDuration = 1.0f;
    public void PlayOverworldMusic()
    {
        StartCoroutine(CrossfadeMusic(Music_GentleStroll_Clip));
    }
    public void PlayDungeonMusic()
    {
        StartCoroutine(CrossfadeMusic(Music_IntoTheDepths_Clip));
    }

    public void Play_Music(SceneMusic newMusic, float musicVolume = 1f)
    {
        Master_MusicSource.Stop();
        Master_MusicSource.clip = SelectMusic(newMusic);

        Master_MusicSource.volume = 0f;

        Master_MusicSource.Play();
        // DOFade tweens the source volume from 0 to musicVolume over two seconds, independent of
        // fadeDuration.
        FadeInVolume(musicVolume, 2f);
    }

    private void FadeInVolume(float targetVolume, float fadeDuration)
    {
        if (!Master_MusicSource.isPlaying)
        {
            Master_MusicSource.Play();
        }

        Master_MusicSource.DOFade(targetVolume, fadeDuration);
    }

    private IEnumerator CrossfadeMusic(AudioClip newClip)
    {
        // The fade back in returns to this starting volume, so a track playing at 0.6 comes back
        // at 0.6, and one that was silent stays silent.
        float startVolume = Master_MusicSource.volume;
        float elapsedTime = 0f;

        while (elapsedTime < fadeDuration)
        {
            Master_MusicSource.volume = Mathf.Lerp(startVolume, 0f, elapsedTime / fadeDuration);
            // Time.deltaTime is scaled by Time.timeScale, so at the editor slow-motion scale of
            // 0.1 each half of the fade takes about ten seconds.
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        Master_MusicSource.volume = 0f;
        Master_MusicSource.Stop();

        Master_MusicSource.clip = newClip;
        Master_MusicSource.Play();

        elapsedTime = 0f;
        while (elapsedTime < fadeDuration)
        {
            Master_MusicSource.volume = Mathf.Lerp(0f, startVolume, elapsedTime / fadeDuration);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        Master_MusicSource.volume = startVolume;
    }

    public void Play_PlayerSound(AudioSource playerAudioSource, SoundEffect chosenSFX)
    {
        // Volume is forced to 1 on the caller's source before the one-shot, replacing whatever
        // volume it had.
        playerAudioSource.volume = 1f;
        playerAudioSource.PlayOneShot(SelectSound(chosenSFX));
    }

    private AudioClip SelectSound(SoundEffect effectChoice)
    {
        return effectChoice switch
        {
            SoundEffect.PickUpItem => sfx_playerPickUpItem_Clip,
            SoundEffect.PlayerAttackLanded => sfx_playerAttackHit_Clip,
            SoundEffect.LevelUp => sfx_playerLevelUp_Clip,
            _ => null,
        };
    }
}
