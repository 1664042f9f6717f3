/*
 * Integer spinner control: the two buttons step the value through SetValue, and OnSetValue clamps
 * it to minValue..maxValue and refreshes the text and button states. It must receive boxed ints,
 * because OnSetValue unboxes the value directly.
 */
using System;
using UnityEngine;
	
public class IntNumberUnityEventsControlComponent :ISimpleValueComponent
{ 
	public int step = 1;
	public int maxValue = 10;
	public int minValue = 0;
	public int initialValue;
	
    public SimpleButtonComponent decreaseButton;
    public SimpleButtonComponent increaseButton;
	public SimpleTextComponent textComponent;

	private int CurrentValue
	{
		get;
		set;
	}
		
	private void Awake()
	{
        if (this.decreaseButton == null)
            throw new NullReferenceException("previousButton");
        if (this.increaseButton == null)
            throw new NullReferenceException("nextButton");
		if (this.textComponent == null)
			throw new NullReferenceException( "textComponent" );
	}

    private void Start()
	{
		// CurrentValue starts at 0, so an initialValue of 0 equals the current value and SetValue
		// returns early without calling OnSetValue. The explicit UpdateDisplay call below covers
		// that case.
		this.SetValue( this.initialValue );

		this.decreaseButton.Clicked += this.DecreaseButton_Clicked;
		this.increaseButton.Clicked += this.IncreaseButton_Clicked;
		this.UpdateDisplay( );
	}

	protected override object OnGetValue( )
	{
		int result = this.CurrentValue;

		return result;
	}

	protected override void OnSetValue( object value )
	{
		// For example, with max 10, a value of 12 becomes 10. ValueChanged still fires if the
		// value was already 10, because SetValue compared 12 with 10.
		int valueInt = ( int ) value;

		if ( valueInt > this.maxValue )
			valueInt = this.maxValue;

		if ( valueInt < this.minValue )
			valueInt = this.minValue;

		this.CurrentValue = valueInt;
		this.UpdateDisplay( );
	}

    private void DecreaseButton_Clicked(object sender, EventArgs args)
    {
        this.SetValue(this.CurrentValue - this.step);
    }

    private void IncreaseButton_Clicked(object sender, EventArgs args)
	{
		this.SetValue( this.CurrentValue + this.step );
	}

	private void UpdateDisplay( )
	{
		// Each button is disabled at its own limit, so the value can't be stepped past minValue or
		// maxValue.
		this.decreaseButton.IsButtonEnabled.Value = this.CurrentValue > this.minValue;
		this.increaseButton.IsButtonEnabled.Value = this.CurrentValue < this.maxValue;
		
		this.textComponent.SetText( this.CurrentValue.ToString( ) );
	}
}
