/*
 * Plays an AudioSource with its pitch and volume each drawn at random from inspector ranges, so
 * repeated plays sound slightly different; PlayAudioSourceAction calls PlaySound from behavior
 * graphs.
 */
using UnityEngine;


public class AudioPitchManager : MonoBehaviour
{
    [SerializeField] 
    private AudioSource audioSource;
    
    [SerializeField] 
    private float minPitch = 0.95f;
    
    [SerializeField] 
    private float maxPitch = 1.05f;
    
    [SerializeField] 
    private float minVolume = 0.9f;
    
    [SerializeField] 
    private float maxVolume = 1f;

    public void PlaySound()
    {
        if (audioSource == null)
        {
            return;
        }

        audioSource.pitch = Random.Range(minPitch, maxPitch);
        audioSource.volume = Random.Range(minVolume, maxVolume);
        audioSource.Play();
    }
}
