/*
 * Passes position reads and availability straight through to BasePosition. It always reports
 * itself read-only, so writes are stopped in the base setter.
 */
using UnityEngine;
using System;

public class Vector3Notifications : BaseVector3
{
	public Vector3Notifications( IVector3 basePosition, ShowHideNotificationObject[] notificationObjectsCollection, ShowHideNotificationObject currentNotificationObject )
	{
		throw new NotImplementedException( "THIS IS NOT IMPLEMENTED AND PROBABBLY NEVER WILL" );
	}

	IVector3 BasePosition { get; set; }
    ShowHideNotificationObject[] NotificationObjectsCollection { get; set; }
    ShowHideNotificationObject CurrentNotificationObject { get; set; }

    protected override bool OnIsAvailable()
	{
		return BasePosition.IsAvailable;
	}


    protected override bool OnIsReadOnly()
	{
		return true;
	}


    protected override Vector3 OnGetVector3()
	{
		return BasePosition.Vector3;
	}


    protected override void OnSetVector3( Vector3 val )
	{
		throw new NotImplementedException();
    }
}
