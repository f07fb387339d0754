/*
 * Holds data only, with no logic: a layer mask, nine sprites named for the cells of a
 * three-by-three grid, and an obstacle height tolerance.
 */
using UnityEngine;

/// <summary>
/// Lets Unity save and show these public fields when this class is a field of a serialized object.
/// </summary>
[System.Serializable]
public class StageEditorPlatformDetect
{
    public LayerMask m_LayerMask;

    public Sprite m_TopLeftSprite;
    public Sprite m_TopRightSprite;
    public Sprite m_TopMiddleSprite;
    public Sprite m_MiddleLeftSprite;
    public Sprite m_MiddleRightSprite;
    public Sprite m_MiddleMiddleSprite;
    public Sprite m_BottomLeftSprite;
    public Sprite m_BottomRightSprite;
    public Sprite m_BottomMiddleSprite;



    //Increase or decrease tolerance between obstacles
    public float _obstacleHeightTolerance = 0.05f;
}
