using UnityEngine;

public class SerializeLevelDataOnKeyPressedComponent : MonoBehaviour
{

	/// <summary>
	/// Key that triggers level serialization; defaults to Tab.
	/// </summary>
	public KeyCode key = KeyCode.Tab;
}
