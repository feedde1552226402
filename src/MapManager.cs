/*
 * Builds the current level's map from a prefab list and points every spline user at the map's
 * SplineComputer. The level number is saved in PlayerPrefs under "GameLevel", and the map is
 * chosen by the level modulo the map count, so maps repeat in a cycle.
 */
using Dreamteck.Splines;
using UnityEngine;

public class MapManager : MonoBehaviour
{
	public GameObject[] maps;

	private GameObject curMap;

	public static MapManager Instance;

	public SplineFollower RunFollowTrans;

	public SplineProjector PathProjector;

	public GameController gameController;

	public SplineFollower PlayerFollower;

	public Texture2D[] texture2Ds;

	public AIManager aIManager;

	public SplineFollower creat;

	public int curLevel;

	public GameObject GetCurMap()
	{
		return curMap;
	}

	public Transform GetCurMapTrans()
	{
		return curMap.transform;
	}

	public SplineComputer GetCurSplineComputer()
	{
		return curMap.GetComponent<SplineComputer>();
	}

	/// <summary>
	/// An index of -1 or past the end picks a random map. The old map is destroyed before the new
	/// one is created, and all five spline consumers are repointed, so none keep the old spline.
	/// </summary>
	public GameObject SetMap(int index)
	{
		if (index == -1 || index >= maps.Length)
		{
			index = Random.Range(0, maps.Length);
		}
		if (curMap != null)
		{
			Destroy(curMap);
			curMap = null;
		}
		curMap = Instantiate(maps[index], transform);
		RunFollowTrans.computer = GetCurSplineComputer();
		PathProjector.computer = GetCurSplineComputer();
		PlayerFollower.computer = GetCurSplineComputer();
		aIManager.splineComputer = GetCurSplineComputer();
		creat.computer = GetCurSplineComputer();
		return curMap;
	}

	private void Awake()
	{
		Instance = this;
		curLevel = PlayerPrefs.GetInt("GameLevel", 0);
		// Example: level 7 with 5 maps loads map 2.
		int index = curLevel % maps.Length;
		SetMap(index);
	}

	public void SetNextLevel()
	{
		curLevel++;
		PlayerPrefs.SetInt("GameLevel", curLevel);
		PlayerPrefs.Save();
		int index = curLevel % maps.Length;
		SetMap(index);
	}

	private void Start()
	{
	}

	public void FreshMapMaterial()
	{
		// Assigns a random texture from texture2Ds to the current map renderer's material.
		GetCurMap().GetComponent<Renderer>().material.mainTexture = texture2Ds[Random.Range(0, texture2Ds.Length)];
	}
}
