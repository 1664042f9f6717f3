/// <summary>
/// Holds the transporter cargo, null at start, and raises TransporterCargoChanged when a different
/// object is assigned. == on the interface type compares references, so an equal but distinct cargo
/// still counts as a change.
/// </summary>
public class TransporterCargoBinding : ITransporterCargoBinding
{
	private ITransporterCargo transporterCargo;

	public TransporterCargoBinding()
	{
		// NO OP
	}

	#region ITransporterCargoBinding
	public event System.EventHandler<ValueChangedEventArgs<ITransporterCargo>> TransporterCargoChanged;

	public ITransporterCargo TransporterCargo
	{
		get
		{
			return transporterCargo;
		}
		set
		{
			if(value == transporterCargo)
			{
				return;
			}

			transporterCargo = value;
			if(TransporterCargoChanged != null)
			{
				TransporterCargoChanged(this, new ValueChangedEventArgs<ITransporterCargo>(transporterCargo));
			}
		}
	}
	#endregion
}
