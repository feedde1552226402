/*
 * Builds the AI field from this object's children, and Awake publishes the manager as Instance.
 * InitializeAIs places each child's SplineFollower at a staggered spline percent, gives it a
 * random material, name colour and initial speed, and rebuilds aIControllers and NpcNameList.
 * ReleaseAIs lets every AI start following. Reset reskins and resets each AI, holds it still, and
 * then runs InitializeAIs again.
 */
using System.Collections.Generic;
using DG.Tweening;
using Dreamteck.Splines;
using UnityEngine;

public class AIManager : MonoBehaviour
{
	[Header(" AI Management ")] public double initialPercent;
	public double percentStep;

	[Header(" Materials ")] public Material[] materials;

	[Header(" AI Names ")] public string[]      aiNames;
	public                     Color[]       aiNamesColors;
	public                     SplineComputer splineComputer;

    [Header("游戏过程中NPC的名字")]
    [SerializeField]
    public List<string> NpcNameList;

    public List<AIController> aIControllers;
	public static AIManager   Instance;

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		InitializeAIs();
	}

	private void Update()
	{
	}

	public void InitializeAIs()
	{
		// Names are indexed by child position, so GetName must return at least one name per child.
		var names = NameCreater.GetName(transform.childCount);
		aIControllers.Clear();
        NpcNameList.Clear();
		for (int i = 0; i < transform.childCount; i++)
		{
			// Each child needs a SplineFollower, with the AIController on its first child and the
			// SkinnedMeshRenderer on that child's second child.
			var child = transform.GetChild(i).GetComponent<SplineFollower>();
			child.computer = splineComputer;
			// With initialPercent 0.01 and percentStep 0.005, the third child starts at 0.02.
			child.SetPercent(initialPercent + i * percentStep);
			child.transform.GetChild(0).GetChild(1).GetComponent<SkinnedMeshRenderer>().material =
				materials[Random.Range(0, materials.Length)];
			var script = child.transform.GetChild(0).GetComponent<AIController>();
			aIControllers.Add(script);
			script.nameText.text      = names[i];
			script.nameText.fontSize  = 20;
			script.nameText.color     = aiNamesColors[Random.Range(0, aiNamesColors.Length)];
			// Gives a base speed between 13.1 and 17.
			script.initialSpeed       = 13 + Random.Range(0.1f, 4f);
            NpcNameList.Add(script.nameText.text);
        }
	}

	public void ReleaseAIs()
	{
		for (int i = 0; i < aIControllers.Count; ++i)
		{
			aIControllers[i].SetFollow(true);
		}
	}

	public void Reset()
	{
		for (int i = 0; i < aIControllers.Count; ++i)
		{
			aIControllers[i].SetSkin(GameController.Instance.GetAISKin());
			aIControllers[i].gameObject.SetActive(true);
			aIControllers[i].ResetAI();
			aIControllers[i].SetFollow(false);
		}

		InitializeAIs();
	}
}
