/*
 * Runs a pin-lock puzzle in which the player taps digit buttons to match a one- to three-digit
 * key. Start chooses the key and calls Initialize, which labels up to ten buttons in shuffled
 * order and shows one slot frame per key digit. Each press arrives through SelectPinDigit, which
 * first spends a key pick and then compares the digit with the slot at m_CurrentSlotsIndex. A
 * wrong press flashes that slot red and a delayed ResetPinColor restores it, while a right press
 * fills the slot and advances. The final match disables the buttons, and HideKeyPin resumes the
 * level a second later. When no pick can be spent, a popup offers ResetKeyWithGems.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

using quanenex;

public class KeyPinManager : MonoBehaviour
{
    /// <summary>
    /// Raised once per pick actually spent, only when no Tutorial instance exists, right after the
    /// spend notification is shown.
    /// </summary>
    public delegate void OnKeyPickSpent();
    public static event OnKeyPickSpent onKeyPickSpent;

    /// <summary>
    /// Raised when a correct digit moves on to a further slot, but not on the last slot.
    /// ResetKeyWithGems also raises it after a successful reset.
    /// </summary>
    public delegate void OnKeySlotUnlocked();
    public static event OnKeySlotUnlocked onKeySlotUnlocked;

    /// <summary>
    /// Outside PVP, setting Testing makes Start read the dungeon list entry at TestSlot instead of
    /// the selected dungeon index.
    /// </summary>
    public bool Testing;
    public int TestSlot;
    
    /// <summary>
    /// Expected digit for each slot, in order. Initialize builds this as a fresh copy of the values
    /// it receives.
    /// </summary>
    public List<int> m_CurrentSlots;
    /// <summary>
    /// Slot currently being guessed. It indexes m_CurrentSlots and chooses which slot image and
    /// label to update, and every value of 2 or more maps to the third slot.
    /// </summary>
    public int m_CurrentSlotsIndex = 0;

    /// <summary>
    /// Initialize and DisablePinDigits touch all ten elements, so every element must be assigned.
    /// </summary>
    public PinDigits[] m_DigitBtn = new PinDigits[10];

    public GameObject m_Slot1Obj, m_Slot2Obj, m_Slot3Obj;
    public Text m_Slot1Lbl, m_Slot2Lbl, m_Slot3Lbl;
    /// <summary>
    /// Filled in Start. Initialize uses m_Slot1Img, so Start must run before any call to
    /// Initialize.
    /// </summary>
    Image m_Slot1Img, m_Slot2Img, m_Slot3Img;

    public GameObject buttonBack; // disabled while the menu tutorial is not complete

    public Text needGemText; // need gem text showing up when player doesn't have enough key

    public GameObject FinishReset;
    public Text FinishResetText;

    /// <summary>
    /// Start picks the key source: random digits in PVP, otherwise a stored dungeon entry. It
    /// caches the slot images before calling Initialize, because Initialize needs them.
    /// </summary>
    private void Start()
    {
        if (!bw_GameManager.instance.GetMenuTutorialComplete())
        {
            buttonBack.SetActive(false);
        }

        m_Slot1Img = m_Slot1Obj.GetComponent<Image>();
        m_Slot2Img = m_Slot2Obj.GetComponent<Image>();
        m_Slot3Img = m_Slot3Obj.GetComponent<Image>();

        if (bw_GameManager.instance.PlayerIsPlayingPVP())
        {
            List<int> l_KeyDigits = new List<int>();
            // The PVP digit and slot levels come from the stage editor and are converted into a
            // digit setting and a slot count.
            KeyPinDigit _Digits = bw_GameManager.instance.GetPinDigitValueFromLvl(StageEditorManager.instance.GetPVPKeyDigitLvl());
            KeyPinSlot _Slot = bw_GameManager.instance.GetPinSlotValueFromLvl(StageEditorManager.instance.GetPVPKeySlotLvl());
            int itemCount = 0;
            
            // Maps the slot setting to how many key digits are drawn. A setting other than these
            // three leaves itemCount at 0.
            if(_Slot == KeyPinSlot.OneSlot ) 
            {
                itemCount = 1;
            }
            else if(_Slot == KeyPinSlot.TwoSlot ) 
            {
                itemCount = 2;
            }
            else if(_Slot == KeyPinSlot.ThirdSlot ) 
            {
                itemCount = 3;
            }
            
            for (int i = 0; i < itemCount; i++)
            {
                // Random.Range with an int upper bound of 9 yields 0 to 8, and GetRandomIndex
                // skips digits already drawn. PVP key digits are therefore distinct and never 9; a
                // TwoSlot key might be [4, 0].
                int digit = GetRandomIndex(l_KeyDigits, 9);
                l_KeyDigits.Add(digit);
            }

            Initialize(_Digits, l_KeyDigits);
        }
        else
        {
            if (Testing)
            {
                List<int> l_Values = new List<int>();
                // Copies the test entry's slot numbers into a new list and passes that entry's
                // digit setting to Initialize.
                for (int i = 0; i < DungeonItemList.Load()[TestSlot].m_SlotNumber.Count; i++)
                {
                    l_Values.Add(DungeonItemList.Load()[TestSlot].m_SlotNumber[i]);
                }
                
                Initialize(DungeonItemList.Load()[TestSlot].m_TheDigits, l_Values);
            }
            else
            {
                List<int> l_Values = new List<int>();
                // Same as the test branch, but indexed by the dungeon currently selected in the
                // game manager.
                for (int i = 0; i < DungeonItemList.Load()[bw_GameManager.instance.GetSelectedDungeonIndex()].m_SlotNumber.Count; i++)
                {
                    l_Values.Add(DungeonItemList.Load()[bw_GameManager.instance.GetSelectedDungeonIndex()].m_SlotNumber[i]);
                }
                
                Initialize(DungeonItemList.Load()[bw_GameManager.instance.GetSelectedDungeonIndex()].m_TheDigits, l_Values);
            }
        }
    }

    /// <summary>
    /// Initialize sets up the puzzle for one key. It can be called again, because it resets the
    /// slot index and re-shows every button and slot before trimming them.
    /// </summary>
    public void Initialize(KeyPinDigit keyDigits, List<int> values)
    {
        m_CurrentSlotsIndex = 0;
        KeyPinSlot keyLength;

        // A count of 1 gives one slot and 2 gives two. Anything else, including 0 or more than 3,
        // falls through to three visible slots.
        if (values.Count == 1)
            keyLength = KeyPinSlot.OneSlot;
        else if (values.Count == 2)
            keyLength = KeyPinSlot.TwoSlot;
        else
            keyLength = KeyPinSlot.ThirdSlot;

        m_CurrentSlots = new List<int>();
        for (int i = 0; i < values.Count; i++)
        {
            m_CurrentSlots.Add(values[i]);
        }
        
        // The buttons display only entries of DigitList. A key digit that is not in this list
        // therefore cannot be entered.
        List<int> DigitList = bw_GameManager.instance.GetPinDigitList(keyDigits, values);
        List<int> RandomList = new List<int>();

        // RandomList becomes a random permutation of 0..Count-1 and only decides the order of the
        // buttons. For example, DigitList [2, 5, 7, 9] with RandomList [3, 0, 2, 1] labels the
        // buttons 9, 2, 7, 5.
        for (int i = 0; i < DigitList.Count; i++)
        {
            // Each draw retries until it hits an unused index. With ten entries, the last draw
            // succeeds only one time in ten.
            int index = GetRandomIndex(RandomList, DigitList.Count);
            RandomList.Add(index);
        }

        // Marks the first slot as the one being guessed. Cyan is also the colour ResetPinColor
        // returns slots to.
        m_Slot1Img.color = Color.cyan;

        // All ten buttons are shown first and each branch then hides the unused tail. This way a
        // repeat call with fewer digits leaves no stale buttons visible.
        m_DigitBtn[0].gameObject.SetActive(true);
        m_DigitBtn[1].gameObject.SetActive(true);
        m_DigitBtn[2].gameObject.SetActive(true);
        m_DigitBtn[3].gameObject.SetActive(true);
        m_DigitBtn[4].gameObject.SetActive(true);
        m_DigitBtn[5].gameObject.SetActive(true);
        m_DigitBtn[6].gameObject.SetActive(true);
        m_DigitBtn[7].gameObject.SetActive(true);
        m_DigitBtn[8].gameObject.SetActive(true);
        m_DigitBtn[9].gameObject.SetActive(true);

        // Each branch reads as many entries as it shows buttons, so DigitList must hold at
        // least that many.
        if (keyDigits == KeyPinDigit.FourDigit)
        {
            m_DigitBtn[4].gameObject.SetActive(false);
            m_DigitBtn[5].gameObject.SetActive(false);
            m_DigitBtn[6].gameObject.SetActive(false);
            m_DigitBtn[7].gameObject.SetActive(false);
            m_DigitBtn[8].gameObject.SetActive(false);
            m_DigitBtn[9].gameObject.SetActive(false);

            m_DigitBtn[0].m_Lbl.text = DigitList[RandomList[0]].ToString();
            // The label text and the value passed to init come from the same DigitList entry. This
            // keeps what the button shows equal to what it reports back.
            m_DigitBtn[0].init(this, DigitList[RandomList[0]]);
            m_DigitBtn[1].m_Lbl.text = DigitList[RandomList[1]].ToString();
            m_DigitBtn[1].init(this, DigitList[RandomList[1]]);
            m_DigitBtn[2].m_Lbl.text = DigitList[RandomList[2]].ToString();
            m_DigitBtn[2].init(this, DigitList[RandomList[2]]);
            m_DigitBtn[3].m_Lbl.text = DigitList[RandomList[3]].ToString();
            m_DigitBtn[3].init(this, DigitList[RandomList[3]]);
        }
        else if (keyDigits == KeyPinDigit.FiveDigit)
        {
            m_DigitBtn[5].gameObject.SetActive(false);
            m_DigitBtn[6].gameObject.SetActive(false);
            m_DigitBtn[7].gameObject.SetActive(false);
            m_DigitBtn[8].gameObject.SetActive(false);
            m_DigitBtn[9].gameObject.SetActive(false);

            m_DigitBtn[0].m_Lbl.text = DigitList[RandomList[0]].ToString();
            m_DigitBtn[0].init(this, DigitList[RandomList[0]]);
            m_DigitBtn[1].m_Lbl.text = DigitList[RandomList[1]].ToString();
            m_DigitBtn[1].init(this, DigitList[RandomList[1]]);
            m_DigitBtn[2].m_Lbl.text = DigitList[RandomList[2]].ToString();
            m_DigitBtn[2].init(this, DigitList[RandomList[2]]);
            m_DigitBtn[3].m_Lbl.text = DigitList[RandomList[3]].ToString();
            m_DigitBtn[3].init(this, DigitList[RandomList[3]]);
            m_DigitBtn[4].m_Lbl.text = DigitList[RandomList[4]].ToString();
            m_DigitBtn[4].init(this, DigitList[RandomList[4]]);
        }
        else if (keyDigits == KeyPinDigit.SixDigit)
        {
            m_DigitBtn[6].gameObject.SetActive(false);
            m_DigitBtn[7].gameObject.SetActive(false);
            m_DigitBtn[8].gameObject.SetActive(false);
            m_DigitBtn[9].gameObject.SetActive(false);

            m_DigitBtn[0].m_Lbl.text = DigitList[RandomList[0]].ToString();
            m_DigitBtn[0].init(this, DigitList[RandomList[0]]);
            m_DigitBtn[1].m_Lbl.text = DigitList[RandomList[1]].ToString();
            m_DigitBtn[1].init(this, DigitList[RandomList[1]]);
            m_DigitBtn[2].m_Lbl.text = DigitList[RandomList[2]].ToString();
            m_DigitBtn[2].init(this, DigitList[RandomList[2]]);
            m_DigitBtn[3].m_Lbl.text = DigitList[RandomList[3]].ToString();
            m_DigitBtn[3].init(this, DigitList[RandomList[3]]);
            m_DigitBtn[4].m_Lbl.text = DigitList[RandomList[4]].ToString();
            m_DigitBtn[4].init(this, DigitList[RandomList[4]]);
            m_DigitBtn[5].m_Lbl.text = DigitList[RandomList[5]].ToString();
            m_DigitBtn[5].init(this, DigitList[RandomList[5]]);
        }
        else if (keyDigits == KeyPinDigit.SevenDigit)
        {
            m_DigitBtn[7].gameObject.SetActive(false);
            m_DigitBtn[8].gameObject.SetActive(false);
            m_DigitBtn[9].gameObject.SetActive(false);

            m_DigitBtn[0].m_Lbl.text = DigitList[RandomList[0]].ToString();
            m_DigitBtn[0].init(this, DigitList[RandomList[0]]);
            m_DigitBtn[1].m_Lbl.text = DigitList[RandomList[1]].ToString();
            m_DigitBtn[1].init(this, DigitList[RandomList[1]]);
            m_DigitBtn[2].m_Lbl.text = DigitList[RandomList[2]].ToString();
            m_DigitBtn[2].init(this, DigitList[RandomList[2]]);
            m_DigitBtn[3].m_Lbl.text = DigitList[RandomList[3]].ToString();
            m_DigitBtn[3].init(this, DigitList[RandomList[3]]);
            m_DigitBtn[4].m_Lbl.text = DigitList[RandomList[4]].ToString();
            m_DigitBtn[4].init(this, DigitList[RandomList[4]]);
            m_DigitBtn[5].m_Lbl.text = DigitList[RandomList[5]].ToString();
            m_DigitBtn[5].init(this, DigitList[RandomList[5]]);
            m_DigitBtn[6].m_Lbl.text = DigitList[RandomList[6]].ToString();
            m_DigitBtn[6].init(this, DigitList[RandomList[6]]);
        }
        else if (keyDigits == KeyPinDigit.EightDigit)
        {
            m_DigitBtn[8].gameObject.SetActive(false);
            m_DigitBtn[9].gameObject.SetActive(false);

            m_DigitBtn[0].m_Lbl.text = DigitList[RandomList[0]].ToString();
            m_DigitBtn[0].init(this, DigitList[RandomList[0]]);
            m_DigitBtn[1].m_Lbl.text = DigitList[RandomList[1]].ToString();
            m_DigitBtn[1].init(this, DigitList[RandomList[1]]);
            m_DigitBtn[2].m_Lbl.text = DigitList[RandomList[2]].ToString();
            m_DigitBtn[2].init(this, DigitList[RandomList[2]]);
            m_DigitBtn[3].m_Lbl.text = DigitList[RandomList[3]].ToString();
            m_DigitBtn[3].init(this, DigitList[RandomList[3]]);
            m_DigitBtn[4].m_Lbl.text = DigitList[RandomList[4]].ToString();
            m_DigitBtn[4].init(this, DigitList[RandomList[4]]);
            m_DigitBtn[5].m_Lbl.text = DigitList[RandomList[5]].ToString();
            m_DigitBtn[5].init(this, DigitList[RandomList[5]]);
            m_DigitBtn[6].m_Lbl.text = DigitList[RandomList[6]].ToString();
            m_DigitBtn[6].init(this, DigitList[RandomList[6]]);
            m_DigitBtn[7].m_Lbl.text = DigitList[RandomList[7]].ToString();
            m_DigitBtn[7].init(this, DigitList[RandomList[7]]);
        }
        else if (keyDigits == KeyPinDigit.NineDigit)
        {
            m_DigitBtn[9].gameObject.SetActive(false);

            m_DigitBtn[0].m_Lbl.text = DigitList[RandomList[0]].ToString();
            m_DigitBtn[0].init(this, DigitList[RandomList[0]]);
            m_DigitBtn[1].m_Lbl.text = DigitList[RandomList[1]].ToString();
            m_DigitBtn[1].init(this, DigitList[RandomList[1]]);
            m_DigitBtn[2].m_Lbl.text = DigitList[RandomList[2]].ToString();
            m_DigitBtn[2].init(this, DigitList[RandomList[2]]);
            m_DigitBtn[3].m_Lbl.text = DigitList[RandomList[3]].ToString();
            m_DigitBtn[3].init(this, DigitList[RandomList[3]]);
            m_DigitBtn[4].m_Lbl.text = DigitList[RandomList[4]].ToString();
            m_DigitBtn[4].init(this, DigitList[RandomList[4]]);
            m_DigitBtn[5].m_Lbl.text = DigitList[RandomList[5]].ToString();
            m_DigitBtn[5].init(this, DigitList[RandomList[5]]);
            m_DigitBtn[6].m_Lbl.text = DigitList[RandomList[6]].ToString();
            m_DigitBtn[6].init(this, DigitList[RandomList[6]]);
            m_DigitBtn[7].m_Lbl.text = DigitList[RandomList[7]].ToString();
            m_DigitBtn[7].init(this, DigitList[RandomList[7]]);
            m_DigitBtn[8].m_Lbl.text = DigitList[RandomList[8]].ToString();
            m_DigitBtn[8].init(this, DigitList[RandomList[8]]);
        }
        else
        {
            // Any digit setting other than four to nine lands here and uses all ten buttons, so
            // DigitList needs ten entries.
            m_DigitBtn[0].m_Lbl.text = DigitList[RandomList[0]].ToString();
            m_DigitBtn[0].init(this, DigitList[RandomList[0]]);
            m_DigitBtn[1].m_Lbl.text = DigitList[RandomList[1]].ToString();
            m_DigitBtn[1].init(this, DigitList[RandomList[1]]);
            m_DigitBtn[2].m_Lbl.text = DigitList[RandomList[2]].ToString();
            m_DigitBtn[2].init(this, DigitList[RandomList[2]]);
            m_DigitBtn[3].m_Lbl.text = DigitList[RandomList[3]].ToString();
            m_DigitBtn[3].init(this, DigitList[RandomList[3]]);
            m_DigitBtn[4].m_Lbl.text = DigitList[RandomList[4]].ToString();
            m_DigitBtn[4].init(this, DigitList[RandomList[4]]);
            m_DigitBtn[5].m_Lbl.text = DigitList[RandomList[5]].ToString();
            m_DigitBtn[5].init(this, DigitList[RandomList[5]]);
            m_DigitBtn[6].m_Lbl.text = DigitList[RandomList[6]].ToString();
            m_DigitBtn[6].init(this, DigitList[RandomList[6]]);
            m_DigitBtn[7].m_Lbl.text = DigitList[RandomList[7]].ToString();
            m_DigitBtn[7].init(this, DigitList[RandomList[7]]);
            m_DigitBtn[8].m_Lbl.text = DigitList[RandomList[8]].ToString();
            m_DigitBtn[8].init(this, DigitList[RandomList[8]]);
            m_DigitBtn[9].m_Lbl.text = DigitList[RandomList[9]].ToString();
            m_DigitBtn[9].init(this, DigitList[RandomList[9]]);
        }

        // All slot frames are shown first and then trimmed by key length. The three-slot case
        // keeps all three.
        m_Slot1Obj.SetActive(true);
        m_Slot2Obj.SetActive(true);
        m_Slot3Obj.SetActive(true);
        if (keyLength == KeyPinSlot.OneSlot)
        {
            m_Slot2Obj.SetActive(false);
            m_Slot3Obj.SetActive(false);
        }
        else if (keyLength == KeyPinSlot.TwoSlot)
        {
            m_Slot3Obj.SetActive(false);
        }
    }
    /// <summary>
    /// SelectPinDigit returns true only when the digit matches the current slot. It returns false
    /// on a wrong digit and when no pick could be spent. Every press spends a pick whether right or
    /// wrong, unless a Tutorial instance exists.
    /// </summary>
    public bool SelectPinDigit(PinDigits btn, int digit)
    {
        bool l_Return = false;

        bool l_CanUseKey = true;
        // While a Tutorial instance exists, picks are not reduced and onKeyPickSpent is not
        // raised. The spend notification below is still shown.
        if (Tutorial.instance == null) {
            l_CanUseKey = bw_GameManager.instance.ReduceKeyPicks();
        }

        // With no pick available, only the popup and its gem-cost text change. The slot index
        // stays as it was and RefreshValueUI is not called.
        if (!l_CanUseKey)
        {
            if (GameManagerUI.instance.m_KeyPopup != null)
            {
                GameManagerUI.instance.m_KeyPopup.SetActive(true);
            }

            if (needGemText != null)
            {
                needGemText.text = "USE " + bw_GameManager.instance.getKeyPickResetCost() + " GEMS";
            }

            return l_Return;
        }

        NotificationManager.instance.ShowKeySpentNotification(new Vector3(Screen.width / 2, 0, 0));
        if (Tutorial.instance == null && onKeyPickSpent != null)
        {
            onKeyPickSpent.Invoke();
        }

        // Compares the pressed digit with the expected digit of the slot currently being guessed.
        if (m_CurrentSlots[m_CurrentSlotsIndex] != digit)
        {
            if (m_CurrentSlotsIndex == 0)
            {
                // ResetPinColor reads m_CurrentSlotsIndex when it runs, half a second later, not
                // when it is scheduled. If a correct press advances the index before then, the
                // next slot is the one set back to cyan.
                m_Slot1Img.CrossFadeColor(Color.red, 0.2f, true, true);
                Invoke("ResetPinColor", 0.5f);
            }
            else if (m_CurrentSlotsIndex == 1)
            {
                m_Slot2Img.CrossFadeColor(Color.red, 0.2f, true, true);
                Invoke("ResetPinColor", 0.5f);
            }
            else
            {
                m_Slot3Img.CrossFadeColor(Color.red, 0.2f, true, true);
                Invoke("ResetPinColor", 0.5f);

            }
            // Wrong presses play only this sound. onKeySlotUnlocked is not raised and the index
            // does not change.
            SoundManager.instance.PlayOneShot(SoundManager.instance.m_KeyWrong);
        }
        else
        {
            btn.Activate();

            // Shows the matched digit in the current slot's label and fades that slot to green.
            if (m_CurrentSlotsIndex == 0)
            {
                m_Slot1Img.CrossFadeColor(Color.green, 0.2f, true, true);
                m_Slot1Lbl.text = digit.ToString();
            }
            else if (m_CurrentSlotsIndex == 1)
            {
                m_Slot2Img.CrossFadeColor(Color.green, 0.2f, true, true);
                m_Slot2Lbl.text = digit.ToString();
            }
            else
            {
                m_Slot3Img.CrossFadeColor(Color.green, 0.2f, true, true);
                m_Slot3Lbl.text = digit.ToString();
            }

            l_Return = true;
            // Advances while slots remain. With three slots, matches at index 0 and 1 advance and
            // raise onKeySlotUnlocked, while a match at index 2 finishes the puzzle. The index
            // stays on the last slot afterwards.
            if (m_CurrentSlotsIndex < m_CurrentSlots.Count - 1)
            {
                m_CurrentSlotsIndex++;
                SoundManager.instance.PlayOneShot(SoundManager.instance.m_KeyRight);
                if (onKeySlotUnlocked != null)
                {
                    onKeySlotUnlocked.Invoke();
                }
            }
            else
            {
                // Deactivates every button, including hidden ones, then schedules HideKeyPin one
                // second later.
                DisablePinDigits();
                Invoke("HideKeyPin", 1);
            }
        }
        // Runs after both right and wrong presses, but not when no pick could be spent.
        PersistentSingleton<GameManager>.Instance.RefreshValueUI();
        return l_Return;
    }
    void DisablePinDigits()
    {
        for (int i = 0; i < m_DigitBtn.Length; i++)
        {
            m_DigitBtn[i].Deactivate();
        }
    }
    /// <summary>
    /// HideKeyPin plays the success sound and resumes the level. The PVP mission count and skip
    /// button change only when the menu tutorial is also complete.
    /// </summary>
    void HideKeyPin()
    {
        SoundManager.instance.PlayOneShot(SoundManager.instance.m_KeySuccess);
        LevelManager.Instance.Play();

        if (bw_GameManager.instance.PlayerIsPlayingPVP() &&
            bw_GameManager.instance.GetMenuTutorialComplete())
        {
            bw_GameManager.instance.AddMissionPlayPVPCount(1);
            PVPDungeonBuilder.instance.m_SkipBtn.SetActive(false);
        }
    }

    /// <summary>
    /// ResetKeyWithGems shows the result panel in both outcomes, with a message for each. On
    /// success it closes the key popup and raises onKeySlotUnlocked. The slot index is not reset,
    /// so the puzzle continues from the current slot.
    /// </summary>
    public void ResetKeyWithGems()
    {
        if (bw_GameManager.instance.ResetKeyPickValue())
        {
            GameManagerUI.instance.m_KeyPopup.SetActive(false);

            FinishResetText.text = "Your key was reseted successfully";

            // Guards the refresh here, whereas SelectPinDigit calls RefreshValueUI without
            // checking the instance.
            if (PersistentSingleton<GameManager>.Instance != null)
            {
                PersistentSingleton<GameManager>.Instance.RefreshValueUI();
            }

            if (onKeySlotUnlocked != null)
            {
                onKeySlotUnlocked.Invoke();
            }
        }
        else
        {
            FinishResetText.text = "Not enough gems";
        }

        FinishReset.SetActive(true);
    }
    /// <summary>
    /// Returns the current slot to cyan. Any index of 2 or more maps to the third slot.
    /// </summary>
    void ResetPinColor()
    {
        if (m_CurrentSlotsIndex == 0)
            m_Slot1Img.CrossFadeColor(Color.cyan, 0.2f, true, true);
        else if (m_CurrentSlotsIndex == 1)
            m_Slot2Img.CrossFadeColor(Color.cyan, 0.2f, true, true);
        else
            m_Slot3Img.CrossFadeColor(Color.cyan, 0.2f, true, true);
    }

    /// <summary>
    /// GetRandomIndex draws from 0 to valueCount minus 1 and calls itself again on a collision
    /// until the draw is not already in currentRandom. At least one value in that range must still
    /// be unused, or it never returns. For example, with [3, 0, 2] and valueCount 4, only 1 can
    /// come back, and each try has a one-in-four chance.
    /// </summary>
    public int GetRandomIndex(List<int> currentRandom, int valueCount)
    {
        int nReturn = Random.Range(0, valueCount);

        bool isDuplicate = false;
        // With an empty list, nothing can collide and the first draw is returned.
        if (currentRandom.Count > 0)
            for (int i = 0; i < currentRandom.Count; i++)
            {
                if (currentRandom[i] == nReturn)
                    isDuplicate = true;
            }

        if (isDuplicate)
            return GetRandomIndex(currentRandom, valueCount);
        else
            return nReturn;
    }
}
