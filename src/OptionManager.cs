/*
 * Keeps background music and sound effects on or off in step with the state stored by
 * bw_GameManager. Start applies the stored states once, and each toggle reads the current state
 * and calls the opposite setter. Each setter changes the mixer volume, swaps the toggle sprite and
 * stores the new state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class OptionManager : MonoBehaviour
{
    [Header("UI")]
    public Image m_BGMToggle;
    public Image m_SFXToggle;

    public Sprite m_ToggleOnSprite;
    public Sprite m_ToggleOffSprite;

    [Header("Sound")]
    public AudioMixer m_AudioMixer;

	void Start () {
		if(bw_GameManager.instance.GetBGMState()){
			SetBGMOn();
		}
		else{
			SetBGMOff();
		}
		if(bw_GameManager.instance.GetSFXState()){
			SetSFXOn();
		}
		else{
			SetSFXOff();
		}
	}

	public void ToggleBGM(){
		if(bw_GameManager.instance.GetBGMState()){
			//bgm is on, we turn it off
			SetBGMOff();
		}
		else{
			SetBGMOn();
		}
	}

	void SetBGMOff(){
		// -80 dB is the bottom of the mixer's range and silences the group, while 0 dB in SetBGMOn
		// plays it at its normal level without gain.
		m_AudioMixer.SetFloat("bgmvolume",-80f);
		m_BGMToggle.sprite = m_ToggleOffSprite;
		bw_GameManager.instance.SetBGMState(false);
	}

	void SetBGMOn(){
		m_AudioMixer.SetFloat("bgmvolume",0f);
		m_BGMToggle.sprite = m_ToggleOnSprite;
		bw_GameManager.instance.SetBGMState(true);
	}

	public void ToggleSFX(){
		if(bw_GameManager.instance.GetSFXState()){
			//sfx is on, we turn it off
			SetSFXOff();
		}
		else{
			SetSFXOn();
		}
	}

	void SetSFXOff(){
		m_AudioMixer.SetFloat("sfxvolume",-80f);
		m_SFXToggle.sprite = m_ToggleOffSprite;
		bw_GameManager.instance.SetSFXState(false);
	}

	void SetSFXOn(){
		m_AudioMixer.SetFloat("sfxvolume",0f);
		m_SFXToggle.sprite = m_ToggleOnSprite;
		bw_GameManager.instance.SetSFXState(true);
	}
}
