/*
 * Plays the sound manager's star clip as a one-shot.
 */
using UnityEngine;

public class PlayAnimSound : MonoBehaviour
{
    public void PlayStarSound() {
        quanenex.SoundManager.instance.PlayOneShot(quanenex.SoundManager.instance.m_ShowStar);
    }
}
