using UnityEngine;

public enum SoundID { Star1, Star2, Star3, ButtonOpen }

public class SoundManager : MonoBehaviour
{
    public AudioSource audioSource;
    // One clip for each SoundID, in the enum's order.
    public AudioClip[] clips;

    public void PlaySound(SoundID id)
    {
        audioSource.PlayOneShot(clips[(int)id]);
    }
}
