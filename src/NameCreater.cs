using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Names for the rank list: the racers draw theirs from AIManager's aiNames.
/// </summary>
public static class NameCreater
{
	/// <summary>
	/// count different names, picked at random; aiNames needs at least that many.
	/// </summary>
	public static List<string> GetName(int count)
	{
		List<string> pool = new List<string>(AIManager.Instance.aiNames);
		List<string> names = new List<string>();
		for (int i = 0; i < count; i++)
		{
			int index = Random.Range(0, pool.Count);
			names.Add(pool[index]);
			pool.RemoveAt(index);
		}
		return names;
	}

	public static string GetPlayerName()
	{
		return "我";
	}
}
