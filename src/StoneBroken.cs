using UnityEngine;

/// <summary>
/// A stone on the road: the first racer to hit it breaks it, and then it hits nobody.
/// </summary>
public class StoneBroken : MonoBehaviour
{
	public Animator animator;

	public void PlayAni()
	{
		animator.Play("broken");
		foreach (Collider stoneCollider in GetComponents<Collider>())
		{
			stoneCollider.enabled = false;
		}
	}
}
