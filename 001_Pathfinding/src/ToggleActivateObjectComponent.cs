/*
 * Activates one of two object groups and deactivates the other according to toggleState, once at
 * Start. For each handled object, the first Camera found by FindComponentDown becomes the camera
 * manager's main camera when its group is activated. When its group is deactivated, that camera is
 * cleared only if it is the current main camera. Objects are processed index by index, alternating
 * between the groups, so among several activated cameras the last one reached wins.
 */
using UnityEngine;
using System;
using Pathfinding;
using Random = UnityEngine.Random;

/// <summary>
/// 切换激活物体的组件,两组物体中只有一组是激活状态，另一组非激活,对应toggleState的开关，只有一组激活状态的物体有相机时才设为主相机
/// </summary>
public class ToggleActivateObjectComponent : MonoBehaviour {

    /// <summary>
    /// Read only when UpdateToggleState runs, which within this class is only from Start.
    /// </summary>
    public bool toggleState=false;

    public GameObject[] onTrueObjects;
    public GameObject[] onFalseObjects;

	// Use this for initialization
	void Start () {
        UpdateToggleState();
	}

    // Update is called once per frame
    void Update () {
    }

    //根据标记切换激活/非激活状态
    private void UpdateToggleState() {
        // Both groups are walked up to the longer length; each index is toggled only where that group has an entry.
        for (int i = 0; i < Mathf.Max(onTrueObjects.Length, onFalseObjects.Length);i++ ) {
            // Null entries and indices past this group's length are skipped.
            if (i < onTrueObjects.Length && onTrueObjects[i] != null) {
                onTrueObjects[i].SetActive(toggleState);
                var camera = ObjectUtils.FindComponentDown<Camera>(onTrueObjects[i].transform);
                // 处理该物体下的相机
                if (camera != null) {
                    if (toggleState) {
                        // Can be overwritten by a camera handled at a later index.
                        GameRoot.Instance.CameraManager.MainCamera.Value = camera;
                    }
                    else {
                        // Clearing only a matching camera leaves a main camera set by the other
                        // group untouched.
                        if (GameRoot.Instance.CameraManager.MainCamera.Value == camera) {
                            GameRoot.Instance.CameraManager.MainCamera.Value = null;
                        }
                    }
                } 
            }
            if (i < onFalseObjects.Length && onFalseObjects[i] != null) {
                onFalseObjects[i].SetActive(!toggleState);
                var camera = ObjectUtils.FindComponentDown<Camera>(onFalseObjects[i].transform);
                // 处理该物体下的相机
                if (camera != null) {
                    if (!toggleState) {
                        GameRoot.Instance.CameraManager.MainCamera.Value = camera;
                    }
                    else {
                        if (GameRoot.Instance.CameraManager.MainCamera.Value == camera) {
                            GameRoot.Instance.CameraManager.MainCamera.Value = null;
                        }
                    }
                }  
                    
            }
        }
    }
}
