/*
 * Hides a ScrollRect's scrollbars while their handle size is at or above disableRange, that is,
 * while the content nearly fits. Start caches the scrollbars and subscribes to the linked text
 * value. Each text change optionally snaps the content back to zero anchored position and
 * refreshes visibility, and Update repeats the visibility check every frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollbarAutoHideComponent : MonoBehaviour
{
    public UITextSimpleValueComponent text;

    private ScrollRect scrollRect;
    private Scrollbar scrollbarVertical;
    private Scrollbar scrollbarHorizontal;

    public bool resetScrollbarValueOnTextChanged = true;

    /// <summary>
    /// Scrollbar size is the visible fraction of the content: 0.995 hides the bar, 0.5 keeps it
    /// shown.
    /// </summary>
    private float disableRange = 0.99f;

    // Use this for initialization
    private void Start()
    {
        if (this.text == null)
        {
            throw new NullReferenceException("text");
        }

        this.scrollRect = this.gameObject.GetComponent<ScrollRect>();
        this.scrollbarVertical = this.scrollRect.verticalScrollbar;
        this.scrollbarHorizontal = this.scrollRect.horizontalScrollbar;

        // This only warns; the component keeps running, and the null checks below skip the missing
        // bars.
        if (this.scrollbarVertical == null && this.scrollbarHorizontal == null)
        {
            Debug.LogWarning("Must have a horizontal or vertical scrollbar attached to the Scroll Rect for AutoHideUIScrollbar to work");
        }

        this.text.ValueChanged += this.Text_ValueChanged;

        this.UpdateState();
    }

    private void Text_ValueChanged(object sender, EventArgs e)
    {
        this.UpdateState();
    }

    private void UpdateState()
    {
        if (this.resetScrollbarValueOnTextChanged)
        {
            // Zeroing the anchored position returns the content to its anchor, so new text starts
            // from the beginning instead of the old scroll offset.
            this.scrollRect.content.anchoredPosition = Vector2.zero;
        }

        if (this.scrollbarVertical != null)
        {
            this.scrollbarVertical.gameObject.SetActive(this.scrollbarVertical.size < disableRange);
        }

        if (this.scrollbarHorizontal != null)
        {
            this.scrollbarHorizontal.gameObject.SetActive(this.scrollbarHorizontal.size < disableRange);
        }
    }

    /// <summary>
    /// Checking every frame catches size changes that arrive without a text event, such as later
    /// layout passes.
    /// </summary>
    private void Update()
    {
        if (this.scrollbarVertical != null)
        {
            this.scrollbarVertical.gameObject.SetActive(this.scrollbarVertical.size < disableRange);
        }

        if (this.scrollbarHorizontal != null)
        {
            this.scrollbarHorizontal.gameObject.SetActive(this.scrollbarHorizontal.size < disableRange);
        }
    }
}
