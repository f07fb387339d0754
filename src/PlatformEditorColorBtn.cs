/*
 * Reads this button's Image colour at Start and passes it to InStageEditorManager.ChangeColor
 * whenever ChangeColor is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlatformEditorColorBtn : MonoBehaviour
{
    Color thisColor;
    // Use this for initialization
    void Start()
    {
        thisColor = this.GetComponent<Image>().color;
    }

    public void ChangeColor()
    {
        InStageEditorManager.instance.ChangeColor(thisColor);
    }
}
