/*
 * Keeps one placed stage-editor item in step with its neighbours and with the editor's selection,
 * grid and layer toggles. While enabled it listens to InStageEditorManager events. On a mouse-up,
 * platform and water items re-pick their edge sprite and m_Face from short raycasts, and trap
 * items are pushed away from surfaces, dropped onto a surface below, or deleted. Scaling
 * recomputes the snap step, and lock or hide events switch the collider and renderers. Its mouse
 * callbacks make it the manager's selected object, record where a press began and drag it in steps
 * of the manager's m_GridScale. A platform face picked on a mouse-up is revisited 0.01 seconds
 * later, reading the faces that neighbours have just set, and touching a door sends the item back
 * to the position stored at the last press.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.Tools;

/// <summary>
/// One per placed item. Start reads StageEditorManager.instance and InStageEditorManager.instance,
/// and looks up the platform entry for m_PlatformIndex, so both managers must exist and the index
/// must resolve to an entry before the first frame.
/// </summary>
public class PlatformEditorItem : MonoBehaviour
{

    /// <summary>
    /// Cached once in Start and read only by the lock and hide refreshes; the face, trap and snap
    /// methods look the group up again on every call, so changing m_PlatformIndex later affects
    /// them but not this value.
    /// </summary>
    private PlatformGroup m_MyGroup;

    /// <summary>
    /// Written by the platform and water face methods. Neighbouring items read it through their
    /// raycast hits in ConfirmingPlatformFace, so its value is part of what other tiles decide.
    /// </summary>
    public StageEditorPlatformFace m_Face;

    /// <summary>
    /// Key passed to StageEditorManager.GetPlatformByIndex; the entry's m_Group chooses which
    /// refresh methods do any work, and its m_ID picks the special drag and mouse-up handling.
    /// </summary>
    public int m_PlatformIndex;

    /// <summary>
    /// Filled by Registeritem with whatever the manager's RegisterPlatform returns.
    /// </summary>
    public string m_ItemID;

    /// <summary>
    /// Step used for snapping, but the drag reads the manager's m_GridScale, which OnMouseDown
    /// copies from this field; a change here takes effect at the next press.
    /// </summary>
    public float m_GridSnapSize;

    /// <summary>
    /// Read on the previously selected item when another item is pressed, and it decides how that
    /// item's colour is restored.
    /// </summary>
    public bool m_CanChangeColor;

    public bool m_CanScaled;

    /// <summary>
    /// When true, OnMouseDrag returns before moving anything, although the item can still be
    /// pressed and selected.
    /// </summary>
    public bool m_CantMoved;

    /// <summary>
    /// Kept if assigned before Start. RefreshWaterFace replaces it with the second SpriteRenderer
    /// found by GetComponentsInChildren, so for water items later code works on that renderer.
    /// </summary>
    [HideInInspector]
    public SpriteRenderer m_Render;

    /// <summary>
    /// Snapshot of all SpriteRenderers taken once in Start; renderers added afterwards are not
    /// switched by the hide toggle.
    /// </summary>
    [HideInInspector]
    private SpriteRenderer[] m_Renders;

    /// <summary>
    /// Its enabled state is the lock and hide switch, since Unity mouse callbacks need an enabled
    /// collider. OnMouseDrag also uses its bounds for the blocking rays.
    /// </summary>
    [HideInInspector]
    public Collider2D m_Collider;

    private bool m_Selected = false;

    public bool HasHandles = false;
    /// <summary>
    /// Makes RefreshGridSnapSize use a fixed 0.1 step instead of one derived from sprite width.
    /// </summary>
    public bool FreeMove = false;

    public List<Transform> m_Handles;

    /// <summary>
    /// Its "Selected" bool is cleared when another item takes the selection, but only if m_HasAnim
    /// is true.
    /// </summary>
    public Animator m_Anim;
    public bool m_HasAnim;

    /// <summary>
    /// World offset from the cursor to the item at the moment of the press, added back on each drag
    /// frame so the grabbed point stays under the cursor.
    /// </summary>
    private Vector3 m_TouchOffset;

    /// <summary>
    /// Scratch rectangle rebuilt from current collider bounds at the start of every raycast method;
    /// no value carries over between calls.
    /// </summary>
    private Rect _rayBoundsRectangle;
    /// <summary>
    /// Assigned in Start and again in RefreshPlatformFace and RefreshWaterFace;
    /// ConfirmingPlatformFace uses whichever collider was stored last.
    /// </summary>
    BoxCollider2D _boxCollider;
    Collider2D _collider;

    /// <summary>
    /// When true, RefreshGridSnapSize leaves m_GridSnapSize untouched, unless FreeMove is set.
    /// </summary>
    public bool manualGridSize = false;

    public bool canRotate = false;
    /// <summary>
    /// Set by RotateObject. The next mouse-up that finds no nearby surface only clears it, so a
    /// freshly turned trap is neither dropped nor deleted on that release.
    /// </summary>
    bool afterRotate = false;

    /// <summary>
    /// The manager's DraggingObject value saved before RotateObject forces it true, and put back by
    /// resetDragging.
    /// </summary>
    bool draggingObjectFirst;

    /// <summary>
    /// The subscriptions are paired one for one with OnDisable, so disabled or destroyed items
    /// receive no callbacks. All three mouse-up handlers run for every item, and each returns early
    /// unless the item's group matches, so only one of them does work.
    /// </summary>
    private void OnEnable()
    {
        InStageEditorManager.onItemScaled += RefreshGridSnapSize;
        InStageEditorManager.onLayerLocked += RefreshLockedLayers;
        InStageEditorManager.onLayerHidden += RefreshHiddenLayer;

        // Handlers run in subscription order, so for this item the platform face refresh runs
        // before the trap and water refreshes. Across items the order follows the order in which
        // they were enabled.
        InStageEditorManager.onMouseUps += RefreshPlatformFace;
        InStageEditorManager.onMouseUps += RefreshTrapRotation;
        InStageEditorManager.onMouseUps += RefreshWaterFace;
        // Only the platform face is refreshed when a dungeon is initiated; trap and water items
        // wait for the next mouse-up.
        InStageEditorManager.onDungeonInitiated += RefreshPlatformFace;
    }

    /// <summary>
    /// Each removal matches an addition in OnEnable; an unmatched one would leave the manager's
    /// static events calling back into a destroyed object.
    /// </summary>
    private void OnDisable()
    {
        InStageEditorManager.onItemScaled -= RefreshGridSnapSize;
        InStageEditorManager.onLayerLocked -= RefreshLockedLayers;
        InStageEditorManager.onLayerHidden -= RefreshHiddenLayer;

        InStageEditorManager.onMouseUps -= RefreshPlatformFace;
        InStageEditorManager.onMouseUps -= RefreshTrapRotation;
        InStageEditorManager.onMouseUps -= RefreshWaterFace;
        InStageEditorManager.onDungeonInitiated -= RefreshPlatformFace;
    }

    /// <summary>
    /// Component lookups come first because RefreshGridSnapSize reads m_Render bounds and
    /// RefreshPlatformFace reads the box collider.
    /// </summary>
    void Start()
    {
        if(m_Render == null)
        {
            m_Render = GetComponent<SpriteRenderer>();
        }

        // m_Collider is always re-fetched here, unlike m_Render, so a collider assigned in the
        // inspector is replaced by this object's own.
        m_Collider = GetComponent<Collider2D>();
        _boxCollider = GetComponent<BoxCollider2D>();
        m_Renders = GetComponentsInChildren<SpriteRenderer>();

        // Stored so that lock and hide checks do not have to look up the platform entry each time
        // they run.
        m_MyGroup = StageEditorManager.instance.GetPlatformByIndex(m_PlatformIndex).m_Group;

        RefreshGridSnapSize();
        RefreshPlatformFace();
    }

    /// <summary>
    /// Turns the item 90 degrees clockwise about z. Unity reports the angle in 0 to 360, so from 0
    /// the readings go 270, 180, 90 and back to 0, which are the four buckets RefreshTrapRotation
    /// recognises.
    /// </summary>
    public void RotateObject()
    {
        gameObject.transform.eulerAngles = new Vector3(gameObject.transform.eulerAngles.x, gameObject.transform.eulerAngles.y, gameObject.transform.eulerAngles.z - 90);
        afterRotate = true;

        // A rotation within the second keeps the value saved by the first, not its forced true.
        if (!IsInvoking("resetDragging")) draggingObjectFirst = InStageEditorManager.instance.DraggingObject;
        // The manager's dragging flag stays raised for one second after the turn.
        InStageEditorManager.instance.DraggingObject = true;
        // Invoked by name, so renaming resetDragging breaks the restore without a compile error.
        Invoke("resetDragging", 1.0f);
    }

    /// <summary>
    /// Restores the value captured by the first RotateObject of a burst of rotations.
    /// </summary>
    void resetDragging()
    {
        InStageEditorManager.instance.DraggingObject = draggingObjectFirst;
    }

    /// <summary>
    /// Trap-only mouse-up handler. It casts four short rays along the item's own axes and pushes
    /// the item away from any surface they hit. When none hits, it either drops the item onto a
    /// surface up to 3 units below or deletes it.
    /// </summary>
    private void RefreshTrapRotation()
    {
        if (StageEditorManager.instance.GetPlatformByIndex(m_PlatformIndex).m_Group != PlatformGroup.Trap) return;

        // Fetched on each call, so a collider swapped at runtime is still used.
        _collider = GetComponent<Collider2D>();

        // Both origins below reduce to the bounds centre, whatever the tolerance. For example, min
        // (0,0) and size (1.28,1) give left (0,0.5) and right (1.28,0.5), whose midpoint is
        // (0.64,0.5), and bottom and top at x 0.64 are symmetric about y 0.5, so their midpoint is
        // (0.64,0.5) as well.
        _rayBoundsRectangle = new Rect(_collider.bounds.min.x, _collider.bounds.min.y, _collider.bounds.size.x, _collider.bounds.size.y);
        Vector2 _raycastsStartPositionBottom = new Vector2(_rayBoundsRectangle.center.x, _rayBoundsRectangle.yMin + InStageEditorManager.instance.m_PlatformDetect._obstacleHeightTolerance);
        Vector2 _raycastsStartPositionTop = new Vector2(_rayBoundsRectangle.center.x, _rayBoundsRectangle.yMax - InStageEditorManager.instance.m_PlatformDetect._obstacleHeightTolerance);

        Vector2 _raycastsStartPositionLeft = new Vector2(_rayBoundsRectangle.xMin, _rayBoundsRectangle.center.y);
        Vector2 _raycastsStartPositionRight = new Vector2(_rayBoundsRectangle.xMax, _rayBoundsRectangle.center.y);

        Vector2 _verticalRayOrigin = Vector2.Lerp(_raycastsStartPositionLeft, _raycastsStartPositionRight, 0.5f);
        Vector2 _sideRayOrigin = Vector2.Lerp(_raycastsStartPositionBottom, _raycastsStartPositionTop, 0.5f);

        //Left
        RaycastHit2D _hitLeftOfChar = MMDebug.RayCast(_sideRayOrigin, transform.right, 1.5f, InStageEditorManager.instance.m_PlatformDetect.m_LayerMask, Color.cyan, true);
        //Right
        RaycastHit2D _hitRightOfChar = MMDebug.RayCast(_sideRayOrigin, -transform.right, 1.5f, InStageEditorManager.instance.m_PlatformDetect.m_LayerMask, Color.cyan, true);
        //DownMiddle
        RaycastHit2D _hitBottomOfChar = MMDebug.RayCast(_verticalRayOrigin, -transform.up, 1.1f, InStageEditorManager.instance.m_PlatformDetect.m_LayerMask, Color.blue, true);
        //TopMiddle
        RaycastHit2D _hitTopOfChar = MMDebug.RayCast(_verticalRayOrigin, transform.up, 1.1f, InStageEditorManager.instance.m_PlatformDetect.m_LayerMask, Color.green, true);

        // Longer local-down probe, used only when none of the four short rays hit.
        RaycastHit2D _hitBottomOfMiddleChar = MMDebug.RayCast(_verticalRayOrigin, -transform.up, 3f, InStageEditorManager.instance.m_PlatformDetect.m_LayerMask, Color.blue, true);

        // distance above zero is the hit test, since a miss leaves it at 0. The side rays are 1.5
        // long and the up and down rays 1.1. The "Left" ray is cast along transform.right and the
        // "Right" ray along -transform.right.
        if (_hitLeftOfChar.distance > 0 || _hitRightOfChar.distance > 0 || _hitTopOfChar.distance > 0 || _hitBottomOfChar.distance > 0)
        {
            // A release beside a surface is the first mouse-up after a rotation too.
            afterRotate = false;
            bool right = false;
            bool left = false;
            bool top = false;
            bool bottom = false;

            // Buckets z to within one degree of 0, 180, 270 or 90. Any other angle, such as 45,
            // sets no flag, so no push is applied below, although afterRotate was still cleared.
            if (transform.rotation.eulerAngles.z < 1 || transform.rotation.eulerAngles.z > 359)
            {
                right = true;
            }
            else if (transform.rotation.eulerAngles.z > 179 && transform.rotation.eulerAngles.z < 181)
            {
                left = true;
            }
            else if (transform.rotation.eulerAngles.z > 269 && transform.rotation.eulerAngles.z < 271)
            {
                top = true;
            }
            else if (transform.rotation.eulerAngles.z > 89 && transform.rotation.eulerAngles.z < 91)
            {
                bottom = true;
            }

            // Every push uses distances measured before any move. Pushes from several rays add up,
            // and a hit above alone enters this branch but moves nothing.
            if (_hitBottomOfChar.distance > 0)
            {
                // Moves the item along its local up so the surface below ends 1 unit from the
                // centre. A hit at 0.4 gives a push of 0.6. At z near 0 that means y + 0.6, and at
                // z near 270, where local down points to world left, it means x + 0.6.
                float bottomPush = 1f - _hitBottomOfChar.distance;
                if (right)
                {
                    transform.position = new Vector3(transform.position.x, transform.position.y + bottomPush, transform.position.z);
                }
                else if (left)
                {
                    transform.position = new Vector3(transform.position.x, transform.position.y - bottomPush, transform.position.z);
                }
                else if (top)
                {
                    transform.position = new Vector3(transform.position.x + bottomPush, transform.position.y, transform.position.z);
                }
                else if (bottom)
                {
                    transform.position = new Vector3(transform.position.x - bottomPush, transform.position.y, transform.position.z);
                }
            }

            if (_hitLeftOfChar.distance > 0)
            {
                // The ray along transform.right hit, so the item moves along -transform.right by
                // 1.28 minus the distance, leaving the surface 1.28 from the centre. A hit at 0.5
                // moves it 0.78.
                float sidePush = 1.28f - _hitLeftOfChar.distance;

                if (right)
                {
                    transform.position = new Vector3(transform.position.x - sidePush, transform.position.y, transform.position.z);
                }
                else if (left)
                {
                    transform.position = new Vector3(transform.position.x + sidePush, transform.position.y, transform.position.z);
                }
                else if (top)
                {
                    transform.position = new Vector3(transform.position.x, transform.position.y + sidePush, transform.position.z);
                }
                else if (bottom)
                {
                    transform.position = new Vector3(transform.position.x, transform.position.y - sidePush, transform.position.z);
                }
            }


            if (_hitRightOfChar.distance > 0)
            {
                // Mirror of the case above: the ray along -transform.right hit, so the push goes
                // along +transform.right, for example x + push at z near 0 and y - push at z near
                // 270.
                float sidePush = 1.28f - _hitRightOfChar.distance;


                if (right)
                {
                    transform.position = new Vector3(transform.position.x + sidePush, transform.position.y, transform.position.z);
                }
                else if (left)
                {
                    transform.position = new Vector3(transform.position.x - sidePush, transform.position.y, transform.position.z);
                }
                else if (top)
                {
                    transform.position = new Vector3(transform.position.x, transform.position.y - sidePush, transform.position.z);
                }
                else if (bottom)
                {
                    transform.position = new Vector3(transform.position.x, transform.position.y + sidePush, transform.position.z);
                }
            }
        }
        else
        {
            // First release after a rotation with no nearby surface: the flag is consumed and the
            // item stays where it was turned.
            if (afterRotate)
            {
                afterRotate = false;
                return;
            }

            if (_hitBottomOfMiddleChar.distance > 0)
            {
                // This push is along world y even on a rotated trap. A hit at 2.5 gives 1 - 2.5 =
                // -1.5, so the item drops 1.5 and the surface ends 1 unit below the centre.
                float bottomPush = 1f - _hitBottomOfMiddleChar.distance;
                transform.position = new Vector3(transform.position.x, transform.position.y + bottomPush, transform.position.z);
            }
            else
            {
                // No surface within 3 units below, so the manager's delete is called; nothing
                // after it runs in this method.
                InStageEditorManager.instance.DeleteTheObject(this);

            }
        }
    }
    /// <summary>
    /// Platform-only handler, also called from Start and on dungeon init. Its rays follow world
    /// axes, not the item's rotation, and each is 1.5 long. One set tests the platform mask for
    /// neighbours and the other tests the door mask.
    /// </summary>
    private void RefreshPlatformFace()
    {
        if (StageEditorManager.instance.GetPlatformByIndex(m_PlatformIndex).m_Group != PlatformGroup.Platform) return;

        // Re-fetched each call; ConfirmingPlatformFace later reuses the collider stored here.
        _boxCollider = GetComponent<BoxCollider2D>();

        // As in RefreshTrapRotation, both ray origins come out as the centre of the box bounds.
        _rayBoundsRectangle = new Rect(_boxCollider.bounds.min.x, _boxCollider.bounds.min.y, _boxCollider.bounds.size.x, _boxCollider.bounds.size.y);
        Vector2 _raycastsStartPositionBottom = new Vector2(_rayBoundsRectangle.center.x, _rayBoundsRectangle.yMin + InStageEditorManager.instance.m_PlatformDetect._obstacleHeightTolerance);
        Vector2 _raycastsStartPositionTop = new Vector2(_rayBoundsRectangle.center.x, _rayBoundsRectangle.yMax - InStageEditorManager.instance.m_PlatformDetect._obstacleHeightTolerance);

        Vector2 _raycastsStartPositionLeft = new Vector2(_rayBoundsRectangle.xMin, _rayBoundsRectangle.center.y);
        Vector2 _raycastsStartPositionRight = new Vector2(_rayBoundsRectangle.xMax, _rayBoundsRectangle.center.y);

        Vector2 _verticalRayOrigin = Vector2.Lerp(_raycastsStartPositionLeft, _raycastsStartPositionRight, 0.5f);
        Vector2 _sideRayOrigin = Vector2.Lerp(_raycastsStartPositionBottom, _raycastsStartPositionTop, 0.5f);

        //Left
        RaycastHit2D _hitLeftOfChar = MMDebug.RayCast(_sideRayOrigin, Vector2.right, 1.5f, InStageEditorManager.instance.m_PlatformDetect.m_LayerMask, Color.cyan, true);
        //Right
        RaycastHit2D _hitRightOfChar = MMDebug.RayCast(_sideRayOrigin, -Vector2.right, 1.5f, InStageEditorManager.instance.m_PlatformDetect.m_LayerMask, Color.cyan, true);
        //DownMiddle
        RaycastHit2D _hitBottomOfChar = MMDebug.RayCast(_verticalRayOrigin, Vector2.down, 1.5f, InStageEditorManager.instance.m_PlatformDetect.m_LayerMask, Color.blue, true);
        //TopMiddle
        RaycastHit2D _hitTopOfChar = MMDebug.RayCast(_verticalRayOrigin, Vector2.up, 1.5f, InStageEditorManager.instance.m_PlatformDetect.m_LayerMask, Color.green, true);

        //Left
        RaycastHit2D _hitLeftOfCharDoor = MMDebug.RayCast(_sideRayOrigin, Vector2.right, 1.5f, InStageEditorManager.instance.doorLayerMask, Color.cyan, true);
        //Right
        RaycastHit2D _hitRightOfCharDoor = MMDebug.RayCast(_sideRayOrigin, -Vector2.right, 1.5f, InStageEditorManager.instance.doorLayerMask, Color.cyan, true);
        //DownMiddle
        RaycastHit2D _hitBottomOfCharDoor = MMDebug.RayCast(_verticalRayOrigin, Vector2.down, 1.5f, InStageEditorManager.instance.doorLayerMask, Color.blue, true);
        //TopMiddle
        RaycastHit2D _hitTopOfCharDoor = MMDebug.RayCast(_verticalRayOrigin, Vector2.up, 1.5f, InStageEditorManager.instance.doorLayerMask, Color.green, true);

        // A door hit by ray, or a live door trigger contact, sends the item back to where the last
        // press began and asks the manager to run its mouse-up again. The neighbour hits below
        // were cast before this move and are still used to pick the face.
        if (_hitLeftOfCharDoor.distance > 0 || _hitRightOfCharDoor.distance > 0 || _hitBottomOfCharDoor.distance > 0 || _hitTopOfCharDoor.distance > 0 || colIn)
        {
            colIn = false;
            gameObject.transform.position = firstTransform;
            InStageEditorManager.instance.reOnMouseUp();
        }

        // Nothing is changed when no neighbour ray hits, so the previous sprite and face remain.
        if (_hitLeftOfChar.distance > 0 || _hitRightOfChar.distance > 0 || _hitTopOfChar.distance > 0 || _hitBottomOfChar.distance > 0)
        {
            bool left = false;
            bool right = false;
            bool top = false;
            bool bottom = false;

            // The "left" flag comes from the ray cast toward +x, so it marks a neighbour on the
            // right, which makes this tile a left edge; "right" marks a neighbour toward -x.
            if (_hitLeftOfChar.distance > 0) left = true;
            if (_hitRightOfChar.distance > 0) right = true;
            if (_hitTopOfChar.distance > 0) top = true;
            if (_hitBottomOfChar.distance > 0) bottom = true;

            // Tests run from most to fewest neighbours, so the first match wins. For example,
            // neighbours above, below and toward +x give MiddleLeft, while above and below only
            // fall through to the top-only branch and give BottomMiddle.
            if (top && bottom && left && right)
            {
                m_Render.sprite = InStageEditorManager.instance.m_PlatformDetect.m_MiddleMiddleSprite;
                m_Face = StageEditorPlatformFace.MiddleMiddle;
            }
            else if (top && bottom && left)
            {
                m_Render.sprite = InStageEditorManager.instance.m_PlatformDetect.m_MiddleLeftSprite;
                m_Face = StageEditorPlatformFace.MiddleLeft;
            }
            else if (top && bottom && right)
            {
                m_Render.sprite = InStageEditorManager.instance.m_PlatformDetect.m_MiddleRightSprite;
                m_Face = StageEditorPlatformFace.MiddleRight;

            }
            else if (top && left && right)
            {
                m_Render.sprite = InStageEditorManager.instance.m_PlatformDetect.m_BottomMiddleSprite;
                m_Face = StageEditorPlatformFace.BottomMiddle;
            }
            else if (bottom && left && right)
            {
                m_Render.sprite = InStageEditorManager.instance.m_PlatformDetect.m_TopMiddleSprite;
                m_Face = StageEditorPlatformFace.TopMiddle;

            }
            else if (top && left)
            {
                m_Render.sprite = InStageEditorManager.instance.m_PlatformDetect.m_BottomLeftSprite;
                m_Face = StageEditorPlatformFace.BottomLeft;

            }
            else if (top && right)
            {
                m_Render.sprite = InStageEditorManager.instance.m_PlatformDetect.m_BottomRightSprite;
                m_Face = StageEditorPlatformFace.BottomRight;

            }
            else if (bottom && left)
            {
                m_Render.sprite = InStageEditorManager.instance.m_PlatformDetect.m_TopLeftSprite;
                m_Face = StageEditorPlatformFace.TopLeft;

            }
            else if (bottom && right)
            {
                m_Render.sprite = InStageEditorManager.instance.m_PlatformDetect.m_TopRightSprite;
                m_Face = StageEditorPlatformFace.TopRight;

            }
            else if (left && right)
            {
                // Neighbours on both sides but none above or below are treated as a top-row tile.
                m_Render.sprite = InStageEditorManager.instance.m_PlatformDetect.m_TopMiddleSprite;
                m_Face = StageEditorPlatformFace.TopMiddle;
            }
            else if (left)
            {
                m_Render.sprite = InStageEditorManager.instance.m_PlatformDetect.m_TopLeftSprite;
                m_Face = StageEditorPlatformFace.TopLeft;
            }
            else if (right)
            {
                m_Render.sprite = InStageEditorManager.instance.m_PlatformDetect.m_TopRightSprite;
                m_Face = StageEditorPlatformFace.TopRight;
            }
            else if (top)
            {
                // Reached when top is set and neither side is, whether or not bottom is.
                m_Render.sprite = InStageEditorManager.instance.m_PlatformDetect.m_BottomMiddleSprite;
                m_Face = StageEditorPlatformFace.BottomMiddle;
            }
            else
            {
                // Reached only when bottom alone is set. ConfirmingPlatformFace may later turn
                // this tile into a corner.
                m_Render.sprite = InStageEditorManager.instance.m_PlatformDetect.m_TopMiddleSprite;
                m_Face = StageEditorPlatformFace.TopMiddle;
            }


        }

        // Runs even when nothing was hit. The delay lets every item's handlers for the same event
        // finish first, so the neighbour faces read there are the freshly chosen ones.
        Invoke("ConfirmingPlatformFace", 0.01f);

    }

    /// <summary>
    /// Set by door trigger callbacks and cleared after RefreshPlatformFace has acted on it. It is a
    /// single bool, so leaving any one Door-tagged collider clears it even if another still
    /// overlaps.
    /// </summary>
    bool colIn = false;

    private void OnTriggerEnter2D(Collider2D col)
    {
        // Tag comparison, so only colliders tagged exactly "Door" count, whatever their layer.
        if (col.CompareTag("Door"))
        {
            colIn = true;
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if (col.CompareTag("Door"))
        {
            colIn = false;
        }
    }

    /// <summary>
    /// Second pass for platforms. It recasts the four world-axis neighbour rays without the door
    /// check and only acts when exactly one neighbour, above or below, is found, copying the side
    /// that neighbour's face shows.
    /// </summary>
    private void ConfirmingPlatformFace()
    {
        if (StageEditorManager.instance.GetPlatformByIndex(m_PlatformIndex).m_Group != PlatformGroup.Platform) return;

        // Uses the collider stored by RefreshPlatformFace, with bounds taken from wherever the
        // item is now, including after a door revert.
        _rayBoundsRectangle = new Rect(_boxCollider.bounds.min.x, _boxCollider.bounds.min.y, _boxCollider.bounds.size.x, _boxCollider.bounds.size.y);
        Vector2 _raycastsStartPositionBottom = new Vector2(_rayBoundsRectangle.center.x, _rayBoundsRectangle.yMin + InStageEditorManager.instance.m_PlatformDetect._obstacleHeightTolerance);
        Vector2 _raycastsStartPositionTop = new Vector2(_rayBoundsRectangle.center.x, _rayBoundsRectangle.yMax - InStageEditorManager.instance.m_PlatformDetect._obstacleHeightTolerance);

        Vector2 _raycastsStartPositionLeft = new Vector2(_rayBoundsRectangle.xMin, _rayBoundsRectangle.center.y);
        Vector2 _raycastsStartPositionRight = new Vector2(_rayBoundsRectangle.xMax, _rayBoundsRectangle.center.y);

        Vector2 _verticalRayOrigin = Vector2.Lerp(_raycastsStartPositionLeft, _raycastsStartPositionRight, 0.5f);
        Vector2 _sideRayOrigin = Vector2.Lerp(_raycastsStartPositionBottom, _raycastsStartPositionTop, 0.5f);

        //Left
        RaycastHit2D _hitLeftOfChar = MMDebug.RayCast(_sideRayOrigin, Vector2.right, 1.5f, InStageEditorManager.instance.m_PlatformDetect.m_LayerMask, Color.cyan, true);
        //Right
        RaycastHit2D _hitRightOfChar = MMDebug.RayCast(_sideRayOrigin, -Vector2.right, 1.5f, InStageEditorManager.instance.m_PlatformDetect.m_LayerMask, Color.cyan, true);
        //DownMiddle
        RaycastHit2D _hitBottomOfChar = MMDebug.RayCast(_verticalRayOrigin, -Vector2.up, 1.5f, InStageEditorManager.instance.m_PlatformDetect.m_LayerMask, Color.blue, true);
        //TopMiddle
        RaycastHit2D _hitTopOfChar = MMDebug.RayCast(_verticalRayOrigin, Vector2.up, 1.5f, InStageEditorManager.instance.m_PlatformDetect.m_LayerMask, Color.green, true);

        if (_hitLeftOfChar.distance > 0 || _hitRightOfChar.distance > 0 || _hitTopOfChar.distance > 0 || _hitBottomOfChar.distance > 0)
        {
            bool left = false;
            bool right = false;
            bool top = false;
            bool bottom = false;

            if (_hitLeftOfChar.distance > 0) left = true;
            if (_hitRightOfChar.distance > 0) right = true;
            if (_hitTopOfChar.distance > 0) top = true;
            if (_hitBottomOfChar.distance > 0) bottom = true;

            // Bottom alone made the first pass pick TopMiddle. If the tile below is a left edge
            // (MiddleLeft or BottomLeft), this becomes TopLeft, and if it is a right edge this
            // becomes TopRight; any other face below leaves TopMiddle.
            if (bottom && !right && !left && !top)
            {
                // Every collider on the platform mask is expected to carry a PlatformEditorItem,
                // since the result is used without a null check.
                PlatformEditorItem tempPlatform = _hitBottomOfChar.collider.gameObject.GetComponent<PlatformEditorItem>();

                if (tempPlatform.m_Face == StageEditorPlatformFace.MiddleLeft
                    || tempPlatform.m_Face == StageEditorPlatformFace.BottomLeft)
                {
                    m_Render.sprite = InStageEditorManager.instance.m_PlatformDetect.m_TopLeftSprite;
                    m_Face = StageEditorPlatformFace.TopLeft;

                }
                else if (tempPlatform.m_Face == StageEditorPlatformFace.MiddleRight
                    || tempPlatform.m_Face == StageEditorPlatformFace.BottomRight)
                {
                    m_Render.sprite = InStageEditorManager.instance.m_PlatformDetect.m_TopRightSprite;
                    m_Face = StageEditorPlatformFace.TopRight;
                }
            }
            else if (top && !right && !left && !bottom)
            {
                // Top alone gave BottomMiddle. A left-edge tile above (MiddleLeft or TopLeft)
                // turns this into BottomLeft, a right-edge one into BottomRight.
                PlatformEditorItem tempPlatform = _hitTopOfChar.collider.gameObject.GetComponent<PlatformEditorItem>();
                if (tempPlatform.m_Face == StageEditorPlatformFace.MiddleLeft
                    || tempPlatform.m_Face == StageEditorPlatformFace.TopLeft)
                {
                    m_Render.sprite = InStageEditorManager.instance.m_PlatformDetect.m_BottomLeftSprite;
                    m_Face = StageEditorPlatformFace.BottomLeft;

                }
                else if (tempPlatform.m_Face == StageEditorPlatformFace.MiddleRight
                    || tempPlatform.m_Face == StageEditorPlatformFace.TopRight)
                {
                    m_Render.sprite = InStageEditorManager.instance.m_PlatformDetect.m_BottomRightSprite;
                    m_Face = StageEditorPlatformFace.BottomRight;
                }
            }
        }
    }

    /// <summary>
    /// Water-only mouse-up handler. It uses the same world-axis rays and branch order as
    /// RefreshPlatformFace, but with the water mask, tolerance and sprites, and it also switches
    /// the particle systems under the item.
    /// </summary>
    private void RefreshWaterFace()
    {
        if (StageEditorManager.instance.GetPlatformByIndex(m_PlatformIndex).m_Group != PlatformGroup.Water) return;

        // Needs at least two SpriteRenderers on this object and its children, and the chosen one
        // becomes m_Render for later colour and bounds reads.
        m_Render = GetComponentsInChildren<SpriteRenderer>()[1];

        // Takes the first BoxCollider2D on the object or its children, which may be on a child
        // rather than the root.
        _boxCollider = GetComponentInChildren<BoxCollider2D>();
        _rayBoundsRectangle = new Rect(_boxCollider.bounds.min.x, _boxCollider.bounds.min.y, _boxCollider.bounds.size.x, _boxCollider.bounds.size.y);
        // As in the other handlers, both ray origins come out as the box centre.
        Vector2 _raycastsStartPositionBottom = new Vector2(_rayBoundsRectangle.center.x, _rayBoundsRectangle.yMin + InStageEditorManager.instance.m_WaterDetect._obstacleHeightTolerance);
        Vector2 _raycastsStartPositionTop = new Vector2(_rayBoundsRectangle.center.x, _rayBoundsRectangle.yMax - InStageEditorManager.instance.m_WaterDetect._obstacleHeightTolerance);

        Vector2 _raycastsStartPositionLeft = new Vector2(_rayBoundsRectangle.xMin, _rayBoundsRectangle.center.y);
        Vector2 _raycastsStartPositionRight = new Vector2(_rayBoundsRectangle.xMax, _rayBoundsRectangle.center.y);

        Vector2 _verticalRayOrigin = Vector2.Lerp(_raycastsStartPositionLeft, _raycastsStartPositionRight, 0.5f);
        Vector2 _sideRayOrigin = Vector2.Lerp(_raycastsStartPositionBottom, _raycastsStartPositionTop, 0.5f);

        //Left
        RaycastHit2D _hitLeftOfChar = MMDebug.RayCast(_sideRayOrigin, Vector2.right, 1.5f, InStageEditorManager.instance.m_WaterDetect.m_LayerMask, Color.cyan, true);
        //Right
        RaycastHit2D _hitRightOfChar = MMDebug.RayCast(_sideRayOrigin, -Vector2.right, 1.5f, InStageEditorManager.instance.m_WaterDetect.m_LayerMask, Color.cyan, true);
        //DownMiddle
        RaycastHit2D _hitBottomOfChar = MMDebug.RayCast(_verticalRayOrigin, -Vector2.up, 1.5f, InStageEditorManager.instance.m_WaterDetect.m_LayerMask, Color.blue, true);
        //TopMiddle
        RaycastHit2D _hitTopOfChar = MMDebug.RayCast(_verticalRayOrigin, Vector2.up, 1.5f, InStageEditorManager.instance.m_WaterDetect.m_LayerMask, Color.green, true);

        if (_hitLeftOfChar.distance > 0 || _hitRightOfChar.distance > 0 || _hitTopOfChar.distance > 0 || _hitBottomOfChar.distance > 0)
        {
            bool left = false;
            bool right = false;
            bool top = false;
            bool bottom = false;
            
            if (_hitLeftOfChar.distance > 0) left = true;
            if (_hitRightOfChar.distance > 0) right = true;
            if (_hitTopOfChar.distance > 0) top = true;
            if (_hitBottomOfChar.distance > 0) bottom = true;

            // In every branch the value passed to SetActive is true exactly when nothing was hit
            // above, so particles are requested only on tiles with no water over them; for
            // example, bottom and left give TopLeft with true.
            if (top && bottom && left && right)
            {
                m_Render.sprite = InStageEditorManager.instance.m_WaterDetect.m_MiddleMiddleSprite;
                m_Face = StageEditorPlatformFace.MiddleMiddle;

                // GetComponentsInChildren without includeInactive returns only systems whose
                // objects are active at the time of the call.
                ParticleSystem[] PS = gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < PS.Length; i++)
                {
                    PS[i].gameObject.SetActive(false);
                }

            }
            else if (top && bottom && left)
            {
                m_Render.sprite = InStageEditorManager.instance.m_WaterDetect.m_MiddleLeftSprite;
                m_Face = StageEditorPlatformFace.MiddleLeft;


                ParticleSystem[] PS = gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < PS.Length; i++)
                {
                    PS[i].gameObject.SetActive(false);
                }
            }
            else if (top && bottom && right)
            {
                m_Render.sprite = InStageEditorManager.instance.m_WaterDetect.m_MiddleRightSprite;
                m_Face = StageEditorPlatformFace.MiddleRight;

                ParticleSystem[] PS = gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < PS.Length; i++)
                {
                    PS[i].gameObject.SetActive(false);
                }

            }
            else if (top && left && right)
            {
                m_Render.sprite = InStageEditorManager.instance.m_WaterDetect.m_BottomMiddleSprite;
                m_Face = StageEditorPlatformFace.BottomMiddle;

                ParticleSystem[] PS = gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < PS.Length; i++)
                {
                    PS[i].gameObject.SetActive(false);
                }

            }
            else if (bottom && left && right)
            {
                m_Render.sprite = InStageEditorManager.instance.m_WaterDetect.m_TopMiddleSprite;
                m_Face = StageEditorPlatformFace.TopMiddle;

                ParticleSystem[] PS = gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < PS.Length; i++)
                {
                    PS[i].gameObject.SetActive(true);
                }

            }
            else if (top && left)
            {
                m_Render.sprite = InStageEditorManager.instance.m_WaterDetect.m_BottomLeftSprite;
                m_Face = StageEditorPlatformFace.BottomLeft;

                ParticleSystem[] PS = gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < PS.Length; i++)
                {
                    PS[i].gameObject.SetActive(false);
                }

            }
            else if (top && right)
            {
                m_Render.sprite = InStageEditorManager.instance.m_WaterDetect.m_BottomRightSprite;
                m_Face = StageEditorPlatformFace.BottomRight;

                ParticleSystem[] PS = gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < PS.Length; i++)
                {
                    PS[i].gameObject.SetActive(false);
                }

            }
            else if (bottom && left)
            {
                m_Render.sprite = InStageEditorManager.instance.m_WaterDetect.m_TopLeftSprite;
                m_Face = StageEditorPlatformFace.TopLeft;

                ParticleSystem[] PS = gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < PS.Length; i++)
                {
                    PS[i].gameObject.SetActive(true);
                }
            }
            else if (bottom && right)
            {
                m_Render.sprite = InStageEditorManager.instance.m_WaterDetect.m_TopRightSprite;
                m_Face = StageEditorPlatformFace.TopRight;

                ParticleSystem[] PS = gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < PS.Length; i++)
                {
                    PS[i].gameObject.SetActive(true);
                }
            }
            else if (left && right)
            {
                // Water on both sides with nothing above or below counts as a top-row tile, so its
                // particles are requested.
                m_Render.sprite = InStageEditorManager.instance.m_WaterDetect.m_TopMiddleSprite;
                m_Face = StageEditorPlatformFace.TopMiddle;
            
                ParticleSystem[] PS = gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < PS.Length; i++)
                {
                    PS[i].gameObject.SetActive(true);
                }
            }
            else if (left)
            {
                m_Render.sprite = InStageEditorManager.instance.m_WaterDetect.m_TopLeftSprite;
                m_Face = StageEditorPlatformFace.TopLeft;
                
                ParticleSystem[] PS = gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < PS.Length; i++)
                {
                    PS[i].gameObject.SetActive(true);
                }
            }
            else if (right)
            {
                m_Render.sprite = InStageEditorManager.instance.m_WaterDetect.m_TopRightSprite;
                m_Face = StageEditorPlatformFace.TopRight;
                
                ParticleSystem[] PS = gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < PS.Length; i++)
                {
                    PS[i].gameObject.SetActive(true);
                }
            }
            else if (top)
            {
                m_Render.sprite = InStageEditorManager.instance.m_WaterDetect.m_BottomMiddleSprite;
                m_Face = StageEditorPlatformFace.BottomMiddle;
                
                ParticleSystem[] PS = gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < PS.Length; i++)
                {
                    PS[i].gameObject.SetActive(false);
                }
            }
            else
            {
                m_Render.sprite = InStageEditorManager.instance.m_WaterDetect.m_TopMiddleSprite;
                m_Face = StageEditorPlatformFace.TopMiddle;
                
                ParticleSystem[] PS = gameObject.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < PS.Length; i++)
                {
                    PS[i].gameObject.SetActive(true);
                }
            }

            m_Render.color = new Color(m_Render.color.r,m_Render.color.g,m_Render.color.b, 255);
        }
        else
        {
            // No water neighbour at all: the tile is shown as a lone surface piece with particles
            // requested.
            m_Render.sprite = InStageEditorManager.instance.m_WaterDetect.m_TopMiddleSprite;
            m_Face = StageEditorPlatformFace.TopMiddle;
            
            ParticleSystem[] PS = gameObject.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < PS.Length; i++)
            {
                PS[i].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Stores the ID the manager returns; it is not set anywhere else in this class.
    /// </summary>
    public void Registeritem()
    {
        m_ItemID = InStageEditorManager.instance.RegisterPlatform(this);
    }

    /// <summary>
    /// Chooses the drag step. FreeMove gives 0.1, manualGridSize keeps the current value, platforms
    /// use the full sprite width and other groups a quarter of it. With a world width of 1.28, a
    /// platform snaps by 1.28 and a trap by 0.32.
    /// </summary>
    private void RefreshGridSnapSize()
    {
        if (!FreeMove)
        {
            if (!manualGridSize)
            {
                if (StageEditorManager.instance.GetPlatformByIndex(m_PlatformIndex).m_Group != PlatformGroup.Platform)
                {
                    // Bounds are in world space, so the step follows the item's scale, which is
                    // why onItemScaled triggers this method.
                    m_GridSnapSize = m_Render.bounds.size.x / 4;
                }
                else
                {
                    m_GridSnapSize = m_Render.bounds.size.x;
                }
            }
        }
        else
        {
            m_GridSnapSize = 0.1f;
        }
    }

    /// <summary>
    /// Locking disables only the collider, so the item stays visible but cannot be pressed or
    /// dragged. Groups outside the five listed are never locked here.
    /// </summary>
    private void RefreshLockedLayers()
    {
        if ((m_MyGroup == PlatformGroup.Trap && InStageEditorManager.instance.m_TrapLayerLocked) ||
            (m_MyGroup == PlatformGroup.Platform && InStageEditorManager.instance.m_PlatformLayerLocked) ||
            (m_MyGroup == PlatformGroup.Background && InStageEditorManager.instance.m_BackgroundLayerLocked) ||
            (m_MyGroup == PlatformGroup.Foreground && InStageEditorManager.instance.m_ForegroundLayerLocked) ||
            (m_MyGroup == PlatformGroup.Light && InStageEditorManager.instance.m_LightLayerLocked))
        {
            m_Collider.enabled = false;
        }
        else
        {
            m_Collider.enabled = true;
        }
    }

    /// <summary>
    /// Hiding turns off the collider and every cached renderer. Showing again re-applies the lock
    /// test so that a locked layer stays unclickable after being unhidden.
    /// </summary>
    private void RefreshHiddenLayer()
    {
        if ((m_MyGroup == PlatformGroup.Trap && InStageEditorManager.instance.m_TrapLayerHidden) ||
            (m_MyGroup == PlatformGroup.Platform && InStageEditorManager.instance.m_PlatformLayerHidden) ||
            (m_MyGroup == PlatformGroup.Background && InStageEditorManager.instance.m_BackgroundLayerHidden) ||
            (m_MyGroup == PlatformGroup.Foreground && InStageEditorManager.instance.m_ForegroundLayerHidden) ||
            (m_MyGroup == PlatformGroup.Light && InStageEditorManager.instance.m_LightLayerHidden))
        {
            m_Collider.enabled = false;
            for (int i = 0; i < m_Renders.Length; ++i)
            {
                m_Renders[i].enabled = false;
            }
        }
        else
        {
            // Renderers are re-enabled before the collider check so a shown but locked item is
            // visible yet inert.
            for (int i = 0; i < m_Renders.Length; ++i)
            {
                m_Renders[i].enabled = true;
            }

            if ((m_MyGroup == PlatformGroup.Trap && InStageEditorManager.instance.m_TrapLayerLocked) ||
            (m_MyGroup == PlatformGroup.Platform && InStageEditorManager.instance.m_PlatformLayerLocked) ||
            (m_MyGroup == PlatformGroup.Background && InStageEditorManager.instance.m_BackgroundLayerLocked) ||
            (m_MyGroup == PlatformGroup.Foreground && InStageEditorManager.instance.m_ForegroundLayerLocked) ||
            (m_MyGroup == PlatformGroup.Light && InStageEditorManager.instance.m_LightLayerLocked))
            {
                m_Collider.enabled = false;
            }
            else
            {
                m_Collider.enabled = true;
            }
        }
    }

    void OnMouseOver()
    {
        // Restores white only once per selected flag; while the flag stays false, hovering does
        // nothing.
        if (m_Selected)
        {
            m_Selected = false;
            m_Render.color = Color.white;
        }
    }

    void OnMouseEnter()
    {
    }

    void OnMouseExit()
    {
    }

    /// <summary>
    /// Latch that lets only the first press before a release record firstTransform; OnMouseUp
    /// re-arms it.
    /// </summary>
    bool canUpdateFirstTransform = true;
    public Vector3 firstTransform;

    /// <summary>
    /// Restores the previous selection's look, then makes this item the selection, copies its snap
    /// step to the manager, stores the grab offset and marks dragging as started.
    /// </summary>
    void OnMouseDown()
    {
        // Recorded before the play-mode and UI checks, so even a press that is otherwise ignored
        // updates the return point used by the door check.
        if (canUpdateFirstTransform)
        {
            canUpdateFirstTransform = false;
            firstTransform = gameObject.transform.position;
        }

        if (InStageEditorManager.instance.m_GameMode == GameMode.PlayMode) return;
        if (InStageEditorManager.instance.m_Event.IsPointerOverGameObject()) return;
        if (InStageEditorManager.instance.SelectedObject != null)
        {
            // On the Light and UI sorting layers, a previous item that cannot change colour drops
            // to alpha 0.85, while one that can keeps its colour unchanged.
            if (InStageEditorManager.instance.SelectedObject.sortingLayerName == "Light")
            {
                var tempColor = InStageEditorManager.instance.SelectedObject.color;

                if (!InStageEditorManager.instance.SelectedObjectItem.m_CanChangeColor)
                {
                    InStageEditorManager.instance.SelectedObject.color = new Color(tempColor.r, tempColor.g, tempColor.b, 0.85f);
                }
            }
            else if (InStageEditorManager.instance.SelectedObject.sortingLayerName == "UI")
            {
                var tempColor = InStageEditorManager.instance.SelectedObject.color;

                if (!InStageEditorManager.instance.SelectedObjectItem.m_CanChangeColor)
                {
                    InStageEditorManager.instance.SelectedObject.color = new Color(tempColor.r, tempColor.g, tempColor.b, 0.85f);
                }
            }
            else
            {
                // On other layers, a colour-changeable item keeps its RGB with full alpha, and any
                // other item is reset to opaque white.
                var tempColor = InStageEditorManager.instance.SelectedObject.color;
                if (InStageEditorManager.instance.SelectedObjectItem.m_CanChangeColor)
                {
                    InStageEditorManager.instance.SelectedObject.color = new Color(tempColor.r, tempColor.g, tempColor.b, 1f);
                }
                else
                {
                    InStageEditorManager.instance.SelectedObject.color = new Color(1f, 1f, 1f, 1f);
                }

            }

            if (InStageEditorManager.instance.SelectedObjectItem != null)
            {
                if (InStageEditorManager.instance.SelectedObjectItem.m_HasAnim)
                {
                    InStageEditorManager.instance.SelectedObjectItem.m_Anim.SetBool("Selected", false);
                }
            }
        }

        InStageEditorManager.instance.SelectedObject = m_Render;

        // The drag reads this shared scale, so the last pressed item's step applies to the whole
        // drag.
        InStageEditorManager.instance.m_GridScale = m_GridSnapSize;
        InStageEditorManager.instance.SelectedObjectItem = this;
        Vector3 _touchpos = InStageEditorManager.instance.m_MainCamera.ScreenToWorldPoint(Input.mousePosition);
        // For example, an item at (3,2) pressed with the cursor at world (2.5,1.8) stores
        // (0.5,0.2).
        m_TouchOffset = transform.position - _touchpos;
        InStageEditorManager.instance.ObjectSelected();
        InStageEditorManager.instance.DraggingObject = true;
    }

    void OnMouseUp()
    {
        // Runs before every check, so the trap UI refreshes even in play mode.
        InStageEditorManager.instance.RefreshTrapUI();

        canUpdateFirstTransform = true;
        // In a player build during play mode the release stops here and DraggingObject is left
        // unchanged.
        if (InStageEditorManager.instance.m_BuildTarget == BuildsTarget.player && InStageEditorManager.instance.m_GameMode == GameMode.PlayMode) return;
        InStageEditorManager.instance.DraggingObject = false;

        // Only the item whose entry ID is "TFly" fires the manager's reset on release.
        if (StageEditorManager.instance.GetPlatformByIndex(m_PlatformIndex).m_ID == "TFly")
        {
            StageEditorManager.instance.FireOnLaletResetLocalPosition();
        }

    }

    /// <summary>
    /// Only the current selection moves, and never in play mode, while the pointer is over UI, or
    /// when m_CantMoved is set.
    /// </summary>
    void OnMouseDrag()
    {
        if (InStageEditorManager.instance.m_GameMode == GameMode.PlayMode) return;
        if (m_CantMoved) return;
        if (InStageEditorManager.instance.m_Event.IsPointerOverGameObject() || InStageEditorManager.instance.SelectedObject == null) return;
        if (InStageEditorManager.instance.SelectedObjectItem != this) return;


        Vector3 _touchpos = InStageEditorManager.instance.m_MainCamera.ScreenToWorldPoint(Input.mousePosition);

        // These four IDs are held back near surfaces: 1-unit world-axis rays from the collider
        // centre detect neighbours, and a cross product of the current position with the target
        // decides whether the move is refused.
        if(StageEditorManager.instance.GetPlatformByIndex(m_PlatformIndex).m_ID == "TFly" ||
            StageEditorManager.instance.GetPlatformByIndex(m_PlatformIndex).m_ID == "TCannonDinamis" ||
            StageEditorManager.instance.GetPlatformByIndex(m_PlatformIndex).m_ID == "TSpikesBottom" ||
            StageEditorManager.instance.GetPlatformByIndex(m_PlatformIndex).m_ID == "TRanjauBottom")
        {
            _rayBoundsRectangle = new Rect(m_Collider.bounds.min.x, m_Collider.bounds.min.y, m_Collider.bounds.size.x, m_Collider.bounds.size.y);
            Vector2 _raycastsStartPositionBottom = new Vector2(_rayBoundsRectangle.center.x, _rayBoundsRectangle.yMin + InStageEditorManager.instance.m_PlatformDetect._obstacleHeightTolerance);
            Vector2 _raycastsStartPositionTop = new Vector2(_rayBoundsRectangle.center.x, _rayBoundsRectangle.yMax - InStageEditorManager.instance.m_PlatformDetect._obstacleHeightTolerance);

            Vector2 _raycastsStartPositionLeft = new Vector2(_rayBoundsRectangle.xMin, _rayBoundsRectangle.center.y);
            Vector2 _raycastsStartPositionRight = new Vector2(_rayBoundsRectangle.xMax, _rayBoundsRectangle.center.y);

            Vector2 _verticalRayOrigin = Vector2.Lerp(_raycastsStartPositionLeft, _raycastsStartPositionRight, 0.5f);
            Vector2 _sideRayOrigin = Vector2.Lerp(_raycastsStartPositionBottom, _raycastsStartPositionTop, 0.5f);

            //Left
            RaycastHit2D _hitLeftOfChar = MMDebug.RayCast(_sideRayOrigin, Vector2.right, 1f, InStageEditorManager.instance.m_PlatformDetect.m_LayerMask, Color.cyan, true);
            //Right
            RaycastHit2D _hitRightOfChar = MMDebug.RayCast(_sideRayOrigin, -Vector2.right, 1f, InStageEditorManager.instance.m_PlatformDetect.m_LayerMask, Color.cyan, true);
            //DownMiddle
            RaycastHit2D _hitBottomOfChar = MMDebug.RayCast(_verticalRayOrigin, -Vector2.up, 1f, InStageEditorManager.instance.m_PlatformDetect.m_LayerMask, Color.blue, true);
            //TopMiddle
            RaycastHit2D _hitTopOfChar = MMDebug.RayCast(_verticalRayOrigin, Vector2.up, 1f, InStageEditorManager.instance.m_PlatformDetect.m_LayerMask, Color.green, true);

            if (_hitLeftOfChar.distance > 0 || _hitRightOfChar.distance > 0 || _hitTopOfChar.distance > 0 || _hitBottomOfChar.distance > 0)
            {
                bool left = false;
                bool right = false;
                bool top = false;
                bool bottom = false;

                if (_hitLeftOfChar.distance > 0) left = true;
                if (_hitRightOfChar.distance > 0) right = true;
                if (_hitTopOfChar.distance > 0) top = true;
                if (_hitBottomOfChar.distance > 0) bottom = true;
                if (left || right || top || bottom)
                {
                    // Cross(p, t) has x = p.y*t.z - p.z*t.y and y = p.z*t.x - p.x*t.z, so the test
                    // depends on the z of both points. With p (1,2,0) and t (1,3,-10), x is -20
                    // and y is 10.
                    Vector3 tempVec = Vector3.Cross(transform.position, (_touchpos + m_TouchOffset));

                    // Any single failing test returns, so the item stays put this frame.
                    // Continuing the example, a bottom hit refuses (-20 is below 2) while a left
                    // hit alone allows the move (10 is not below 2).
                    if (bottom)
                    {
                        if (tempVec.x < 2) return;
                    }
                    if (top)
                    {
                        if (tempVec.x > -2) return;
                    }
                    if (left)
                    {
                        if (tempVec.y < 2) return;
                    }
                    if (right)
                    {
                        if (tempVec.y > -2) return;
                    }
                }
            }
        }

        // The raw target is applied first and then replaced by the snapped value in the same
        // frame, so only the snapped position is ever rendered.
        transform.position = _touchpos + m_TouchOffset;

        Vector3 _newPosition = transform.position;

        // Each axis, z included, is rounded to a multiple of m_GridScale. With a scale of 0.32, x
        // = 1.0 gives 1.0 / 0.32 = 3.125, which rounds to 3 and becomes 0.96. Mathf.Round sends
        // exact halves to the even integer.
        transform.position = new Vector3(Mathf.Round(_newPosition.x / InStageEditorManager.instance.m_GridScale) * InStageEditorManager.instance.m_GridScale,
            Mathf.Round(_newPosition.y / InStageEditorManager.instance.m_GridScale) * InStageEditorManager.instance.m_GridScale,
            Mathf.Round(_newPosition.z / InStageEditorManager.instance.m_GridScale) * InStageEditorManager.instance.m_GridScale);

        
    }
    
}
