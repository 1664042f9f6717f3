/*
 * Routes Unity's Awake and Start into the overridable OnAwake and OnStart, so subclasses do their
 * setup after calling the base; the base awake step only checks that a cover prefab is assigned.
 */
using System;
using UnityEngine;

/// <summary>
/// Base class for covers for buttons set as childs.
/// </summary>
public class BaseButtonsCoversGUIComponent : MonoBehaviour
{
    #region Public attributes
    public GameObject  coverPrefab;
    public GameObject[]  supportedObjects;

    /// <summary>
    /// Offset added to each supported object's world position when its cover is placed; the default
    /// moves the cover 0.1 along negative Z.
    /// </summary>
    public Vector3       coverShift = new Vector3(0.0f, 0.0f, -0.10f);
    #endregion

    #region Methods of Unity
    void Awake()
    {
        OnAwake();
    }

    protected virtual void OnAwake()
    {
        #region Handles exceptions
        if (coverPrefab == null)
        {
            throw new NullReferenceException("coverPrefab");
        }
        #endregion
    }

    void Start()
    {
        OnStart();
    }

    protected virtual void OnStart()
    {
    }
    #endregion
}
