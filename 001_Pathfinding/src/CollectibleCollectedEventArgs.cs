/*
 * Event data carrying the collectible object that a collector accepted.
 */
using System;

public class CollectibleCollectedEventArgs : EventArgs
{
	public CollectibleCollectedEventArgs(ICollectibleObject collectible)
	{
		Collectible = collectible;
	}

	public ICollectibleObject Collectible { get; protected set; }
}
