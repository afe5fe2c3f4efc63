using UnityEngine;

/// <summary>
/// Plays the game's sounds on its AudioSource unless the game is muted.
/// </summary>
public class SoundManager : SingletonMono<SoundManager>
{
    /// <summary>
    /// One clip for each SoundType, in its order.
    /// </summary>
    public AudioClip[] clips;

    public void PlayOneShot(SoundType type, float volume)
    {
        if (SingletonMono<GameManager>.Instance.isMute)
            return;
        GetComponent<AudioSource>().PlayOneShot(clips[(int)type], volume);
    }
}
