/*
 * Starts the Steam API in Awake. Initialized is true only once an instance exists and that start
 * succeeded.
 */
using UnityEngine;

public class SteamManager : MonoBehaviour {

	public static SteamManager instance;

	private bool m_Initialized;

	public static bool Initialized {
		get { return instance != null && instance.m_Initialized; }
	}

	void Awake() {
		instance = this;
		DontDestroyOnLoad(gameObject);
		m_Initialized = Steamworks.SteamAPI.Init();
	}
}
