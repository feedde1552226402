/*
 * Moves the player along a spline road and through free flight, switching between three control
 * modes that Update dispatches on every frame. In ROAD mode the player is a child of
 * rotationCenter, whose SplineFollower carries it forward, and horizontal drags tilt the
 * follower's rotation offset. Tilting past 70 degrees detaches the player into FLY mode: the
 * Rigidbody is no longer kinematic and its velocity is set each frame. During flight, after a
 * two-second delay, an overlap sphere looks for a "Road" collider and reattaches the player to the
 * spline. Triggers and collisions handle the finish, water, stones, props and game over, and
 * coroutines undo temporary speed changes.
 */
using System.Collections;
using System.Collections.Generic;
using Dreamteck.Splines;
using DG.Tweening;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    [Header(" Physics ")]
    public float roadSpeed = 15;

    public static PlayerController _Instance;

    /// <summary>
    /// Read by Update: ROAD steers along the spline, FLY runs free flight, and NONE skips
    /// everything after PerPlayer is recorded.
    /// </summary>
    private CONTROLMODE controlMode;
    

    [Header(" Managers ")]
    public GameController gameController;

    [Header(" Rotation Settings ")]
    public Transform rotationCenter;
    /// <summary>
    /// Clamp limit, in degrees, for the follower's z rotation offset while steering; it must exceed
    /// 70 or flight can never start.
    /// </summary>
    public float maxAngle;
    /// <summary>
    /// Turns drag distance into degrees as drag pixels times coef divided by screen width; on the
    /// road the drag is doubled first.
    /// </summary>
    public float moveSpeedCoef;
    public float flyingRotationCoef;

    private Vector3 slidePressedPos;  //滑动开始位置
    private Vector3 slideReleasedPos;  //滑动停止位置
    /// <summary>
    /// Rotation offset z when the press began; road drags are measured from it.
    /// </summary>
    private float pressedRot;
    /// <summary>
    /// Yaw at the start of a flight drag or at takeoff.
    /// </summary>
    private float flyingPressedRot;
    [HideInInspector]
    public SplineFollower parentFollower;

    public float flySpeed;
    public float fallingSpeed;
    /// <summary>
    /// Added to fallingSpeed on every flight frame, so the descent grows per frame;
    /// initialFallingSpeed restores it on landing, revive and reset.
    /// </summary>
    public float fallingSpeedIncreaseCoef;
    private float initialFallingSpeed;

    private Rigidbody rig;

    /// <summary>
    /// Local offset under rotationCenter captured in Awake and reapplied whenever the player is
    /// reparented to the road.
    /// </summary>
    private Vector3 initialLocalPos;

    [Header(" Projector ")]
    public SplineProjector projector;

    /// <summary>
    /// Follower's spline percent at Awake; Reset returns the player to it.
    /// </summary>
    private double initialPercent;

    [Header(" Conditions ")]
    private bool canFly = true;
    /// <summary>
    /// Stays false for two seconds after takeoff; takeoff lifts the player only one unit, so
    /// without the delay the 1.5-unit overlap sphere would find the road just left.
    /// </summary>
    private bool canCheckRoad;

    [Header(" Water Jump ")]
    public float waterJumpVelocity;

    public ParticleSystem bubbleParticles;
    public ParticleSystem confettiParticles;
    public ParticleSystem SpeedAdd;

    public bool canInput = false;

    //PlayerKnock
    [Header(" PlayerKnock ")]
    public bool IsStart;
    /// <summary>
    /// While true, Update stops overwriting followSpeed from the tilt, so prop, stone and knock
    /// coroutines can hold their own speed.
    /// </summary>
    public bool beLeftOrRightKnock;
    public bool beForwardOrBackKnock;
    /// <summary>
    /// True during the prop boost; stone hits are ignored then, and the two-second coroutines
    /// restore beForwardOrBackKnock to this value.
    /// </summary>
    public bool IsSpeedAddState;

    //动画2
    [Header(" 动画2 ")]
    public Animator animator2;
    public GameObject crown;

    public Transform skinParent;
    public Transform planer;

    /// <summary>
    /// Replaces the first child of skinParent with a new instance of skin and rebinds animator2 and
    /// crown to it; the skin needs an Animator at its root whose first child contains a
    /// Character_Pelvis object.
    /// </summary>
    public void SetSkin(GameObject skin)
    {
        if (skinParent.childCount > 0)
        {
            Destroy(skinParent.GetChild(0).gameObject);
        }

        GameObject newSkin = Instantiate(skin, skinParent);
        animator2 = newSkin.GetComponent<Animator>();
        crown = animator2.transform.GetChild(0).Find("Character_Pelvis").gameObject;
        crown.SetActive(false);
    }

    #region Initialization

    void Awake()
    {
        _Instance = this;
        rig = GetComponent<Rigidbody>();
        // Passing false makes Character-layer objects collide with each other; JumpInWater
        // switches this off and Reset switches it back on.
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Character"),
            LayerMask.NameToLayer("Character"),
            false);
        initialFallingSpeed = fallingSpeed;
        initialLocalPos = transform.localPosition;

        parentFollower = rotationCenter.GetComponent<SplineFollower>();
        parentFollower.motion.rotationOffset =
            new Vector3(0, 0,
                0); //Initial rotation of the player. Without this, player wouldn't return to this position after flying
        // The follower stays still until Go applies roadSpeed.
        parentFollower.followSpeed = 0;
        initialPercent = parentFollower.result.percent;
        controlMode = CONTROLMODE.ROAD;
    }

    private void Start()
    {
    }

    #endregion

    #region Gameplay Management

    //Called from GameController when the level actually starts
    public void Go()
    {
        // A kinematic body lets the spline follower move the parent transform without physics
        // interfering.
        rig.isKinematic = true;
        rig.useGravity = false;
        canInput = true;

        bubbleParticles.Play();

        parentFollower.followSpeed = roadSpeed;

        animator2.Play("wait");
    }

    public void SetPlayerControlMode(CONTROLMODE setControlMode)
    {
        controlMode = setControlMode;
    }

    private void Update()
    {
        // Recorded before the NONE check, so PerPlayer keeps tracking the follower even when
        // control is off.
        PerPlayer = parentFollower.result.percent;

        if (controlMode == CONTROLMODE.NONE)
            return;

        //粒子效果

        if (controlMode == CONTROLMODE.ROAD && IsStart && beForwardOrBackKnock == false)
        {
            // A tilt beyond 34 degrees either way slows the road speed to 10 and stops the
            // bubbles; otherwise the speed is 13. Once IsStart is true, this replaces every frame
            // whatever roadSpeed was set before Go.
            if (parentFollower.motion.rotationOffset.z < -34 || parentFollower.motion.rotationOffset.z > 34)
            {
                bubbleParticles.Stop();
                roadSpeed = 10;
                parentFollower.followSpeed = roadSpeed;

            }
            else
            {
                bubbleParticles.Play();
                roadSpeed = 13;
                parentFollower.followSpeed = roadSpeed;

            }
        }


        // IsFlying is true for both FLY and NONE, but NONE has already returned above, so this
        // branch runs only in FLY.
        if (!IsFlying())
        {
            if (canFly)
                ManageRotationControl();
        }
        else
        {
            ManageFlying();
            if (canCheckRoad)
                ManageRoadDetection();
            ManageSpeed();
        }


    }

    /// <summary>
    /// Velocity is rebuilt every frame from the current facing and fallingSpeed: with flySpeed 10,
    /// fallingSpeed 2 and facing +z it is (0, -2, 10), and the descent steepens as fallingSpeed
    /// grows.
    /// </summary>
    private void ManageSpeed()
    {
        Vector3 velo = transform.forward * flySpeed;
        velo.y = -fallingSpeed;
        rig.velocity = velo;
    }

    private void ManageRotationControl()
    {
        if (!canInput)
            return;

        // Animation playback follows road speed: 13 gives 1.625 and 8 gives 1.
        animator2.speed = parentFollower.followSpeed / 8;

        if (Input.GetMouseButtonDown(0))
        {
            isRelease = false;
            // Positions are centered on the screen, but only x differences are used, so the
            // centering cancels out.
            slidePressedPos = GetCorrectedMousePosition();
            slideReleasedPos = GetCorrectedMousePosition();
            pressedRot = parentFollower.motion.rotationOffset.z;
        }
        else if (Input.GetMouseButton(0))
        {
            slideReleasedPos = GetCorrectedMousePosition();
            float newX = ((slideReleasedPos.x - slidePressedPos.x) * 2);

            Vector3 newRot = parentFollower.motion.rotationOffset;
            // Example: screen 1000 wide, coef 90, a 100 px drag right from pressedRot 0 gives newX
            // 200 and targetRot 18; the Lerp covers 70% of the remaining gap each frame, so the
            // offset is 12.6 after one frame.
            float targetRot = pressedRot + (newX * moveSpeedCoef) / Screen.width;
            newRot.z = Mathf.Lerp(newRot.z, targetRot, 0.7f);

            //限制滑行区域
            newRot.z = Mathf.Clamp(newRot.z, -maxAngle, maxAngle);
            // Crossing 70 degrees either way starts flight in the same frame.
            if (Mathf.Abs(newRot.z) > 70)
            {
                StartFlying();
            }
            else
            {
                animator2.Play("wait");
            }

            parentFollower.motion.rotationOffset = newRot;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            isRelease = true;
        }

        // After release the offset eases toward 0 by 4% of its value per frame, e.g. 20, 19.2,
        // 18.43; the next press clears isRelease.
        if (isRelease)
        {
            Vector3 newRot = parentFollower.motion.rotationOffset;
            newRot.z = Mathf.Lerp(newRot.z, 0.0f, 0.04f);
            parentFollower.motion.rotationOffset = newRot;
        }
    }

    /// <summary>
    /// Stores the first follower's spline percent in GameController.Progress at takeoff;
    /// ReviveAttachToRoad later returns the player to that percent.
    /// </summary>
    private void RecordFlyPosition()
    {
        GameController.Instance.Progress = GameController.Instance.followers[0].result.percent;
    }

    void StartFlying()
    {
        // The planer pops from scale 0 to 0.4 over 0.5 s with an overshoot ease, after a 0.2 s
        // delay.
        planer.localScale = Vector3.zero;
        planer.DOScale(Vector3.one * 0.4f, 0.5f).SetEase(Ease.OutBack).SetDelay(.2f);
        CameraCtrl.Instance.RunToFly();
        RecordFlyPosition();

        CameraCtrl.Instance.RunToFly();
        bubbleParticles.Stop();
        SpeedAdd.Stop();
        //跳跃动物动画

        animator2.Play("fly");
        animator2.speed = 1;
        controlMode = CONTROLMODE.FLY;
        parentFollower.motion.rotationOffset = Vector3.zero;
        // Unparenting lets the Rigidbody move the player freely; gravity stays off because
        // ManageSpeed sets the vertical velocity directly.
        transform.parent = null;
        rig.isKinematic =false;
        rig.useGravity = false;
        //起飞速度
        rig.velocity = transform.forward * flySpeed + Vector3.up * fallingSpeed * 1.5f;
        //在原有的速度基础上，再增加1.5倍的垂直掉落速度，用来实现角色的向上飞行
        transform.position = transform.position + Vector3.up * 1.0f;

        // Only the yaw is kept, so the player flies level with pitch and roll cleared.
        Vector3 newRot = Vector3.zero;

        //记录飞行物体的角度到初始角度
        newRot.y = transform.localEulerAngles.y;
        transform.localEulerAngles = newRot;

        canCheckRoad = false;
        StartCoroutine("CanCheckRoadCoroutine");

        TGAnalyzeEventHelp.AnalyzeEvent("fly");

        // The drag reference is reset so a held press keeps steering from the takeoff yaw instead
        // of the road press.
        slidePressedPos = GetCorrectedMousePosition();
        slideReleasedPos = GetCorrectedMousePosition();
        flyingPressedRot = transform.localEulerAngles.y;
    }

    private void ManageFlying()
    {
        //飞行时垂直速度的增加，用来实现角色飞行时，可以上飞，又可以掉落
        fallingSpeed += fallingSpeedIncreaseCoef;
        if (!canInput)
            return;
        //飞行时控制角色左右移动
        if (Input.GetMouseButtonDown(0))
        {
            //从鼠标滑动哪里开始
            slidePressedPos = GetCorrectedMousePosition();
            slideReleasedPos = GetCorrectedMousePosition();
            //获得左右方向角度
            flyingPressedRot = transform.localEulerAngles.y;
        }
        else if (Input.GetMouseButton(0))
        {
            //实时监听每一帧的值
            slideReleasedPos = GetCorrectedMousePosition();

            //处理左右滑动来得到需要飞行时的左右角度
            float newX = ((slideReleasedPos.x - slidePressedPos.x) * 1);
            //处理左右角度值
            Vector3 newRot = transform.localEulerAngles;

            // Unlike road steering, the drag is not doubled and is applied without a Lerp: screen
            // 1000, coef 90 and a 100 px drag add 9 degrees to flyingPressedRot.
            float targetRot = (newX * moveSpeedCoef) / Screen.width;

            newRot.y = targetRot + flyingPressedRot;
            transform.localEulerAngles = newRot;
        }
        else if (Input.GetMouseButtonUp(0))
        {
        }
    }

    /// <summary>
    /// Any collider tagged Road within 1.5 units of the player ends flight.
    /// </summary>
    public void ManageRoadDetection()
    {
        //这里修改碰撞后重新排列角色脚本
        Collider[] colliders = Physics.OverlapSphere(transform.position, 1.5f);
        foreach (var col in colliders)
        {
            if (col.tag == "Road")
            {
                controlMode = CONTROLMODE.ROAD;
                AttachToRoad();
            }
        }
    }

    /// <summary>
    /// Same reattachment as AttachToRoad, but the follower goes to the percent stored at takeoff
    /// instead of the projector's, and the mode is set here instead of by the caller.
    /// </summary>
    public void ReviveAttachToRoad()
    {
        CameraCtrl.Instance.FlyToRun();
        bubbleParticles.Play();

        planer.localScale = Vector3.zero;
        animator2.Play("wait");
        controlMode = CONTROLMODE.ROAD;
        canFly = false;
        StartCoroutine("CanFlyCoroutine");
        rig.isKinematic = true;
        parentFollower.SetPercent(GameController.Instance.Progress);
        parentFollower.motion.rotationOffset = Vector3.zero;
        transform.SetParent(rotationCenter);
        transform.localPosition = initialLocalPos;
        transform.localEulerAngles = Vector3.zero;
        fallingSpeed = initialFallingSpeed;
    }

    void AttachToRoad()
    {
        Debug.Log("飞行落地");
        CameraCtrl.Instance.FlyToRun();
        bubbleParticles.Play();
        planer.localScale = Vector3.zero;
        animator2.Play("wait");
        // Blocks steering, and with it any new takeoff, for one second after landing.
        canFly = false;
        StartCoroutine("CanFlyCoroutine");

        Debug.Log("projector.result.percent:" + projector.result.percent);


        rig.isKinematic = true;
        // The player resumes the road at the projector's current spline percent.
        parentFollower.SetPercent(projector.result.percent);
         
        parentFollower.motion.rotationOffset = Vector3.zero;
        transform.SetParent(rotationCenter);
        transform.localPosition = initialLocalPos;
        transform.localEulerAngles = Vector3.zero;
        fallingSpeed = initialFallingSpeed;
    }

    #endregion

    #region Helpers

    private Vector3 GetCorrectedMousePosition()
    {
        return new Vector3(Input.mousePosition.x - Screen.width / 2, Input.mousePosition.y - Screen.height / 2,
            Input.mousePosition.z);
    }

    private bool IsFlying()
    {
        if (controlMode == CONTROLMODE.ROAD)
        {
            return false;
        }

        return true;
    }

    private IEnumerator CanCheckRoadCoroutine()
    {
        yield return new WaitForSeconds(2f);
        canCheckRoad = true;
    }

    private IEnumerator CanFlyCoroutine()
    {
        yield return new WaitForSeconds(1f);
        canFly = true;
    }

    #endregion

    #region Water Jump

    /// <summary>
    /// Hands the player to physics for the finish jump: time scale 0.4, gravity on, drag 0.5, and a
    /// launch of forward plus 1.5 up scaled by waterJumpVelocity, e.g. facing +z with 10 gives (0,
    /// 15, 10). NONE mode stops Update from steering, and Character objects stop colliding with
    /// each other until Reset.
    /// </summary>
    public void JumpInWater()
    {
        GameController.Instance.istart = false;
        CameraCtrl.Instance.RunToCloseUp();
        animator2.Play("flySwim");
        animator2.speed = 1;
        Time.timeScale = 0.4f;
        controlMode = CONTROLMODE.NONE;

        transform.parent = null;
        rig.isKinematic = false;
        rig.useGravity = true;
        rig.drag = 0.5f;
        rig.velocity = (transform.forward + Vector3.up * 1.5f) * waterJumpVelocity;
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Character"),
            LayerMask.NameToLayer("Character"),
            true);
    }

    void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("Finish"))
        {
            SoundManger.Instance.PlaySound("finish");

            JumpInWater();
            confettiParticles.Play();
            GameController.gameState = GameController.GameState.LEVELCOMPLETE;
        }
        else if (other.CompareTag("Water"))
        {
            gameController.SetLevelComplete();
            Time.timeScale = 1f;
            rig.velocity = Vector3.zero;
            SoundManger.Instance.PlaySound("victory");
            animator2.Play("swim");
            animator2.speed = 1f;
            CameraCtrl.Instance.CloseUpToPool();
            Vector3 npos=transform.position;
            npos.y= Mathf.Lerp(npos.y, 0, 0.1f);
            transform.position=npos;
            transform.localEulerAngles = Vector3.zero;
            bubbleParticles.Stop();
            SpeedAdd.Stop();
            planer.localScale = Vector3.zero;
        }

        // The Stone and Prop checks are separate ifs, so they run whether or not the Finish or
        // Water branch ran.
        if (other.gameObject.tag == "Stone")
        {           
            // The stone object must carry a StoneBroken component.
            other.gameObject.GetComponent<StoneBroken>().PlayAni();
            StartCoroutine(StoneCutSpeed());
        }

        if (other.gameObject.tag == "Prop")
        {
            
            StartCoroutine(PropAddSpeed());
        }
       
    }

    /// <summary>
    /// Holds speed 20 for two seconds; the flag keeps Update from resetting the speed, and once it
    /// is cleared the tilt rule picks 10 or 13 again.
    /// </summary>
    IEnumerator PropAddSpeed()
    {
        IsSpeedAddState = true;
        SpeedAdd.Play();
        parentFollower.followSpeed = 20;
        beForwardOrBackKnock = true;

        yield return new WaitForSeconds(2f);
        SpeedAdd.Stop();
        beForwardOrBackKnock = false;
        IsSpeedAddState = false;
    }

    /// <summary>
    /// Ignored during a boost; otherwise holds speed 8 for two seconds, and restoring the flag to
    /// IsSpeedAddState keeps it set if a boost began meanwhile.
    /// </summary>
    IEnumerator StoneCutSpeed()
    {
        if (IsSpeedAddState == false)
        {
            parentFollower.followSpeed = 8;
            beForwardOrBackKnock = true;

            yield return new WaitForSeconds(2f);
            beForwardOrBackKnock = IsSpeedAddState;
        }
    }
    /// <summary>
    /// With Add, the player's and the AI's follower speeds are swapped for two seconds; otherwise
    /// the AI jumps to 25 and the player drops to 8 for 0.15 s before the tilt rule resumes.
    /// </summary>
    public void Knock(bool Add, AIController ai)
    {
        if (Add)
        {
            StartCoroutine(KnockSpeedAdd(ai));
        }
        else
        {
            StartCoroutine(KnockSpeedCut(ai));
        }

    }

    IEnumerator KnockSpeedCut(AIController CurrentAI)
    {
        beForwardOrBackKnock = true;

        CurrentAI.beForwardOrBackKnock = true;
        CurrentAI.follower.followSpeed = 25;
        parentFollower.followSpeed = 8;

        yield return new WaitForSeconds(0.15f);
        CurrentAI.beForwardOrBackKnock = false;
        beForwardOrBackKnock = false;
    }

    /// <summary>
    /// Example: with the player at 13 and the AI at 10, the player ends at 10 and the AI at 13.
    /// </summary>
    IEnumerator KnockSpeedAdd(AIController CurrentAI)
    {
        beForwardOrBackKnock = true;
        float playerSpeed = parentFollower.followSpeed;
        parentFollower.followSpeed = CurrentAI.follower.followSpeed;
        CurrentAI.follower.followSpeed = playerSpeed;
        
        yield return new WaitForSeconds(2f);
        beForwardOrBackKnock = IsSpeedAddState;
    }

    void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Water"))
        {
            Vector3 npos = transform.position;
            npos.y = Mathf.Lerp(npos.y, 0, 0.1f);
            transform.position = npos;
            bubbleParticles.Stop();
            SpeedAdd.Stop();
            planer.localScale = Vector3.zero;
        }
    }
    
    /// <summary>
    /// Reacts only while a control mode is active, so hits after NONE are ignored. An object named
    /// Beach plays the standing animation, anything else swimming; if GameController allows revival
    /// the revive flow starts, otherwise the revive count is set to SUMREVIVECOUNT before game
    /// over.
    /// </summary>
    void OnCollisionEnter(Collision other)
    {
        if (other.transform.CompareTag("Gameover") && controlMode != CONTROLMODE.NONE)
        {
            planer.localScale = Vector3.zero;
            if (other.gameObject.name == "Beach")
            {
                animator2.Play("stand");
                animator2.speed = 1f;
            }
            else
            {
                animator2.Play("swim");
                animator2.speed = 1f;
            }

            if (GameController.Instance.CanRevive)
            {
                gameController.SetGameRevive();
                rig.velocity = Vector3.zero;
                controlMode = CONTROLMODE.NONE;
            }
            else
            {
                GameController.Instance.ReveiveCount = GameController.SUMREVIVECOUNT;
                controlMode = CONTROLMODE.NONE;
                rig.velocity = Vector3.zero;
                gameController.SetGameover();
            }
        }
    }

    #endregion

    #region Restart Functions

    /// <summary>
    /// Returns to the pre-start state: a fresh skin, a kinematic body under rotationCenter at its
    /// Awake position and spline percent, speed 0 and ROAD mode, so Go must run again before the
    /// player moves. Does nothing while rig is null.
    /// </summary>
    public void Reset()
    {
        if (rig != null)
        {
            SetSkin(GameController.Instance.GetPlayerSKin());
            canInput = false;
            confettiParticles.Stop();
            animator2.Play("wait");
            animator2.speed = 0.5f;
            bubbleParticles.Stop();
            SpeedAdd.Stop();
            planer.localScale = Vector3.zero;
            rig.isKinematic = true;
            rig.useGravity = false;
            rig.drag = 0;

            transform.SetParent(rotationCenter);
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Character"),
                LayerMask.NameToLayer("Character"),
                false);

            parentFollower.motion.rotationOffset = Vector3.zero;
            parentFollower.followSpeed = 0f;
            parentFollower.SetPercent(initialPercent);
            transform.localPosition = initialLocalPos;
            transform.localEulerAngles = Vector3.zero;
            fallingSpeed = initialFallingSpeed;
            controlMode = CONTROLMODE.ROAD;
        }
    }

    /// <summary>
    /// Set on mouse release and cleared on the next press; while it is set, road tilt eases back
    /// toward zero.
    /// </summary>
    private bool isRelease= false;

    /// <summary>
    /// Follower's spline percent, copied every frame in Update.
    /// </summary>
    public double PerPlayer;
    #endregion

    #region Enums

    public enum CONTROLMODE
    {
        ROAD,
        FLY,
        NONE,
        
    }

    #endregion
}
