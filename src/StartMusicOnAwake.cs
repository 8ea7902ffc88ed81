/*
 * Asks the shared AudioManager to play this scene's music when the object wakes, at full volume
 * unless a custom volume is chosen.
 */
using UnityEngine;

public class StartMusicOnAwake : MonoBehaviour
{
    [SerializeField]
    private SceneMusic _thisScenesMusic;

    [SerializeField]
    private bool _useCustomNewVolume;

    [SerializeField]
    private float _newVolume;

    void Awake()
    {
        if (_useCustomNewVolume) 
        {
            AudioManager.Instance.Play_Music(_thisScenesMusic, _newVolume);
        } 
        else 
        {
            AudioManager.Instance.Play_Music(_thisScenesMusic, 1f);
        }
    }
}
