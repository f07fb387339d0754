/*
 * Chooses the tile sprite and face of a platform or water block from the neighbours that touch it.
 * When PVPDungeonBuilder raises onPlatformInstantiated, both handlers run, and each returns early
 * unless StageEditorManager reports this block's group as its own. The remaining handler casts
 * four 1.5-unit rays from the collider's centre on its group's detection mask. It turns
 * positive-distance hits into four flags and maps them, in a fixed order of checks, to a sprite
 * and a StageEditorPlatformFace. Platform blocks then schedule ConfirmingPlatformFace, which
 * corrects a lone vertical neighbour case from that neighbour's m_Face.
 */
using UnityEngine;
using MoreMountains.Tools;

public class PVPPlatformItem : MonoBehaviour
{
    /// <summary>
    /// Key passed to StageEditorManager.GetPlatformByIndex; both handlers read this block's group
    /// through it, so it must be set before onPlatformInstantiated fires.
    /// </summary>
    [HideInInspector]
    public int m_PlatformIndex;
    /// <summary>
    /// Written by each refresh pass; neighbouring items read it in ConfirmingPlatformFace to
    /// correct their own face, so their first pass must have set it.
    /// </summary>
    public  StageEditorPlatformFace m_Face;
    /// <summary>
    /// Target of every sprite swap; OnEnable fills it from this GameObject when it is left empty.
    /// </summary>
    public SpriteRenderer m_Render;

    /// <summary>
    /// World-space copy of the collider bounds, rebuilt at the start of each pass.
    /// </summary>
    Rect _rayBoundsRectangle;
    /// <summary>
    /// Cached by the refresh handlers; ConfirmingPlatformFace reads it without fetching it again,
    /// so it must run after RefreshPlatformFace.
    /// </summary>
    BoxCollider2D _boxCollider;

    void OnEnable()
    {
        // A renderer assigned in the inspector takes precedence; only an empty field falls back to
        // this GameObject's SpriteRenderer.
        if (m_Render == null)
        {
            m_Render = GetComponent<SpriteRenderer>();
        }

        // The event is static, so every enabled item hears it; both handlers subscribe, and the
        // group checks inside them decide which one does any work.
        PVPDungeonBuilder.onPlatformInstantiated += RefreshPlatformFace;
        PVPDungeonBuilder.onPlatformInstantiated += RefreshWaterFace;
    }

    void OnDisable()
    {
        // Matches the subscriptions in OnEnable, so a disabled or destroyed item is not called on
        // the next instantiation event.
        PVPDungeonBuilder.onPlatformInstantiated -= RefreshPlatformFace;
        PVPDungeonBuilder.onPlatformInstantiated -= RefreshWaterFace;
    }

