/*
 * Holds the in-game HUD references and exposes a static instance that other code can reach.
 * FirstTap and KeyPinBreaked are opposite switches. FirstTap hides the tap prompt, shows the
 * key-pin panel and swaps the toShowOnLock and toHideOnLock groups. KeyPinBreaked hides the pin
 * panel and restores both groups. SpawnHealthDecrease places a floating indicator under the
 * spawned-UI parent.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class StarUI {
	public GameObject m_FirstStar;
	public GameObject m_SecondStar;
	public GameObject m_ThirdStar;
}

[System.Serializable]
public class GameWinUI {
	public Text m_KeyText;
	public GameObject m_ParentObj;
	public Text m_CoinsRewardLbl;
	public Text m_XPRewardLbl;
	public StarUI m_StarsUI;
}

public class GameManagerUI : MonoBehaviour {
	
	public Text m_PlayerLevelLbl;
	public Image m_XPBar;
	public Text m_CoinLbl;
	public Text m_GemsLbl;
	public Text m_KeyLbl;
	public GameObject m_BackBtn;
	
	public Image m_PlayerHealthBar;
	public Color m_HealthBarStarDisabledColor;
	public Image m_HealthBarKey;
	public Image m_HealthBarFirstStar;
	public Image m_HealthBarSecondStar;
	public Image m_HealthBarThirdStar;

	public GameObject m_PlayTapPanel;
	public GameObject m_KeyPinPanel;

	public GameObject m_KeyPopup;
	
	/// <summary>
	/// Set in Awake, so the last GameManagerUI to wake is the one kept; until one has woken, the
	/// field is null.
	/// </summary>
	public static GameManagerUI instance;

	public Transform m_SpawnedUIParent;
	public GameObject m_HealthDecreasePrefab;
	public PlayerLevelUpPanel m_LevelUpUI;

	public Text m_TreasureCoin;
	
	public GameWinUI m_WinUI;
    public GameObject[] toHideOnLock;
    public GameObject[] toShowOnLock;

	void Awake() {
		instance = this;
	}

	public void FirstTap() {
		m_PlayTapPanel.SetActive(false);
		m_KeyPinPanel.SetActive(true);
        for (int i = 0; i < toShowOnLock.Length; i++)
        {
            toShowOnLock[i].SetActive(true);
        }
        for (int i = 0; i < toHideOnLock.Length; i++)
        {
            toHideOnLock[i].SetActive(false);
        }
    }

	public void KeyPinBreaked() {
		m_KeyPinPanel.SetActive(false);
        for (int i = 0; i < toShowOnLock.Length; i++)
        {
            toShowOnLock[i].SetActive(false);
        }
        for (int i = 0; i < toHideOnLock.Length; i++)
        {
            toHideOnLock[i].SetActive(true);
        }
    }

    public void SpawnHealthDecrease(Vector3 pos) {
		GameObject go = Instantiate(m_HealthDecreasePrefab, pos, Quaternion.identity);
		// Passing false keeps the instance's local values, so pos ends up as its local position
		// under m_SpawnedUIParent rather than as a world position.
		go.transform.SetParent(m_SpawnedUIParent, false);
	}
}
