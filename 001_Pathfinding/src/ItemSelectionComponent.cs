/*
 * Carousel selector over the items array. The previous and next buttons move CurrentItemIndex, and
 * UpdateDisplay clamps it and moves the neighbouring item transforms into three slots. The value
 * is the current item's string, or null when that item is disabled.
 */
using System;
using UnityEngine;

public class ItemSelectionComponent : ISimpleValueComponent
{
    [Serializable]
    public class ItemData
    {
        public Transform item;
        public string value;
		public IItemSelectionItemEnabledComponent enabled;

		/// <summary>
		/// An item with no enabled component counts as enabled.
		/// </summary>
		public bool IsEnabled()
		{
			return this.enabled == null || this.enabled.ItemEnabled;
		}
    }

    public ItemData[] items;

	public GameObject disabledObjectsPrefab;
    public SimpleButtonComponent previousButton;
    public SimpleButtonComponent nextButton;
    public Transform previousItemPosition;
    public Transform currentItemPosition;
    public Transform nextItemPosition;

    private int CurrentItemIndex
    {
        get;
        set;
    }

    private GameObject[] CreatedDisplayObjects
    {
        get;
        set;
    }

    private void Awake()
    {
        if (this.previousButton == null)
            throw new NullReferenceException("previousButton");
        if (this.nextButton == null)
            throw new NullReferenceException("nextButton");
        if (this.previousItemPosition == null)
            throw new NullReferenceException("previousItemPosition");
        if (this.currentItemPosition == null)
            throw new NullReferenceException("currentItemPosition");
        if (this.nextItemPosition == null)
            throw new NullReferenceException("nextItemPosition");

        this.CreatedDisplayObjects = new GameObject[3];
    }

    private void Start()
    {
		// Each disabled item that has a transform gets a copy of disabledObjectsPrefab as a child
		// at its origin.
		if ( this.disabledObjectsPrefab != null )
		{
			ItemData[] items = this.items;
			int itemsLength = items.Length;

			for ( int i = 0; i < itemsLength; i++ )
			{
				ItemData item = items[ i ];

				if ( item.item == null )
					continue;

				if ( item.IsEnabled() )
					continue;

				GameObject prefab = UnityEngine.Object.Instantiate( this.disabledObjectsPrefab ) as GameObject;
				prefab.transform.parent = item.item.transform;
				prefab.transform.localPosition = Vector3.zero;
				prefab.transform.localRotation = Quaternion.identity;
			}
		}

        this.previousButton.Clicked += this.PreviousButton_Clicked;
        this.nextButton.Clicked += this.NextButton_Clicked;

        this.UpdateDisplay( );
    }

    protected override object OnGetValue( )
    {
	    if ( this.items.Length == 0 )
	        return null;

	    // A disabled item still shows and can be browsed to, but it gives no value.
	    if ( !this.items[ this.CurrentItemIndex ].IsEnabled() )
	    {
		    return null;
	    }
	    
	    var result = this.items[ this.CurrentItemIndex ].value;

        return result;
    }

    protected override void OnSetValue( object value )
    {
        // When value is not found (-1), the index stays unchanged and only the display refreshes.
        int index = this.items.FindIndex( value );

        if ( index != -1 )
            this.CurrentItemIndex = index;

        this.UpdateDisplay( );
    }

    private void PreviousButton_Clicked( object sender, EventArgs args )
    {	
        // The index can reach -1 or Length; UpdateDisplay clamps it back into range.
        this.CurrentItemIndex--;
        this.UpdateDisplay( );
    }

    private void NextButton_Clicked( object sender, EventArgs args )
    {	
        this.CurrentItemIndex++;
        this.UpdateDisplay( );
    }

    private void UpdateDisplay( )
    {
        // With an empty array, Clamp(0, 0, -1) gives -1. The loop then runs zero times and both
        // buttons are disabled.
        this.CurrentItemIndex = Mathf.Clamp( this.CurrentItemIndex, 0, this.items.Length - 1 );

        for ( int i = 0; i < this.items.Length; i++ )
        {
			Transform target = this.items[ i ].item;

			if ( target == null )
				continue;
	
            // For example, with the current index at 2, item 1 gets delta 1 and goes to the
            // previous slot, and item 3 gets -1 and goes to the next slot.
            int deltaIndex = this.CurrentItemIndex - i;
	
            if ( deltaIndex == 1 )
            {
                target.transform.parent = this.previousItemPosition;
            }
            if ( deltaIndex == 0 )
            {
                target.transform.parent = this.currentItemPosition;
            }
            if ( deltaIndex == -1 )
            {
                target.transform.parent = this.nextItemPosition;
            }

            // Items within one step are shown and reset to their slot's origin at unit scale; all
            // the others are hidden.
            if ( Mathf.Abs( deltaIndex ) <= 1 )
            {
                target.gameObject.SetActive( true );
                target.transform.localPosition = Vector3.zero;
                target.transform.localRotation = Quaternion.identity;
                target.transform.localScale = Vector3.one;
            }
            else
            {
                target.gameObject.SetActive( false );
            }
        }

        this.previousButton.IsButtonEnabled.Value = this.CurrentItemIndex > 0;
        this.nextButton.IsButtonEnabled.Value = this.CurrentItemIndex < this.items.Length - 1;
    }
}
