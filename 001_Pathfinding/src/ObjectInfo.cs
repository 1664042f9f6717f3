/// <summary>
/// Per-object record filled by LeakDetector: the object, its type name, how many times it was
/// reached, and how many times each holder type reached it.
/// </summary>
public class ObjectInfo
{
	public ObjectInfo(object obj)
	{
		this.AssignCountFromType = new System.Collections.Generic.Dictionary<System.Type, int>();
		this.Object = obj;
		this.TypeName = obj.GetType().Name;
	}

	public object Object { get; set; }

	public int ReferencesCount { get; protected set; }

	public string TypeName { get; protected set; }

	public System.Collections.Generic.Dictionary<System.Type, int> AssignCountFromType { get; set; }

	public void IncreasReferencesCount()
	{
		++this.ReferencesCount;
	}

	/// <summary>
	/// Two calls with the same type leave its count at 2: the first adds 1, the second increments
	/// it.
	/// </summary>
	public void IncreasAssignFromType(System.Type type)
	{
		var counter = default(int);
		if((this.AssignCountFromType.TryGetValue(type, out counter)) == false)
		{
			this.AssignCountFromType.Add(type, 1);

			return;
		}

		this.AssignCountFromType[type] = counter + 1;
	}
}
