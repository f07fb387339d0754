using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlayerDungeonStarter {
	public CustomStageData m_Data;
}

/// <summary>
/// The dungeon a new player starts with: a floor of eleven platform tiles, a spike trap and a
/// moving platform standing on it (trap centres 1 unit above the floor, where the editor keeps
/// traps), the platform's two handles 2.56 to either side.
/// </summary>
public class PlayerDungeonStarterHolder {

	public PlayerDungeonStarter m_StartDungeon;

	public static PlayerDungeonStarterHolder LoadDB() {
		CustomStageData data = new CustomStageData();
		data.m_ID = "ToleCoba";
		data.m_Name = "DicobaGan";
		for (int i = 0; i < 11; i++) {
			data.m_PlatformData.Add(Piece("Platform", i + 1, 0, (i - 5) * 128 / 100f, -3.84f));
		}
		data.m_PlatformData.Add(Piece("TSpikesBottom", 1, 2, -2.56f, -2.2f));
		CustomStagePlatformData moving = Piece("TMovingPlatform", 1, 4, 2.56f, -2.2f);
		moving.m_HandlesXPos = new List<float> { 0f, 5.12f };
		moving.m_HandlesYPos = new List<float> { -2.2f, -2.2f };
		data.m_PlatformData.Add(moving);

		PlayerDungeonStarterHolder holder = new PlayerDungeonStarterHolder();
		holder.m_StartDungeon = new PlayerDungeonStarter();
		holder.m_StartDungeon.m_Data = data;
		return holder;
	}

	static CustomStagePlatformData Piece(string type, int id, int prefabIndex, float x, float y) {
		CustomStagePlatformData piece = new CustomStagePlatformData();
		piece.m_ID = type + string.Format("{0:000}", id);
		piece.m_PositionX = x;
		piece.m_positionY = y;
		piece.m_ScaleX = 1f;
		piece.m_ScaleY = 1f;
		piece.m_PrefabIndex = prefabIndex;
		piece.m_ColorR = 1f;
		piece.m_ColorG = 1f;
		piece.m_ColorB = 1f;
		piece.m_ColorA = 1f;
		return piece;
	}
}
