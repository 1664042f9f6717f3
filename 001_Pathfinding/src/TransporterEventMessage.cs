/*
 * Describes a transporter event at a spaceport, together with the cargo given as an array of
 * CharacterType values. The constructor throws ArgumentNullException, naming the argument, when
 * the spaceport, the transporter or the cargo is null. An empty cargo array is accepted.
 */
using System;

public class TransporterEventMessage  {
    #region Fields


	/// <summary>
	/// Without explicit values, Takeoff is 0 and Landng is 1.
	/// </summary>
	public enum TransporterEvent
	{
		Takeoff,
		Landng
	}

	#endregion Fields

	#region Properties

	#region TransporterEvent
    private TransporterEvent TransporterEventType {  get; set;}
	#endregion TransporterEvent

	#region Transporter
    public Transporter Transporter {  get; protected set;}
	#endregion Transporter

	#region Spaceport
    public Spaceport Spaceport {  get; protected set;}
	#endregion Spaceport

	#region Target
    public CharacterType[] Cargo {  get; protected set;}
	#endregion Target


	#endregion Properties

	#region Constructors

	#region TransporterLockedMessage
    public TransporterEventMessage(Spaceport spaceport, Transporter transporter, CharacterType[] cargo)
	{
        if (spaceport == null)
        {
            throw new ArgumentNullException("spaceport");
        }
        if(transporter == null)
        {
            throw new ArgumentNullException("transporter");
        }
        if(cargo == null)
        {
            throw new ArgumentNullException("cargo");
        }
        Spaceport = spaceport;
        Transporter = transporter;
        // Only the array reference is stored, so later changes the sender makes to the array show
        // through this property.
        Cargo = cargo;
	}
	#endregion TransporterLockedMessage

	#endregion Constructors

}
