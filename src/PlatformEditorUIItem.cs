/*
 * Lets a UI palette entry be dragged into the stage editor. On drag start it spawns the entry's
 * prefab, makes it the editor's selection and sets a snap grid from its sprite width. While
 * dragging it moves that copy to the pointer, rounded to the grid. On drag end it takes one trap
 * from stock, saves the unpublished dungeon and may advance the trap tutorial. The handlers share
 * the spawned copy and the editor's grid scale, so OnDrag relies on OnBeginDrag having run, and
 * none of them act in PlayMode.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlatformEditorUIItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

    /// <summary>
    /// Index into the stage editor's platform list; each handler looks the entry up again by this
    /// index.
    /// </summary>
    public int m_PlatformIndex;
    /// <summary>
    /// Set only when OnBeginDrag spawns a copy; OnDrag moves whatever it holds.
    /// </summary>
    GameObject m_spawnedPrefab;

    public void OnBeginDrag(PointerEventData eventData) {
        if (InStageEditorManager.instance.m_GameMode == GameMode.PlayMode) {
            return;
        }
        // Water and Platform entries can always be spawned; Trap and TrapFreeMove entries only
        // while the stock count for their ID is above zero.
        if (StageEditorManager.instance.GetPlatformByIndex(m_PlatformIndex).m_Group == PlatformGroup.Water ||
              StageEditorManager.instance.GetPlatformByIndex(m_PlatformIndex).m_Group == PlatformGroup.Platform ||
              ((StageEditorManager.instance.GetPlatformByIndex(m_PlatformIndex).m_Group == PlatformGroup.Trap ||
              StageEditorManager.instance.GetPlatformByIndex(m_PlatformIndex).m_Group == PlatformGroup.TrapFreeMove) && bw_GameManager.instance.getAvailableTrap(StageEditorManager.instance.GetPlatformByIndex(m_PlatformIndex).m_ID) > 0)) {

            // The UI element's position is in screen space, so it is converted to world space for
            // the starting point.
            m_spawnedPrefab = Instantiate(StageEditorManager.instance.GetPlatformByIndex(m_PlatformIndex).m_Prefab, InStageEditorManager.instance.m_MainCamera.ScreenToWorldPoint(this.transform.position), Quaternion.identity);

            // Before the new copy takes the selection, the previously selected sprite's tint is
            // reset: Light and UI layers get alpha 0.85, colorable items keep their color at full
            // alpha, and the rest go back to plain white.
            if (InStageEditorManager.instance.SelectedObject != null) {
                if (InStageEditorManager.instance.SelectedObject.sortingLayerName == "Light" || InStageEditorManager.instance.SelectedObject.sortingLayerName == "UI") {
                    Color color = InStageEditorManager.instance.SelectedObject.color;
                    InStageEditorManager.instance.SelectedObject.color = new Color(color.r, color.g, color.b, 0.85f);
                }
                else {
                    Color color = InStageEditorManager.instance.SelectedObject.color;
                    if (InStageEditorManager.instance.SelectedObjectItem.m_CanChangeColor) {
                        InStageEditorManager.instance.SelectedObject.color = new Color(color.r, color.g, color.b, 1f);
                    }
                    else {
                        InStageEditorManager.instance.SelectedObject.color = new Color(1f, 1f, 1f, 1f);
                    }
                }
            }

            PlatformEditorItem item = m_spawnedPrefab.GetComponent<PlatformEditorItem>();

            SpriteRenderer render;
            // Uses the item's own renderer reference if set, otherwise the root object's
            // SpriteRenderer.
            if (item.m_Render == null) {
                render = m_spawnedPrefab.GetComponent<SpriteRenderer>();
            }
            else {
                render = item.m_Render;
            }

            // Grid step is 0.1 with no renderer, a quarter of the sprite width for non-Platform
            // groups, and the full width for Platform; a 2-unit Platform snaps every 2 units, a
            // 2-unit trap every 0.5.
            if (render == null) {
                item.m_GridSnapSize = 0.1f;
            }
            else if ((StageEditorManager.instance.GetPlatformByIndex(m_PlatformIndex).m_Group != PlatformGroup.Platform)) {
                item.m_GridSnapSize = render.bounds.size.x / 4;
            }
            else {
                item.m_GridSnapSize = render.bounds.size.x;
            }

            if (item.m_HasAnim) {
                item.m_Anim.SetBool("Selected", true);
            }

            // Publishes the copy as the editor's selection and grid scale; OnDrag reads
            // m_GridScale set here.
            InStageEditorManager.instance.SelectedObject = render;
            InStageEditorManager.instance.SelectedObjectItem = item;
            InStageEditorManager.instance.m_GridScale = item.m_GridSnapSize;
            InStageEditorManager.instance.ObjectSelected();
            InStageEditorManager.instance.DraggingObject = true;
            item.Registeritem();
        }
        else if (bw_GameManager.instance.GetMenuTutorialComplete() == true) {
            MainMenuManager.instance.m_UI.m_DontHaveTrap.SetActive(true);
            quanenex.SoundManager.instance.PlayButtonCancel();
        }
        else if (bw_GameManager.instance.GetDragTrapTutorialComplete() == true) {
            MainMenuManager.instance.m_UI.m_DontHaveTrap.SetActive(true);
            quanenex.SoundManager.instance.PlayButtonCancel();
        }
        else
            return;

    }

    public void OnDrag(PointerEventData eventData) {
        if (InStageEditorManager.instance.m_GameMode == GameMode.PlayMode) {
            return;
        }

        if (StageEditorManager.instance.GetPlatformByIndex(m_PlatformIndex).m_Group == PlatformGroup.Trap || StageEditorManager.instance.GetPlatformByIndex(m_PlatformIndex).m_Group == PlatformGroup.TrapFreeMove) {
            // A trap with no stock was not spawned in OnBeginDrag, so nothing is moved.
            if( bw_GameManager.instance.getAvailableTrap(StageEditorManager.instance.GetPlatformByIndex(m_PlatformIndex).m_ID) <= 0) {
            }
            else {
                Vector3 mousePos = InStageEditorManager.instance.m_MainCamera.ScreenToWorldPoint(Input.mousePosition);
                // Snaps to the nearest grid multiple: with scale 0.5, a pointer at x 1.3 gives
                // round(2.6) = 3, so x 1.5; z is fixed at -10.
                m_spawnedPrefab.transform.position = new Vector3(Mathf.Round(mousePos.x / (InStageEditorManager.instance.m_GridScale)) * InStageEditorManager.instance.m_GridScale, Mathf.Round(mousePos.y / (InStageEditorManager.instance.m_GridScale)) * InStageEditorManager.instance.m_GridScale, -10);
            }
        }
        else {
            Vector3 mousePos = InStageEditorManager.instance.m_MainCamera.ScreenToWorldPoint(Input.mousePosition);
            m_spawnedPrefab.transform.position = new Vector3(Mathf.Round(mousePos.x / (InStageEditorManager.instance.m_GridScale)) * InStageEditorManager.instance.m_GridScale, Mathf.Round(mousePos.y / (InStageEditorManager.instance.m_GridScale)) * InStageEditorManager.instance.m_GridScale, -10);
        }
    }

    public void OnEndDrag(PointerEventData eventData) {
        // In PlayMode OnBeginDrag placed nothing, so there is no stock to take and no draft to save.
        if (InStageEditorManager.instance.m_GameMode == GameMode.PlayMode) {
            return;
        }
        bool isTrap = StageEditorManager.instance.GetPlatformByIndex(m_PlatformIndex).m_Group == PlatformGroup.Trap || StageEditorManager.instance.GetPlatformByIndex(m_PlatformIndex).m_Group == PlatformGroup.TrapFreeMove;
        // Only a trap takes one from its stock (never below zero, so a trap with no stock, which
        // was not placed, keeps zero).
        if (isTrap)
            bw_GameManager.instance.removeAvailableTrap(StageEditorManager.instance.GetPlatformByIndex(m_PlatformIndex).m_ID);
        // Saving and refreshing the trap UI come after the stock change, so both see the new
        // count.
        InStageEditorManager.instance.SaveUnpublishedDungeonmanually(false);
        InStageEditorManager.instance.RefreshTrapUI();
        
        InStageEditorManager.instance.DraggingObject = false;

        if (isTrap) {
            // The tutorial step runs only for a trap and only when neither tutorial flag is
            // complete and trap buying is still off; enabling trap buying keeps later drags from
            // repeating it.
            if (bw_GameManager.instance.GetMenuTutorialComplete() == false && bw_GameManager.instance.GetDragTrapTutorialComplete() == false && bw_GameManager.instance.GetTrapBuyEnabled() == false) {
                //trap tutorial
                bw_GameManager.instance.SetTrapBuyEnabled();

                MainMenuTutorial.instance.closeDragTrapArrow();
                MainMenuTutorial.instance.ShowBuyTrapArrow();
                MainMenuTutorial.instance.ShowTutorial(0);
            }
        }
        

    }
}
