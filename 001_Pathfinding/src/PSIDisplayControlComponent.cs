/*
 * Displays PSI as a row of indicator objects built from three layers. The first N configured
 * indicators are active for the model's integer value. A masked clone of each slot is active at or
 * beyond the PSI maximum. A usage clone is active for the first slots covering the PSI cost
 * broadcast on SetCurrentPSIUssage. Start creates one masked clone and one usage clone per
 * configured indicator, under the same transform parent and control parent. A change to the model
 * value or to the PSI manager's maximum refreshes the value and masked layers, and the broadcast
 * message refreshes the usage layer.
 */
using UnityEngine;

public class PSIDisplayControlComponent : BaseGUIModelBasedControlComponent {

	public GameObject maskedPSIIndicatorPrefab;
	public GameObject ussagePSIIndicatorPrefab;
	/// <summary>
	/// Slots in display order; index i of the masked and usage arrays belongs to slot i.
	/// </summary>
	public GameObject[] displayIndicators;

	private GameObject[] displayMaskedIndicators;
	private GameObject[] displayUssageIndicators;

	/// <summary>
	/// Offset added to each usage clone's world position; the default moves it 0.1 units along
	/// negative z.
	/// </summary>
	public Vector3 ussageIndicatorsShift = Vector3.forward * -0.1f;
	
	private IValueBinding< int > ValueBinding { get; set; }

	protected override void OnAwake() {
		base.OnAwake();
		
        // GUIModel is dereferenced in Awake, so the model must already be registered at that
        // point.
        this.ValueBinding = GUIModel.GetBinding< IValueBinding< int > >();
		if( this.ValueBinding == null ) {
			throw new System.NullReferenceException( "IValueBinding<int>" );
		}
		
		this.ValueBinding.ValueChanged += ValueBinding_ValueChanged;

		Messenger.AddListener< SetValueMessage< int > >( MessangerMessage.SetCurrentPSIUssage, ShowPSIUssage );
	}
	
	protected override void OnStart() {
		base.OnStart();

		if( maskedPSIIndicatorPrefab == null ) {
			throw new System.NullReferenceException( "maskedPSIIndicatorPrefab" );
		}
		
		if( ussagePSIIndicatorPrefab == null ) {
			throw new System.NullReferenceException( "ussagePSIIndicatorPrefab" );
		}
		
		this.displayMaskedIndicators = new GameObject[ this.displayIndicators.Length ];
		this.displayUssageIndicators = new GameObject[ this.displayIndicators.Length ];

		for( int i = 0; i < this.displayIndicators.Length; i++ ) {

			GameObject displayIndicator = this.displayIndicators[ i ];
			ControlComponent displayIndicatorControl = ObjectUtils.SafeGetComponent< ControlComponent >( displayIndicator );
			
			//MASKED INDICATOR
			GameObject maskedIndicator = Instantiate( this.maskedPSIIndicatorPrefab, displayIndicator.transform.position, displayIndicator.transform.rotation ) as GameObject;
			// Sharing the slot's transform parent keeps the clone in the same hierarchy as the
			// slot.
			maskedIndicator.transform.parent = displayIndicator.transform.parent;
			this.displayMaskedIndicators[i] = maskedIndicator;
			
			ControlComponent maskedIndicatorControl = ObjectUtils.AddOrRetriveComponent< ControlComponent >( maskedIndicator );
			// Copies the slot's layout position and registers the clone with the slot's parent
			// control, so the layout treats the clone like the slot.
			maskedIndicatorControl.RelativePosition = displayIndicatorControl.RelativePosition;
			displayIndicatorControl.Parent.AddChild( (ControlComponent)maskedIndicatorControl );
		

			//USSAGE INDICATOR
			GameObject ussageIndicator = Instantiate( this.ussagePSIIndicatorPrefab, displayIndicator.transform.position + ussageIndicatorsShift, displayIndicator.transform.rotation ) as GameObject;
			ussageIndicator.transform.parent = displayIndicator.transform.parent;
			this.displayUssageIndicators[i] = ussageIndicator;
			
			ControlComponent ussageIndicatorControl = ObjectUtils.AddOrRetriveComponent< ControlComponent >( ussageIndicator );
			ussageIndicatorControl.RelativePosition = displayIndicatorControl.RelativePosition;
			displayIndicatorControl.Parent.AddChild( (ControlComponent)ussageIndicatorControl );

		}

		GameRoot.Instance.ResourcesManager.PSIManager.MaxAmmount.ValueChanged += PSIMaxAmmount_ValueChanged;

		UpdateDisplay();
		// Starts with no usage shown until a hover broadcasts a cost.
		UpdateUssageIndicators( 0 );
	}

	private void PSIMaxAmmount_ValueChanged( object sender, ValueChangedEventArgs< int > args ) {
		UpdateDisplay();
	}
	
	private void ValueBinding_ValueChanged( object sender, ValueChangedEventArgs< int > args ) {
		UpdateDisplay();
	}
	
	private void UpdateDisplay() {
		int amount = this.ValueBinding.Value; 

		// Example: a value of 3 with 5 slots activates slots 0 to 2; a value above 5 activates all
		// five.
		int displayAmountOfIndicators = Mathf.Min( amount, this.displayIndicators.Length );

		for( int i = 0; i < this.displayIndicators.Length; i++ ) {
			if( this.displayIndicators[i] == null ) {
				continue;
			}
			
			if( i < displayAmountOfIndicators ) {
				this.displayIndicators[i].SetActive( true );
			} else {
				this.displayIndicators[i].SetActive( false );
			}
		}

		int maxAmount = GameRoot.Instance.ResourcesManager.PSIManager.MaxAmmount.Value;			
		for( int i = 0; i < this.displayMaskedIndicators.Length; i++ ) {
			if( this.displayMaskedIndicators[i] == null ) {
				continue;
			}
			
			// Masked clones cover slots at or above the maximum: with a maximum of 3 and 5 slots,
			// slots 3 and 4 are masked.
			if( i < maxAmount ) {
				this.displayMaskedIndicators[i].SetActive( false );
			} else {
				this.displayMaskedIndicators[i].SetActive( true );
			}
		}
	}

	private void ShowPSIUssage( SetValueMessage< int > message ) {
		UpdateUssageIndicators( message.Value );
	}
	
	private void UpdateUssageIndicators( int ussage ) {
		
		int maxAmount = GameRoot.Instance.ResourcesManager.PSIManager.MaxAmmount.Value;
		
		// Example: a cost of 2 activates usage clones 0 and 1; a cost of 0 hides them all.
		int displayAmountOfIndicators = Mathf.Min( this.displayUssageIndicators.Length, ussage );
			
		for( int i = 0; i < this.displayUssageIndicators.Length; i++ ) {
			if( this.displayUssageIndicators[i] == null ) {
				continue;
			}

			if( i < displayAmountOfIndicators ) {
				this.displayUssageIndicators[i].SetActive( true );
			} else {
				this.displayUssageIndicators[i].SetActive( false );
			}
		}			
	}
}
