/*
 * Shows a tooltip prefab once a control has been hovered for longer than hoverTime, and removes it
 * when hovering ends. Update accumulates hover time and re-places an existing tooltip every frame.
 * ShowToolTip creates the tooltip once and fills it either from the inspector data or from the
 * control's GUI model binding. CalculateToolTipPosition puts the chosen anchor point of the
 * tooltip's bounds at the control's centre plus displayPositionShift.
 */
using System;
using UnityEngine;

public class ToolTipDisplayerComponent : MonoBehaviour
{
    public ControlComponent controlComponent;
    public GameObject toolTipPrefab;

    /// <summary>
    /// Seconds of continuous hover before the tooltip appears; the check is strictly greater than.
    /// </summary>
    public float hoverTime = 1.0f;
    private float currentHoverTime = 0.0f;

    public Vector3 displayPositionShift = Vector3.zero;
    public ToolTipHorizontalAnchor horizontalAnchor;
    public ToolTipVerticalAnchor verticalAnchor;

    // Tooltip data
    public bool useProvidedToolTipData;
    public ToolTipData toolTipData;

    private IToolTipComponent ToolTip
    {
        get;
        set;
    }

    private IToolTipDataBinding ToolTipDataBinding
    {
        get;
        set;
    }

	/// <summary>
	/// Falls back to a ControlComponent on the same object. The prefab is checked for
	/// IToolTipComponent here, so a misconfigured prefab fails at startup rather than on first
	/// hover.
	/// </summary>
	private void Awake()
	{
        if(controlComponent == null)
        {
            controlComponent = gameObject.GetComponent<ControlComponent>();
        }

        if (controlComponent == null)
            throw new NullReferenceException("ControlComponent");

        if (toolTipPrefab == null)
            throw new NullReferenceException("toolTipPrefab in " + gameObject);

        IToolTipComponent tooltipComponent = toolTipPrefab.GetComponent<IToolTipComponent>();
        if (tooltipComponent == null)
            throw new MissingComponentException("IToolTipComponent on toolTipPrefab");

        controlComponent.OnIsHoveredChanged += Control_IsHoveredChanged;
	}

    private void Start()
    {
        
    }

    private void Update()
    {
        if (controlComponent.IsHovered)
        {
            currentHoverTime += Time.deltaTime;

            // Re-placing on every hovered frame keeps the tooltip on the control if either one
            // moves or resizes.
            if (ToolTip != null)
            {
                ToolTip.gameObject.transform.position = CalculateToolTipPosition(ToolTip);
            }

            // ShowToolTip does nothing once a tooltip exists, so calling it on every frame past
            // the delay creates only one.
            if (currentHoverTime > hoverTime)
            {
                ShowToolTip();
            }
        }
    }

    private void Control_IsHoveredChanged(object sender, OnIsHoveredChangedControlEventArgs args)
    {
        // Only leaving the control is handled here; entering is picked up by polling IsHovered in
        // Update.
        if (!args.IsHovered)
        {
            currentHoverTime = 0f;
            HideToolTip();
        }
    }

    private void ShowToolTip()
    {
        if (ToolTip == null)
        {
            GameObject toolTipObject = GameObject.Instantiate(toolTipPrefab) as GameObject;
            ToolTip = ObjectUtils.SafeGetComponent<IToolTipComponent>(toolTipObject);

            if (useProvidedToolTipData)
            {
                ToolTip.SetToolTipData(toolTipData);
            }
            else
            {
                IGUIModelProviderComponent providerComponent = controlComponent.gameObject.GetComponent<IGUIModelProviderComponent>();

                if (providerComponent != null)
                {
                    // The binding is looked up and subscribed once per displayer and kept across
                    // shows, so ToolTipData_Changed stays attached while the tooltip is hidden.
                    if (ToolTipDataBinding == null)
                    {
                        GUIModel model = providerComponent.GetGUIModel();
                        ToolTipDataBinding = model.GetBinding<IToolTipDataBinding>();

                        if (ToolTipDataBinding != null)
                        {
                            ToolTipDataBinding.ToolTipDataChanged += ToolTipData_Changed;
                        }
                    }

                    if (ToolTipDataBinding != null && ToolTipDataBinding.ToolTipData != null)
                        ToolTip.SetToolTipData(ToolTipDataBinding.ToolTipData);
                }
            }
            
            toolTipObject.transform.position = CalculateToolTipPosition(ToolTip);
        }
    }

    private void ToolTipData_Changed(object sender, ValueChangedEventArgs<ToolTipData> args)
    {
        // Only a null value is acted on: it hides the tooltip and restarts the hover delay.
        if (args.Value == null)
        {
            currentHoverTime = 0f;
            HideToolTip();
        }
    }

    private void HideToolTip()
    {
        if (ToolTip != null)
        {
            ToolTip.Destroy();
            ToolTip = null;
        }
    }
    
    /// <summary>
    /// Moves the tooltip by the vector from its anchor point to the target, with z zeroed so its
    /// depth is kept. For example, a Top/Left anchor at (2,5), a control centre at the origin and a
    /// shift of (1,-1) give an offset of (-1,-6), which lands the tooltip's top-left corner at
    /// (1,-1).
    /// </summary>
    private Vector3 CalculateToolTipPosition(IToolTipComponent toolTip)
    {
        Bounds bounds;
        ObjectUtils.CalculateBounds(controlComponent.transform, out bounds);

        Vector3 anchoredPosition = GetAnchorPosition(toolTip);

        Vector3 objectOffset = bounds.center + displayPositionShift - anchoredPosition;
        objectOffset.z = 0;

        Vector3 toolTipPosition = toolTip.gameObject.transform.position + objectOffset;

        return toolTipPosition;
    }

    private Vector3 GetAnchorPosition(IToolTipComponent toolTip)
    {
        Bounds toolTipBounds = toolTip.GetToolTipBounds();

        Vector3 anchoredPosition = Vector3.zero;

        switch (verticalAnchor)
        {
            case ToolTipVerticalAnchor.Top: anchoredPosition.y = toolTipBounds.max.y; break;
            case ToolTipVerticalAnchor.Middle: anchoredPosition.y = toolTipBounds.center.y; break;
            case ToolTipVerticalAnchor.Bottom: anchoredPosition.y = toolTipBounds.min.y; break;
        }

        switch (horizontalAnchor)
        {
            case ToolTipHorizontalAnchor.Left: anchoredPosition.x = toolTipBounds.min.x; break;
            case ToolTipHorizontalAnchor.Middle: anchoredPosition.x = toolTipBounds.center.x; break;
            case ToolTipHorizontalAnchor.Right: anchoredPosition.x = toolTipBounds.max.x; break;
        }

        return anchoredPosition;
    }

}
