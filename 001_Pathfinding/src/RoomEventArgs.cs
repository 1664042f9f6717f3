/*
 * Carries a room index and a character as event data, both set by the constructor.
 */
using System;

public class RoomEventArgs : EventArgs {

	public RoomEventArgs (int roomIndex, ICharacter character)
	{
		RoomIndex = roomIndex;
		Character = character;
	}
	
	public int RoomIndex { get;	protected set;}
	public ICharacter Character { get; protected set;}
}
