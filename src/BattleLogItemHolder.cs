/*
 * Serializable record of one battle log entry: the result of an opponent's attack, who they were
 * and when, kept as plain public fields.
 */
using UnityEngine;

[System.Serializable]
public class BattleLogItemHolder {
	public int m_AttackStar;
	public int m_CoinTaken;
	public int m_OpponentDieAmount;
	public string m_OpponentID;
	public int m_OpponentKeySpent;
	public int m_OpponentLevel;
	public string m_OpponentName;
	public string m_LogID;
	public string m_OpponentAttackTime;
}
