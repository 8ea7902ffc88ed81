/*
 * Toggles an AudioSource between playing and paused from a UI button, and can also swap the
 * button's sprite to match. Start seeds the on/off flag, and ToggleMusic flips the flag and acts
 * on it. Both call the reference check first, which only logs errors and lets execution continue.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioToggleButton_Scr : MonoBehaviour
{
    [Header("Audio Options")]
    [SerializeField]
    private AudioSource _audioSource;
    
    [SerializeField]
    private bool _playsOnAwake;

    /// <summary>
    /// Starts false unless _playsOnAwake is set. ToggleMusic flips it before acting, so with
    /// _playsOnAwake set the first click pauses.
    /// </summary>
    private bool _isAudioOn;


    [Header("Image Toggle Options")]
    [SerializeField]
    private bool _hasSeperateImages;
    
    [SerializeField]
    private Image _imageComponent;

    [SerializeField]
    private Sprite _audio_On_Sprite;

    [SerializeField]
    private Sprite _audio_Off_Sprite;


    // Start is called before the first frame update
    void Start()
    {
        if (_playsOnAwake)
        {
            _isAudioOn = true;
        }

        CheckRefrences();
    }


    public void ToggleMusic()
    {
        Debug.Log("CLICK!");

        _isAudioOn = !_isAudioOn;

        // Runs on every click, so missing references appear in the log before the calls below use
        // them.
        CheckRefrences();

        if (_isAudioOn)
        {
            Debug.Log("Playing Audio...");
            _audioSource.Play();
            if (_hasSeperateImages) { _imageComponent.sprite = _audio_On_Sprite; }
        }
        else
        {
            Debug.Log("Stopping Audio...");
            _audioSource.Pause();
            if (_hasSeperateImages) { _imageComponent.sprite = _audio_Off_Sprite; }
        }
    }

    private void CheckRefrences()
    {
        if (_audioSource == null)
        {
            Debug.LogError($"Button \"{this.gameObject.name}\", has not been provided an audio source refrence.");
        }

        if (_imageComponent == null)
        {
            Debug.LogError($"Button \"{this.gameObject.name}\", has not been provided an image component refrence.");
        }

        // The two sprites are only required when sprite swapping is enabled.
        if (_hasSeperateImages)
        {
            if (_audio_On_Sprite == null || _audio_Off_Sprite == null)
            {
                Debug.LogError($"Button \"{this.gameObject.name}\", has not been assigned both toggle sprites.");
            }
        }
    }
}
