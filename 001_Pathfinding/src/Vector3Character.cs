/*
 * Reads a character's position or body center, chosen by PositionFromBodyCenter. It is available
 * only while the character exists, is not destroyed and is enabled. Because it is always
 * read-only, writes fail in the base setter and OnSetVector3 is not reached.
 */
using UnityEngine;

public class Vector3Character : BaseVector3
{
	public Vector3Character( ICharacter character ) : this( character, false ) {}

	public Vector3Character( ICharacter character, bool positionFromBodyCenter )
	{
		Character = character;
		PositionFromBodyCenter = positionFromBodyCenter;
	}


	public bool PositionFromBodyCenter { get; set; }

	public ICharacter Character { get; set; }
	

	protected override Vector3 OnGetVector3()
	{
		return PositionFromBodyCenter ? Character.BodyCenter : Character.Position;
	}


	protected override void OnSetVector3( Vector3 val )
	{
		throw new GameException( "Should not be here,agent position is read only!" );
	}


	protected override bool OnIsAvailable()
	{
		return Character != null && !Character.IsDestroyed && Character.Enabled;
	}


	protected override bool OnIsReadOnly()
	{
		return true;
	}
}
