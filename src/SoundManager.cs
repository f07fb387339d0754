/*
 * Plays menu and game sound clips as one-shots through a single AudioSource that persists across
 * scene loads.
 */
using UnityEngine;

namespace quanenex {

	public class SoundManager : MonoBehaviour {

		public static SoundManager instance;

		public AudioClip m_OKBtn;
		public AudioClip m_CancelBtn;
		public AudioClip m_Notification;
		public AudioClip m_LevelUp;
		public AudioClip m_ShowStar;
		public AudioClip m_TreasureOpen;
		public AudioClip m_DungeonRaidComplete;
		public AudioClip m_KeyRight;
		public AudioClip m_KeyWrong;
		public AudioClip m_KeySuccess;

		private AudioSource m_Source;

		void Awake() {
			instance = this;
			// Needs an AudioSource on the same object. The lookup happens once, here.
			m_Source = GetComponent<AudioSource>();
			// Each Awake also sets instance, so a second copy replaces the first as instance.
			DontDestroyOnLoad(gameObject);
		}

		public void PlayOneShot(AudioClip clip) {
			m_Source.PlayOneShot(clip);
		}

		public void PlayButtonCancel() {
			PlayOneShot(m_CancelBtn);
		}
	}
}
