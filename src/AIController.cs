/*
 * Drives one AI racer that rides a Dreamteck SplineFollower. Each frame Update compares its spline
 * percent with the player's follower (GameController.Instance.followers[0]), picks a catch-up
 * speed through Follow and scales the animator to match. Collisions with the player, stones and
 * props start coroutines that set followSpeed directly and raise beForwardOrBackKnock, which stops
 * Update from overwriting that speed until the coroutine releases it. KnockFly detaches the racer
 * and flies it off before reparenting it under AiParent. The Finish trigger hands the body to
 * physics, and ResetAI puts it back on the follower in its rest pose.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Dreamteck.Splines;
using UnityEngine;

public class AIController: MonoBehaviour
{
	/// <summary>
	/// Start parents this object to the follower's transform, and the follower's followSpeed is the
	/// actual movement speed that Update rewrites.
	/// </summary>
	[Header(" Spline Management ")] public SplineFollower follower;
	public float initialSpeed;
	public float boostSpeed;
	public float explodeSpeed;
	public float smooth;

	/// <summary>
	/// Mean seconds between random lean changes; each interval is drawn as this value plus or minus
	/// 2, so 3 gives 1 to 5 seconds.
	/// </summary>
	[Header(" Behavior ")] public float timeBetweenChange = 3;
	/// <summary>
	/// The lean target on the z rotation offset is drawn uniformly between -maxAngle and maxAngle.
	/// </summary>
	public float maxAngle = 80;

	/// <summary>
	/// Base cruise speed that Follow multiplies; it starts at initialSpeed, and the Boost and
	/// Explode coroutines raise it and then ease it back.
	/// </summary>
	private float speed;
	[HideInInspector] public bool canFollow;
	private bool canRotate = true;
	private bool canBoost = true;

	[Header(" Positionning ")] public Animator animator;
	private Vector3 initialLocalPosition;
	private Rigidbody rig;

	[Header(" Name ")] public TextMesh nameText;

	public float angleSmooth;
	private Transform parentFollower;
	private float timer;
	private float nextTime;
	private bool isFinish;
	public Transform skinParent;
	public GameObject crown;

	[Header(" AIState ")] public Transform AiParent;
	/// <summary>
	/// While true, Update skips Follow and the 15.6 override, so a speed set by a coroutine stays
	/// in force.
	/// </summary>
	public bool beLeftOrRightKnock;
	public bool beForwardOrBackKnock;
	public bool IsSpeedAddState;
	/// <summary>
	/// Hysteresis flag: it is set when the player is more than 0.05 ahead in spline percent and
	/// cleared only once the AI is more than 0.02 ahead; between those it keeps its last value.
	/// </summary>
	public bool FollwAdd;
	public bool IsFly;
	/// <summary>
	/// Replaces the first child of skinParent with a new instance. The skin's root must carry an
	/// Animator, and its first child must contain "Character_Pelvis", or the crown lookup fails.
	/// </summary>
	public void SetSkin(GameObject skin)
	{
		if (skinParent.childCount > 0)
		{
			Destroy(skinParent.GetChild(0).gameObject);
		}

		var newSkin = Instantiate(skin, skinParent);
		animator = newSkin.GetComponent<Animator>();
		crown = animator.transform.GetChild(0).Find("Character_Pelvis").gameObject;
		animator.Play("wait");
		crown.SetActive(false);
	}

	public void SetFollow(bool follow)
	{
		canFollow = follow;

		if (canFollow)
		{
			animator.Play("wait");
		}
	}


	private void Start()
	{
		isFinish = false;
		parentFollower = follower.transform;
		// Reparenting first means initialLocalPosition is recorded as this object's offset from
		// the follower.
		transform.parent = parentFollower;
		rig = GetComponent<Rigidbody>();
		canFollow = false;
		speed = initialSpeed;
		initialLocalPosition = transform.localPosition;
		nextTime = timeBetweenChange + Random.Range(-2, 2f);
	}

	public void KnockFly(bool isleft)
	{
		StartCoroutine(StartFlying(isleft));
	}

	/// <summary>
	/// For 200 frames it moves 0.1 up, 0.1 sideways and 0.1 forward in local space, 20 units on
	/// each axis in total, with only yaw kept so it stays upright. After 2 more seconds it snaps to
	/// the zero local pose under AiParent.
	/// </summary>
	IEnumerator StartFlying(bool isleft)
	{
		beForwardOrBackKnock = true;
		IsFly = true;
		animator.Play("fly");
		animator.speed = 1;
		follower.motion.rotationOffset = Vector3.zero;
		// Unparenting stops the follower from carrying the body while it flies.
		transform.parent = null;
		rig.isKinematic = false;
		rig.useGravity = false;
		float step = 0.1f;
		for (int i = 0; i < 200; i++)
		{
			if (isleft)
			{
				transform.Translate(Vector3.up * step, Space.Self);
				transform.Translate(Vector3.left * step, Space.Self);
				transform.Translate(Vector3.forward * step, Space.Self);
			}
			else
			{
				transform.Translate(Vector3.up * step, Space.Self);
				transform.Translate(Vector3.right * step, Space.Self);
				transform.Translate(Vector3.forward * step, Space.Self);
			}

			var euler = Vector3.zero;
			euler.y = transform.localEulerAngles.y;
			transform.localEulerAngles = euler;
			yield return null;
		}

		yield return new WaitForSeconds(1);
		// beForwardOrBackKnock is still true here, so Update does not replace this slow speed.
		follower.followSpeed = 2;
		yield return new WaitForSeconds(1);
		IsFly = false;
		transform.SetParent(AiParent);
		transform.localPosition = Vector3.zero;
		transform.localEulerAngles = Vector3.zero;
		beForwardOrBackKnock = false;
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.A))
			KnockFly(true);

		if (isFinish)
		{
			//终点鸭子随机
		}
		else
		{
			// Example: player at 0.50 and AI at 0.44 give a difference of 0.06, which is above
			// 0.05, so FollwAdd turns on and stays on until the AI passes 0.52.
			if (GameController.Instance.followers[0].result.percent - follower.result.percent > 0.05)
				FollwAdd = true;
			else if (GameController.Instance.followers[0].result.percent - follower.result.percent < -0.02)
				FollwAdd = false;

			if (!IsFly && !beForwardOrBackKnock && GameController.Instance.followers[0].result.percent > follower.result.percent)
			{
				//使AI速度大于玩家
				follower.followSpeed = 15.6f;
			}

			if (canFollow)
			{
				if (beForwardOrBackKnock == false)
				{
					//加速追赶玩家
					Follow();
				}

				// The animation rate tracks movement speed: a followSpeed of 16 plays at double
				// speed.
				animator.speed = follower.followSpeed / 8.0f;
			}
			else
			{
				//未达到开始条件
				follower.followSpeed = 0;
			}
		}
	}

	/// <summary>
	/// When behind, the speed multiplier depends on the player's rank; for example, speed 15 at
	/// rank 1 gives 30 to 45. With a rank above 10, followSpeed keeps its previous value.
	/// </summary>
	private void Follow()
	{
		if (FollwAdd)
		{
			if (GameController.Instance.playerRank <= 1)
				follower.followSpeed = speed * Random.Range(2, 3f);
			else if (GameController.Instance.playerRank <= 3)
				follower.followSpeed = speed * Random.Range(1.5f, 2.4f);
			else if (GameController.Instance.playerRank <= 6)
				follower.followSpeed = speed * Random.Range(1.2f, 1.8f);
			else if (GameController.Instance.playerRank <= 10)
				follower.followSpeed = speed * Random.Range(1.1f, 1.4f);
		}
		else
		{
			follower.followSpeed = speed;
		}

		// Restoring the offset every frame undoes any drift caused by collisions.
		transform.localPosition = initialLocalPosition;
		timer += Time.deltaTime;
		if (timer >= nextTime)
		{
			timer = 0; //重置
			nextTime = timeBetweenChange + Random.Range(-2f, 2f);
			// canRotate keeps lean coroutines from overlapping; an interval that ends while one is
			// still running is skipped.
			if (canRotate)
			{
				StartCoroutine("RotateCoroutine");
			}
		}
	}

	//随机转换角度
	private IEnumerator RotateCoroutine()
	{
		canRotate = false;
		float randomAngle = Random.Range(-maxAngle, maxAngle);
		Vector3 targetAngles = follower.motion.rotationOffset;
		targetAngles.z = randomAngle;

		while (follower.motion.rotationOffset != targetAngles)
		{
			follower.motion.rotationOffset =
				Vector3.MoveTowards(follower.motion.rotationOffset, targetAngles, angleSmooth);
			yield return null;
		}

		animator.Play("wait");
		canRotate = true;
		yield return null;
	}

	//加速状态
	public void Boost()
	{
		if (canBoost)
		{
			StartCoroutine("BoostCoroutine");
		}
	}

	/// <summary>
	/// Speed jumps to boostSpeed and then closes the fraction smooth of the remaining gap each
	/// frame; boost 30, initial 15 and smooth 0.1 give a gap of 15, then 13.5, then 12.15, until it
	/// falls below 0.1 and snaps. A smooth of 0 never closes the gap.
	/// </summary>
	private IEnumerator BoostCoroutine()
	{
		canBoost = false;
		speed = boostSpeed;

		while (Mathf.Abs(speed - initialSpeed) > 0.1f)
		{
			speed = Mathf.Lerp(speed, initialSpeed, smooth);
			yield return null;
		}

		speed = initialSpeed;
		animator.Play("wait");
		canBoost = true;
	}

	/// <summary>
	/// Same easing as BoostCoroutine, starting from explodeSpeed and without an animation change.
	/// </summary>
	private IEnumerator ExplodeCoroutine()
	{
		canBoost = false;
		speed = explodeSpeed;

		while (Mathf.Abs(speed - initialSpeed) > 0.1f)
		{
			speed = Mathf.Lerp(speed, initialSpeed, smooth);
			yield return null;
		}

		speed = initialSpeed;
		canBoost = true;
	}

	/// <summary>
	/// A hit from the player is ignored while the player is ahead on the spline. A player in the
	/// speed-add state knocks the AI left. Otherwise the sign of the player follower's lean picks
	/// the direction: negative flies left, positive flies right, and exactly zero knocks the player
	/// instead.
	/// </summary>
	private void OnCollisionEnter(Collision other)
	{
		if (other.transform.tag == "Player")
		{
				if (GameController.Instance.followers[0].result.percent > follower.result.percent)
					return;
			if (other.transform.GetComponent<PlayerController>().IsSpeedAddState)
			{
				KnockFly(true);

			}
			else
			{
				// The player's collider must sit directly under an object that has a
				// SplineFollower.
				var theOtherFollower = other.transform.parent.GetComponent<SplineFollower>();
				if (theOtherFollower.motion.rotationOffset.z < 0)
					KnockFly(true);
				else if (theOtherFollower.motion.rotationOffset.z > 0)
					KnockFly(false);
				else
					other.transform.GetComponent<PlayerController>().Knock(true,this);
			}
				// Reached for every player collision that did not return early.
				TGAnalyzeEventHelp.AnalyzeEvent("bump");
		}

		if (other.gameObject.tag == "Stone")
		{
			other.gameObject.GetComponent<StoneBroken>().PlayAni();
			StartCoroutine(StoneCutSpeed());
		}

		if (other.gameObject.tag == "Prop")
		{
			StartCoroutine(PropAddSpeed());
		}
	}

	/// <summary>
	/// Sets followSpeed to 20 and holds it for 2 seconds; the lock stays on afterwards only if the
	/// AI is flying.
	/// </summary>
	IEnumerator PropAddSpeed()
	{
		IsSpeedAddState = true;
		follower.followSpeed = 20;
		beForwardOrBackKnock = true;
		yield return new WaitForSeconds(2);
		beForwardOrBackKnock = IsFly;
		IsSpeedAddState = false;
	}

	/// <summary>
	/// Slows the AI to 8 for 2 seconds; on release the lock stays on if the AI is flying or in the
	/// prop speed state.
	/// </summary>
	IEnumerator StoneCutSpeed()
	{
		follower.followSpeed = 8;
		beForwardOrBackKnock = true;
		yield return new WaitForSeconds(2);
		beForwardOrBackKnock = IsFly || IsSpeedAddState;
	}
	/// <summary>
	/// At Finish the body leaves the spline and is launched along (forward + 1.5 up) times 3 to 6,
	/// with random drag; isFinish then makes Update skip all spline logic.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Finish"))
		{
			transform.parent = null;
			animator.Play("flySwim");
			animator.speed = 1;
			rig.isKinematic = false;
			rig.useGravity = true;
			rig.drag = Random.Range(0.45f, 0.55f);
			rig.velocity = (transform.forward + Vector3.up * 1.5f) * Random.Range(3f, 6f);
			isFinish = true;
		}
		else if (other.CompareTag("Water"))
		{
			rig.velocity = Vector3.zero;
			animator.Play("swim");
			animator.speed = 1;
			var tmpPos = transform.position;
			// Runs once, on entry, and moves y 10 percent of the way toward 0.
			tmpPos.y = Mathf.Lerp(tmpPos.y, 0, 0.1f);
			transform.position = tmpPos;
			transform.localEulerAngles = Vector3.up * Random.Range(0, 360);
		}
	}

	/// <summary>
	/// animator.Update with a random step shifts the idle animation's phase so AIs do not move in
	/// sync. If Start has not yet run, rig is null and the physics reset is skipped.
	/// </summary>
	public void ResetAI()
	{
		transform.SetParent(follower.transform);
		isFinish = false;
		transform.localEulerAngles = Vector3.zero;
		animator.Play("wait");
		animator.Update(Random.Range(0f, 1f));
		animator.speed = Random.Range(0.4f, 0.6f);

		if (rig == null)
			return;
		transform.localPosition = initialLocalPosition;
		rig.useGravity = false;
		rig.drag = 0;
		rig.velocity = Vector3.zero;
	}

	IEnumerator WaitForPlayAni()
	{
		yield return null;
	}

	public void SetPercent(double percent)
	{
		follower.SetPercent(percent);
	}

	/// <summary>
	/// The 15 coins are added even when canBoost is false and the speed change is skipped.
	/// </summary>
	private void Explode()
	{
		//爆炸状态
		if (canBoost)
		{
			StartCoroutine("ExplodeCoroutine");
		}

		GameController.COINS += 15;
		FindObjectOfType<GameController>().UpdateCoinsTexts();
	}
}
