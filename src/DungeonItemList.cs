/*
 * Defines the key pin digit and slot levels, plus a hard-coded table of three dungeon items. Each
 * item has slot numbers, a digit level, and coin and XP rewards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum KeyPinDigit { FourDigit, FiveDigit, SixDigit, SevenDigit, EightDigit, NineDigit, TenDigit }

public enum KeyPinSlot { OneSlot, TwoSlot, ThirdSlot }

[Serializable]
public class DungeonItem {
	public List<int> m_SlotNumber;
	public KeyPinDigit m_TheDigits;
	public int m_CoinReward;
	public int m_XPReward;

	public DungeonItem(List<int> code, KeyPinDigit digits, int coins, int xp) {
		m_SlotNumber = code;
		m_TheDigits = digits;
		m_CoinReward = coins;
		m_XPReward = xp;
	}
}

public static class DungeonItemList {

	/// <summary>
	/// Builds a new list on each call, so changes one caller makes do not reach the next. The slot
	/// lists grow from one entry to three.
	/// </summary>
	public static List<DungeonItem> Load() {
		List<DungeonItem> list = new List<DungeonItem>();
		list.Add(new DungeonItem(new List<int> { 3 }, KeyPinDigit.FourDigit, 1000, 10));
		list.Add(new DungeonItem(new List<int> { 1, 5 }, KeyPinDigit.FiveDigit, 1500, 15));
		list.Add(new DungeonItem(new List<int> { 2, 7, 4 }, KeyPinDigit.SixDigit, 2000, 20));
		return list;
	}
}
