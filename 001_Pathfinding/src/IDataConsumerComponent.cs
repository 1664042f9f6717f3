/*
 * Abstract component base whose subclasses take an object and return an object from ConsumeData.
 */
using UnityEngine;

public abstract class IDataConsumerComponent : MonoBehaviour {
	public abstract object ConsumeData(object data);
}
