/*
 * Runs the main camera as a state machine. The transition methods set cameraState and either snap
 * the camera to a fixed anchor or start an FOV lerp. LateUpdate then moves the camera by state: it
 * follows the player along a camera spline, tracks the player in flight, or eases toward an anchor
 * while looking at the player. Menu and wait states leave the camera where it was placed. Running
 * in LateUpdate lets it read the player's pose after this frame's updates.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Dreamteck.Splines;
using UnityEngine;

public class CameraCtrl : MonoBehaviour
{
    public enum CameraState
    {
        menu,
        wait,
        followRun,
        followFly,
        closeUp,
        swim,
    }

    Camera mainCamera;

    CameraState _cameraState;
    public CameraState cameraState
    {
        get
        {
            return _cameraState;
        }
        set
        {
            // Assigning the same state again changes nothing, and no other side effect runs either
            // way.
            if (_cameraState != value)
            {
                _cameraState = value;
            }
        }
    }

    public Transform menuTransform;
    public Transform waitTransform;
    public Transform closeUpTransform;
    public Transform swimPoolTransform;

    public Transform runFollowerTransform;
    public Transform flyFollowerTransform;

    public SplineFollower playerFollower;
    public SplineFollower cameraFollower;

    public Transform playerTrans;

    public static CameraCtrl Instance;

    private void Awake()
    {
        Instance = this;
        mainCamera = Camera.main;
    }

    void Start()
    {

    }

    /// <summary>
    /// 主菜单状态
    /// </summary>
    public void InitMenu()
    {
        // Stopping by name ends any running FOV lerp so that two lerps do not fight over
        // fieldOfView.
        StopCoroutine("LerpCameraFOV");
        StartCoroutine("LerpCameraFOV", 60);
        cameraState = CameraState.menu;
        mainCamera.transform.position = menuTransform.position;
        mainCamera.transform.eulerAngles = menuTransform.eulerAngles;
    }

    /// <summary>
    /// 等待状态 _暂时无用
    /// </summary>
    public void WaitForRun()
    {
        cameraState = CameraState.wait;
        mainCamera.transform.position = waitTransform.position;
        mainCamera.transform.eulerAngles = waitTransform.eulerAngles;
    }

    /// <summary>
    /// 开始跑
    /// </summary>
    public void StartRun()
    {
        cameraState = CameraState.followRun;
        StopCoroutine("LerpCameraFOV");
        StartCoroutine("LerpCameraFOV", 50);
    }

    /// <summary>
    /// 从跑步切换飞行 _暂时无用
    /// </summary>
    public void RunToFly()
    {
        cameraState = CameraState.followFly;
        StopCoroutine("LerpCameraFOV");
        StartCoroutine("LerpCameraFOV", 60);
    }

    /// <summary>
    /// 从飞行切换为跑步 _暂时无用
    /// </summary>
    public void FlyToRun()
    {
        cameraState = CameraState.followRun;
        StopCoroutine("LerpCameraFOV");
        StartCoroutine("LerpCameraFOV", 50);
    }

    /// <summary>
    /// 从跑步切换到近
    /// </summary>
    public void RunToCloseUp()
    {
        cameraState = CameraState.closeUp;
        mainCamera.transform.position = closeUpTransform.position;
        mainCamera.transform.eulerAngles = closeUpTransform.eulerAngles;
    }

    /// <summary>
    /// 从近距离到swim
    /// </summary>
    public void CloseUpToPool()
    {
        // Snaps to the pool anchor; LateUpdate keeps easing there and facing the player.
        cameraState = CameraState.swim;
        mainCamera.transform.position = swimPoolTransform.position;
        mainCamera.transform.LookAt(playerTrans.transform);
    }

    public void BackToMenu()
    {
        cameraState = CameraState.menu;
    }

    private void LateUpdate()
    {
        if (cameraState == CameraState.followRun)
        {
            // Drives the camera's own follower to the player's spline percent, so the child anchor
            // sits at the matching point on the spline.
            cameraFollower.SetPercent(playerFollower.result.percent);
            mainCamera.transform.position = runFollowerTransform.GetChild(0).position;
            mainCamera.transform.eulerAngles = runFollowerTransform.GetChild(0).eulerAngles;
        }
        else if (cameraState == CameraState.followFly)
        {
            flyFollowerTransform.transform.position = playerTrans.transform.position;
            flyFollowerTransform.transform.eulerAngles = playerTrans.transform.eulerAngles;
            mainCamera.transform.position = flyFollowerTransform.GetChild(0).position;
            // Uses the parent's rotation with the child's position, unlike followRun, which takes
            // both from the child.
            mainCamera.transform.eulerAngles = flyFollowerTransform.eulerAngles;
        }
        else if (cameraState == CameraState.closeUp || cameraState == CameraState.swim)
        {
            // Each frame keeps 90 percent of the current position and moves 10 percent toward
            // closeUpTransform, or swimPoolTransform once swimming, giving a smooth approach while
            // it keeps facing the player.
            mainCamera.transform.position = Vector3.Lerp(mainCamera.transform.position, (cameraState == CameraState.swim ? swimPoolTransform : closeUpTransform).position, 0.1f);
            mainCamera.transform.LookAt(playerTrans.transform);
        }
    }

    /// <summary>
    /// Each frame closes 3 percent of the remaining gap, so 60 toward 50 gives 59.7 and then 59.41,
    /// stopping within 0.1 of the target.
    /// </summary>
    private IEnumerator LerpCameraFOV(float targetFOV)
    {
        while (Mathf.Abs(mainCamera.fieldOfView - targetFOV) > 0.1f)
        {
            mainCamera.fieldOfView = Mathf.Lerp(mainCamera.fieldOfView, targetFOV, 0.03f);
            yield return null;
        }
    }
}
