/*
 * Drives one digit button of a pin pad run by KeyPinManager, which judges each press. init must
 * run before any press or refresh, since it sets the manager, the digit, the image and its normal
 * colour. Each onKeySlotUnlocked re-enables and recolours the button unless Activate has marked
 * it; after that it stays locked and blue.
 */
using UnityEngine;
using UnityEngine.UI;

public class PinDigits : MonoBehaviour
{

    private KeyPinManager m_Manager;
    private int m_Digit;
    public Text m_Lbl;
    private Image m_Img;
    private bool activated = false;

    private Color m_NormalColor;
    private Button m_Btn;

    void OnEnable()
    {
        KeyPinManager.onKeySlotUnlocked += refreshDigit;
    }

    void OnDisable()
    {

        KeyPinManager.onKeySlotUnlocked -= refreshDigit;
    }

    // Use this for initialization
    void Awake()
    {
        m_Btn = GetComponent<Button>();
    }

    public void init(KeyPinManager manager, int digit)
    {
        m_Manager = manager;
        m_Digit = digit;
        m_Img = GetComponent<Image>();
        m_NormalColor = m_Img.color;
    }

    public void SelectDigit()
    {
        bool isRightDigit = m_Manager.SelectPinDigit(this, m_Digit);

        // A wrong digit, or any digit pressed with no picks left, is locked and shown red until
        // the next onKeySlotUnlocked.
        if(isRightDigit == false)
        {
            m_Btn.interactable = false;
            m_Img.color = Color.red;
        }

    }

    private void refreshDigit()
    {
        if (activated)
            return;

        m_Btn.interactable = true;
        m_Img.color = m_NormalColor;
    }

    public void Activate()
    {
        activated = true;
        m_Btn.interactable = false;
        m_Img.color = Color.blue;
    }

    public void Deactivate()
    {
        // Only blocks input; the colour and the activated flag stay as they are, so the next
        // onKeySlotUnlocked enables the button again.
        m_Btn.interactable = false;
    }

}