    /// <summary>
    /// Water-group pass: the same neighbour test as RefreshPlatformFace, but it uses m_WaterDetect
    /// settings and sprites, toggles child particles, and schedules no second pass.
    /// </summary>
    void RefreshWaterFace()
    {
        // GetPlatformByIndex must return an entry for m_PlatformIndex; any group other than Water
        // ends this pass here.
        if(StageEditorManager.instance.GetPlatformByIndex(m_PlatformIndex).m_Group != PlatformGroup.Water)
        {
            return;
        }

        // The collider must exist on this GameObject; its world bounds give the rectangle that the
        // ray origins are taken from.
        _boxCollider = this.GetComponent<BoxCollider2D>();
        _rayBoundsRectangle = new Rect(_boxCollider.bounds.min.x, _boxCollider.bounds.min.y, _boxCollider.bounds.size.x, _boxCollider.bounds.size.y);


        // The tolerance is added at the bottom and subtracted at the top, so it cancels out in the
        // midpoint taken below.
        Vector2 leftBottom = new Vector2(_rayBoundsRectangle.center.x, _rayBoundsRectangle.yMin + PVPDungeonBuilder.instance.m_WaterDetect._obstacleHeightTolerance);
        Vector2 top = new Vector2(_rayBoundsRectangle.center.x, _rayBoundsRectangle.yMax - PVPDungeonBuilder.instance.m_WaterDetect._obstacleHeightTolerance);
        Vector2 left = new Vector2(_rayBoundsRectangle.xMin, _rayBoundsRectangle.center.y);
        Vector2 right = new Vector2(_rayBoundsRectangle.xMax, _rayBoundsRectangle.center.y);

        // Both origins end up at the rectangle's centre: for bounds min (2,3) and size (1,1), left
        // and right average to (2.5,3.5), and leftBottom and top also average to (2.5,3.5) for any
        // tolerance.
        Vector2 verticalRayOrigin = Vector2.Lerp(left, right, 0.5f);
        Vector2 sideRayOrigin = Vector2.Lerp(leftBottom, top, 0.5f);

        // _leftHit looks in +x and _rightHit in -x, so _checkLeft means a block to the right and
        // _checkRight means one to the left; _topHit looks up and _bottomHit looks down. The
        // colour arguments only affect MMDebug's debug drawing.
        RaycastHit2D _leftHit = MMDebug.RayCast(sideRayOrigin, Vector2.right, 1.5f, PVPDungeonBuilder.instance.m_WaterDetect.m_LayerMask, Color.cyan, true);
        RaycastHit2D _rightHit = MMDebug.RayCast(sideRayOrigin, -Vector2.right, 1.5f, PVPDungeonBuilder.instance.m_WaterDetect.m_LayerMask, Color.cyan, true);
        RaycastHit2D _bottomHit = MMDebug.RayCast(verticalRayOrigin, -Vector2.up, 1.5f, PVPDungeonBuilder.instance.m_WaterDetect.m_LayerMask, Color.blue, true);
        RaycastHit2D _topHit = MMDebug.RayCast(verticalRayOrigin, Vector2.up, 1.5f, PVPDungeonBuilder.instance.m_WaterDetect.m_LayerMask, Color.green, true);

        // A miss yields a default hit with distance 0, so only hits at a positive distance count
        // as a neighbour. With no neighbour at all, the sprite and m_Face keep their previous
        // values.
        if (_leftHit.distance > 0 || _rightHit.distance > 0 || _topHit.distance > 0 || _bottomHit.distance > 0)
        {
            bool _checkLeft = false;
            bool _checkRight = false;
            bool _checkTop = false;
            bool _checkBottom = false;

            // The flags copy the four positive-distance tests so that the branch conditions below
            // can combine them.
            if (_leftHit.distance > 0)
            {
                _checkLeft = true;
            }
            if (_rightHit.distance > 0)
            {
                _checkRight = true;
            }
            if (_topHit.distance > 0)
            {
                _checkTop = true;
            }
            if (_bottomHit.distance > 0)
            {
                _checkBottom = true;
            }

            //四周全面
            if (_checkTop && _checkBottom && _checkLeft && _checkRight)
            {

                // Checks run from four flags down to one, so a block that matches several patterns
                // takes the first one; for example, blocks above, below and to the right stop at
                // the MiddleLeft branch before any two-flag case is tested.
                m_Render.sprite = PVPDungeonBuilder.instance.m_WaterDetect.m_MiddleMiddleSprite;
                m_Face = StageEditorPlatformFace.MiddleMiddle;

                // Particle objects get SetActive(false) for every Middle and Bottom face in this
                // chain, and SetActive(true) for every Top face.
                var particles = this.gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].gameObject.SetActive(false);
                }
            }
            //上下左三面
            else if (_checkTop && _checkBottom && _checkLeft)
            {
                m_Render.sprite = PVPDungeonBuilder.instance.m_WaterDetect.m_MiddleLeftSprite;
                m_Face = StageEditorPlatformFace.MiddleLeft;

                var particles = this.gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].gameObject.SetActive(false);
                }
            }
            //上下右三面
            else if (_checkTop && _checkBottom && _checkRight)
            {
                m_Render.sprite = PVPDungeonBuilder.instance.m_WaterDetect.m_MiddleRightSprite;
                m_Face = StageEditorPlatformFace.MiddleRight;

                var particles = this.gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].gameObject.SetActive(false);
                }
            }
            //上左右三面
            else if (_checkTop && _checkLeft && _checkRight)
            {
                m_Render.sprite = PVPDungeonBuilder.instance.m_WaterDetect.m_BottomMiddleSprite;
                m_Face = StageEditorPlatformFace.BottomMiddle;

                var particles = this.gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].gameObject.SetActive(false);
                }
            }
            //下左右三面
            else if (_checkBottom && _checkLeft && _checkRight)
            {
                m_Render.sprite = PVPDungeonBuilder.instance.m_WaterDetect.m_TopMiddleSprite;
                m_Face = StageEditorPlatformFace.TopMiddle;

                var particles = this.gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].gameObject.SetActive(true);
                }
            }
            //左下角
            else if (_checkTop && _checkLeft)
            {
                // Blocks above and to the right set _checkTop and _checkLeft and land here as
                // BottomLeft.
                m_Render.sprite = PVPDungeonBuilder.instance.m_WaterDetect.m_BottomLeftSprite;
                m_Face = StageEditorPlatformFace.BottomLeft;

                var particles = this.gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].gameObject.SetActive(false);
                }
            }
            //右下角
            else if (_checkTop && _checkRight)
            {
                m_Render.sprite = PVPDungeonBuilder.instance.m_WaterDetect.m_BottomRightSprite;
                m_Face = StageEditorPlatformFace.BottomRight;
                var particles = this.gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].gameObject.SetActive(false);
                }
            }
            //左上角
            else if (_checkBottom && _checkLeft)
            {
                m_Render.sprite = PVPDungeonBuilder.instance.m_WaterDetect.m_TopLeftSprite;
                m_Face = StageEditorPlatformFace.TopLeft;
                var particles = this.gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].gameObject.SetActive(true);
                }
            }
            //右上角
            else if (_checkBottom && _checkRight)
            {
                m_Render.sprite = PVPDungeonBuilder.instance.m_WaterDetect.m_TopRightSprite;
                m_Face = StageEditorPlatformFace.TopRight;
                var particles = this.gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].gameObject.SetActive(true);
                }
            }
            //顶部
            else if (_checkLeft && _checkRight)
            {
                m_Render.sprite = PVPDungeonBuilder.instance.m_WaterDetect.m_TopMiddleSprite;
                m_Face = StageEditorPlatformFace.TopMiddle;
                var particles = this.gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].gameObject.SetActive(true);
                }
            }
            //左上角
            else if (_checkLeft)
            {
                m_Render.sprite = PVPDungeonBuilder.instance.m_WaterDetect.m_TopLeftSprite;
                m_Face = StageEditorPlatformFace.TopLeft;
                var particles = this.gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].gameObject.SetActive(true);
                }
            }
            //右上角
            else if (_checkRight)
            {
                m_Render.sprite = PVPDungeonBuilder.instance.m_WaterDetect.m_TopRightSprite;
                m_Face = StageEditorPlatformFace.TopRight;
                var particles = this.gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].gameObject.SetActive(true);
                }
            }
            //底部
            else if (_checkTop)
            {
                // Also reached when only the up and down rays hit, since no branch above tests
                // that pair alone; such a block becomes BottomMiddle.
                m_Render.sprite = PVPDungeonBuilder.instance.m_WaterDetect.m_BottomMiddleSprite;
                m_Face = StageEditorPlatformFace.BottomMiddle;

                var particles = this.gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].gameObject.SetActive(false);
                }
            }
            else
            {
                // Only the downward ray hit here, because the enclosing test guarantees that at
                // least one flag is set.
                m_Render.sprite = PVPDungeonBuilder.instance.m_WaterDetect.m_TopMiddleSprite;
                m_Face = StageEditorPlatformFace.TopMiddle;

                var particles = this.gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].gameObject.SetActive(true);
                }
            }

            m_Render.color = new Color(m_Render.color.r,m_Render.color.g,m_Render.color.b, 255);
        }
    }

    /// <summary>
    /// Platform-group pass: the same ray test and decision order as the water pass, using the
    /// m_PlatformDetect sprites and mask, followed by a delayed confirmation.
    /// </summary>
    void RefreshPlatformFace()
    {
        if(StageEditorManager.instance.GetPlatformByIndex(m_PlatformIndex).m_Group != PlatformGroup.Platform)
        {
            return;
        }

        _boxCollider = this.GetComponent<BoxCollider2D>();
        _rayBoundsRectangle = new Rect(_boxCollider.bounds.min.x, _boxCollider.bounds.min.y, _boxCollider.bounds.size.x, _boxCollider.bounds.size.y);


        Vector2 leftBottom = new Vector2(_rayBoundsRectangle.center.x, _rayBoundsRectangle.yMin + PVPDungeonBuilder.instance.m_PlatformDetect._obstacleHeightTolerance);
        Vector2 top = new Vector2(_rayBoundsRectangle.center.x, _rayBoundsRectangle.yMax - PVPDungeonBuilder.instance.m_PlatformDetect._obstacleHeightTolerance);
        Vector2 left = new Vector2(_rayBoundsRectangle.xMin, _rayBoundsRectangle.center.y);
        Vector2 right = new Vector2(_rayBoundsRectangle.xMax, _rayBoundsRectangle.center.y);

        Vector2 verticalRayOrigin = Vector2.Lerp(left, right, 0.5f);
        Vector2 sideRayOrigin = Vector2.Lerp(leftBottom, top, 0.5f);

        RaycastHit2D _leftHit = MMDebug.RayCast(sideRayOrigin, Vector2.right, 1.5f, PVPDungeonBuilder.instance.m_PlatformDetect.m_LayerMask, Color.cyan, true);
        RaycastHit2D _rightHit = MMDebug.RayCast(sideRayOrigin, -Vector2.right, 1.5f, PVPDungeonBuilder.instance.m_PlatformDetect.m_LayerMask, Color.cyan, true);
        RaycastHit2D _bottomHit = MMDebug.RayCast(verticalRayOrigin, -Vector2.up, 1.5f, PVPDungeonBuilder.instance.m_PlatformDetect.m_LayerMask, Color.blue, true);
        RaycastHit2D _topHit = MMDebug.RayCast(verticalRayOrigin, Vector2.up, 1.5f, PVPDungeonBuilder.instance.m_PlatformDetect.m_LayerMask, Color.green, true);

        // Even with no hits, execution falls through to the Invoke below, so the confirmation pass
        // is scheduled for every platform block.
        if (_leftHit.distance > 0 || _rightHit.distance > 0 || _topHit.distance > 0 || _bottomHit.distance > 0)
        {
            bool _checkLeft = false;
            bool _checkRight = false;
            bool _checkTop = false;
            bool _checkBottom = false;

            if (_leftHit.distance > 0)
            {
                _checkLeft = true;
            }
            if (_rightHit.distance > 0)
            {
                _checkRight = true;
            }
            if (_topHit.distance > 0)
            {
                _checkTop = true;
            }
            if (_bottomHit.distance > 0)
            {
                _checkBottom = true;
            }

            //四周全面
            if (_checkTop && _checkBottom && _checkLeft && _checkRight)
            {

                // Same precedence as the water pass: the full set first, then three, two and
                // single neighbours.
                m_Render.sprite = PVPDungeonBuilder.instance.m_PlatformDetect.m_MiddleMiddleSprite;
                m_Face = StageEditorPlatformFace.MiddleMiddle;
            }
            //上下左三面
            else if (_checkTop && _checkBottom && _checkLeft)
            {
                m_Render.sprite = PVPDungeonBuilder.instance.m_PlatformDetect.m_MiddleLeftSprite;
                m_Face = StageEditorPlatformFace.MiddleLeft;
            }
            //上下右三面
            else if (_checkTop && _checkBottom && _checkRight)
            {
                m_Render.sprite = PVPDungeonBuilder.instance.m_PlatformDetect.m_MiddleRightSprite;
                m_Face = StageEditorPlatformFace.MiddleRight;
            }
            //上左右三面
            else if (_checkTop && _checkLeft && _checkRight)
            {
                m_Render.sprite = PVPDungeonBuilder.instance.m_PlatformDetect.m_BottomMiddleSprite;
                m_Face = StageEditorPlatformFace.BottomMiddle;
            }
            //下左右三面
            else if (_checkBottom && _checkLeft && _checkRight)
            {
                m_Render.sprite = PVPDungeonBuilder.instance.m_PlatformDetect.m_TopMiddleSprite;
                m_Face = StageEditorPlatformFace.TopMiddle;
            }
            //左下角
            else if (_checkTop && _checkLeft)
            {
                m_Render.sprite = PVPDungeonBuilder.instance.m_PlatformDetect.m_BottomLeftSprite;
                m_Face = StageEditorPlatformFace.BottomLeft;
            }
            //右下角
            else if (_checkTop && _checkRight)
            {
                m_Render.sprite = PVPDungeonBuilder.instance.m_PlatformDetect.m_BottomRightSprite;
                m_Face = StageEditorPlatformFace.BottomRight;
            }
            //左上角
            else if (_checkBottom && _checkLeft)
            {
                m_Render.sprite = PVPDungeonBuilder.instance.m_PlatformDetect.m_TopLeftSprite;
                m_Face = StageEditorPlatformFace.TopLeft;
            }
            //右上角
            else if (_checkBottom && _checkRight)
            {
                m_Render.sprite = PVPDungeonBuilder.instance.m_PlatformDetect.m_TopRightSprite;
                m_Face = StageEditorPlatformFace.TopRight;
            }
            //顶部
            else if (_checkLeft && _checkRight)
            {
                m_Render.sprite = PVPDungeonBuilder.instance.m_PlatformDetect.m_TopMiddleSprite;
                m_Face = StageEditorPlatformFace.TopMiddle;
            }
            //左上角
            else if (_checkLeft)
            {
                m_Render.sprite = PVPDungeonBuilder.instance.m_PlatformDetect.m_TopLeftSprite;
                m_Face = StageEditorPlatformFace.TopLeft;
            }
            //右上角
            else if (_checkRight)
            {
                m_Render.sprite = PVPDungeonBuilder.instance.m_PlatformDetect.m_TopRightSprite;
                m_Face = StageEditorPlatformFace.TopRight;
            }
            //底部
            else if (_checkTop)
            {
                // Reached with only a block above, or with blocks above and below but none beside;
                // ConfirmingPlatformFace may refine the first case.
                m_Render.sprite = PVPDungeonBuilder.instance.m_PlatformDetect.m_BottomMiddleSprite;
                m_Face = StageEditorPlatformFace.BottomMiddle;
            }
            else
            {
                // Only a block below: it becomes TopMiddle here, which ConfirmingPlatformFace may
                // turn into TopLeft or TopRight.
                m_Render.sprite = PVPDungeonBuilder.instance.m_PlatformDetect.m_TopMiddleSprite;
                m_Face = StageEditorPlatformFace.TopMiddle;
            }

        }

        // Invoke finds the method by its name string, so renaming ConfirmingPlatformFace stops it
        // from being called. Every item handles the same event call before this delay ends, so the
        // neighbours' m_Face values come from their first pass when it runs.
        this.Invoke("ConfirmingPlatformFace", .01f);

    }

    /// <summary>
    /// Second pass for platform blocks: recasts the same four rays and changes the face only when
    /// exactly one vertical neighbour and no side neighbour exist, taking the side from that
    /// neighbour's face; every other combination is left as is.
    /// </summary>
    void ConfirmingPlatformFace()
    {
        // Needs the _boxCollider cached by RefreshPlatformFace; its bounds are read again here.
        _rayBoundsRectangle = new Rect(_boxCollider.bounds.min.x, _boxCollider.bounds.min.y, _boxCollider.bounds.size.x, _boxCollider.bounds.size.y);
        Vector2 leftBottom = new Vector2(_rayBoundsRectangle.center.x, _rayBoundsRectangle.yMin + PVPDungeonBuilder.instance.m_PlatformDetect._obstacleHeightTolerance);
        Vector2 top = new Vector2(_rayBoundsRectangle.center.x, _rayBoundsRectangle.yMax - PVPDungeonBuilder.instance.m_PlatformDetect._obstacleHeightTolerance);
        Vector2 left = new Vector2(_rayBoundsRectangle.xMin, _rayBoundsRectangle.center.y);
        Vector2 right = new Vector2(_rayBoundsRectangle.xMax, _rayBoundsRectangle.center.y);

        Vector2 verticalRayOrigin = Vector2.Lerp(left, right, 0.5f);
        Vector2 sideRayOrigin = Vector2.Lerp(leftBottom, top, 0.5f);

        RaycastHit2D _leftHit = MMDebug.RayCast(sideRayOrigin, Vector2.right, 1.5f, PVPDungeonBuilder.instance.m_PlatformDetect.m_LayerMask, Color.cyan, true);
        RaycastHit2D _rightHit = MMDebug.RayCast(sideRayOrigin, -Vector2.right, 1.5f, PVPDungeonBuilder.instance.m_PlatformDetect.m_LayerMask, Color.cyan, true);
        RaycastHit2D _bottomHit = MMDebug.RayCast(verticalRayOrigin, -Vector2.up, 1.5f, PVPDungeonBuilder.instance.m_PlatformDetect.m_LayerMask, Color.blue, true);
        RaycastHit2D _topHit = MMDebug.RayCast(verticalRayOrigin, Vector2.up, 1.5f, PVPDungeonBuilder.instance.m_PlatformDetect.m_LayerMask, Color.green, true);

        if (_leftHit.distance > 0 || _rightHit.distance > 0 || _topHit.distance > 0 || _bottomHit.distance > 0)
        {
            bool _checkLeft = false;
            bool _checkRight = false;
            bool _checkTop = false;
            bool _checkBottom = false;

            if (_leftHit.distance > 0)
            {
                _checkLeft = true;
            }
            if (_rightHit.distance > 0)
            {
                _checkRight = true;
            }
            if (_topHit.distance > 0)
            {
                _checkTop = true;
            }
            if (_bottomHit.distance > 0)
            {
                _checkBottom = true;
            }


            //底部有东侧，矫正为顶角
            if (_checkBottom && !_checkRight && !_checkLeft && !_checkTop)
            {
                // Only a block below: a MiddleLeft or BottomLeft neighbour makes this block
                // TopLeft, and a MiddleRight or BottomRight neighbour makes it TopRight; any other
                // face keeps the first-pass TopMiddle. The hit object is expected to carry a
                // PVPPlatformItem.
                PVPPlatformItem _platform = _bottomHit.collider.gameObject.GetComponent<PVPPlatformItem>();
                if (_platform.m_Face == StageEditorPlatformFace.MiddleLeft || _platform.m_Face == StageEditorPlatformFace.BottomLeft)
                {
                    m_Render.sprite = PVPDungeonBuilder.instance.m_PlatformDetect.m_TopLeftSprite;
                    m_Face = StageEditorPlatformFace.TopLeft;
                }
                else if (_platform.m_Face == StageEditorPlatformFace.MiddleRight || _platform.m_Face == StageEditorPlatformFace.BottomRight)
                {
                    m_Render.sprite = PVPDungeonBuilder.instance.m_PlatformDetect.m_TopRightSprite;
                    m_Face = StageEditorPlatformFace.TopRight;
                }
            }
            else if (_checkTop && !_checkRight && !_checkLeft && !_checkBottom)
            {
                // Only a block above: a MiddleLeft or TopLeft neighbour makes this block
                // BottomLeft, and a MiddleRight or TopRight neighbour makes it BottomRight;
                // otherwise the first-pass BottomMiddle stays.
                PVPPlatformItem _platform = _topHit.collider.gameObject.GetComponent<PVPPlatformItem>();
                if (_platform.m_Face == StageEditorPlatformFace.MiddleLeft || _platform.m_Face == StageEditorPlatformFace.TopLeft)
                {
                    m_Render.sprite = PVPDungeonBuilder.instance.m_PlatformDetect.m_BottomLeftSprite;
                    m_Face = StageEditorPlatformFace.BottomLeft;
                }
                else if (_platform.m_Face == StageEditorPlatformFace.MiddleRight || _platform.m_Face == StageEditorPlatformFace.TopRight)
                {
                    m_Render.sprite = PVPDungeonBuilder.instance.m_PlatformDetect.m_BottomRightSprite;
                    m_Face = StageEditorPlatformFace.BottomRight;
                }

            }

        }
    }
}
