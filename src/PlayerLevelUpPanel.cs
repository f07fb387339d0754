/*
 * Shows a level-up reward panel. Initialize stores the level and rewards, then starts a coroutine
 * that writes the level and counts the gem and then coin figures up from zero. When both counts
 * finish, the claim button appears; claiming refreshes the game manager's value display and hides
 * the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

public class PlayerLevelUpPanel : MonoBehaviour
{
    public GameObject m_ClaimBtn;
    public Text m_LevelAmount;
    public Text m_GemsAmount;
    public Text m_CoinAmount;


    private int UnlockedLevel;
    private int m_RewardGems;
    private int m_RewardCoins;

    public void Initialize(int level, int gem, int coin) {
        UnlockedLevel = level;
        m_RewardGems = gem;
        m_RewardCoins = coin;
        StartCoroutine("InitializeNumbers");
    }

    IEnumerator InitializeNumbers() {
        yield return null;
        m_LevelAmount.text = UnlockedLevel.ToString();
        int counter = 0;
        float timer = 0;
        // Gems count up over about a third of a second (timer gains three times deltaTime per
        // frame), coins over about half a second; for example 90 gems at timer 0.5 show 45. The
        // exact totals are written after each loop because the timer passes 1 and the loop ends
        // before Lerp reaches the full value.
        while (timer <= 1) {   
            counter = Mathf.FloorToInt(Mathf.Lerp(0, m_RewardGems, timer)); 
            m_GemsAmount.text = counter.ToString();
            timer += Time.deltaTime*3;
            yield return null;
        }
        m_GemsAmount.text = m_RewardGems.ToString();
        yield return new WaitForSeconds(0.2f);
        timer = 0;
        while (timer <= 1) {
            counter = Mathf.FloorToInt(Mathf.Lerp(0, m_RewardCoins, timer));
            m_CoinAmount.text = counter.ToString();
            timer += Time.deltaTime*2;
            yield return null;
        }
        m_CoinAmount.text = m_RewardCoins.ToString();
        yield return new WaitForSeconds(0.2f);
        m_ClaimBtn.SetActive(true);
    }

    public void ClaimReward() {
        PersistentSingleton<GameManager>.Instance.RefreshValueUI();
        this.gameObject.SetActive(false);
    }
}
