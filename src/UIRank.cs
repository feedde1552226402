using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The rank list of the level-complete screen: one row a racer, place and name.
/// </summary>
public class UIRank : MonoBehaviour
{
	public static UIRank Instance;

	public Text[] RankItems;

	private void Awake()
	{
		Instance = this;
	}

	public void RefreshRankItem()
	{
		List<GameController.PlayerInfo> rankList = GameController.Instance.NPCAndPlayerRankList;
		for (int i = 0; i < RankItems.Length; i++)
		{
			RankItems[i].text = i < rankList.Count ? (i + 1) + " " + rankList[i].PlayerName : "";
		}
	}
}
