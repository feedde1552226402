/*
 * Spawns road obstacles and speed props at this object's position. CreatProps rewinds the spline
 * follower to 0 and starts CreatProp. If the spline percent is below 0.9 at that point, CreatProp
 * waits 2 seconds and then makes 13 spawns one second apart. Even steps (7 in all) place speed
 * props and odd steps (6) place stones, each turned 90 degrees about y from this object and
 * parented under the object tagged Road.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Dreamteck.Splines;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Creat : MonoBehaviour
{
	public static Creat      _instance;
	public        GameObject[] StonePropPrefab;
	public        GameObject[] SpeedAddProp;
	public        SplineFollower spline;

	private float[] PropPos = new float[] { -0.8f, 0.8f, 0 };

	void Awake()
	{
		_instance = this;
	}
	// Start is called before the first frame update
	void Start()
	{

	}

	void Update()
	{
	}

	public void CreatProps()
	{
		spline.SetPercent(0);
		StartCoroutine(CreatProp());

	}

	IEnumerator CreatProp()
	{
		// Checked once, right after the rewind, not before each spawn.
		if (spline.result.percent < 0.9)
		{
			yield return new WaitForSeconds(2);
			for (int i = 0; i < 13; i++)
			{
				yield return new WaitForSeconds(1);
				if (i % 2 == 0)
				{
					var go = Instantiate(SpeedAddProp[Random.Range(0, SpeedAddProp.Length)]);
					go.transform.position = transform.position;
					go.transform.rotation = Quaternion.Euler(transform.eulerAngles.x,
						transform.eulerAngles.y + 90, transform.eulerAngles.z);
					go.transform.SetParent(GameObject.FindWithTag("Road").transform);
				}
				else
				{
					var go = Instantiate(StonePropPrefab[Random.Range(0, StonePropPrefab.Length)]);
					go.transform.position = transform.position;
					go.transform.rotation = Quaternion.Euler(transform.eulerAngles.x,
						transform.eulerAngles.y + 90, transform.eulerAngles.z);
					go.transform.SetParent(GameObject.FindWithTag("Road").transform);
				}
			}
		}
	}
}
