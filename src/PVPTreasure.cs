/*
 * When a collider tagged Player enters this trigger, plays the Open animation and the treasure
 * sound, then tells the GameManager singleton the game is complete.
 */
using UnityEngine;
using quanenex;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

public class PVPTreasure : MonoBehaviour
{

    public Animator animator;

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag("Player"))
        {
            animator.SetTrigger("Open");
            SoundManager.instance.PlayOneShot(SoundManager.instance.m_TreasureOpen);
            PersistentSingleton<GameManager>.Instance.GameComplete();
        }
    }

}
