using Audio;
using UnityEngine;

/// <summary>
/// Used to define which audio listener will be used.
/// </summary>
public class SetAudioListener : MonoBehaviour
{
    [SerializeField] private AudioListener sceneAudioListener;

    private void Start()
    {
        // With no listener assigned, AudioManager is not called at all.
        if (sceneAudioListener != null)
        {
            AudioManager.SetCurrentAudioListener(sceneAudioListener);
        }
    }
}
