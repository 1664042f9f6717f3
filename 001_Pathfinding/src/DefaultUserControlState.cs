/*
 * Reuses ObjectSelectingUserControlState's behaviour unchanged and adds only a parameterless
 * constructor.
 */
using UnityEngine;

public class DefaultUserControlState : ObjectSelectingUserControlState
{
	public DefaultUserControlState()
	{
	}
}
