/*
 * Holds a PVP platform's handles, placed by PVPDungeonBuilder from saved coordinates.
 */
using System.Collections.Generic;
using UnityEngine;

public class PVPPlatformHandles : MonoBehaviour {
	public List<Transform> m_Handles;
}
