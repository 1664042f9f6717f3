/// <summary>
/// Walks an object graph by reflection, starting from one root object or from the static fields of
/// a static class. Each reachable reference-type object is recorded once, with a count of how often
/// it was reached and the types of the objects that held it. Results build up across calls until
/// Reset. The subscriber queries then pick out the delegates found and group each invocation list,
/// so a handler attached several times shows a count above one.
/// </summary>
internal class LeakDetector
{
	public LeakDetector()
	{
		this.UniqueObjects = new System.Collections.Generic.Dictionary<int, ObjectInfo>();
	}


	private System.Collections.Generic.Dictionary<int, ObjectInfo> UniqueObjects { get; set; }


	public void Reset()
	{
		this.UniqueObjects.Clear();
	}

	public ObjectInfo[] GetResult()
	{
		return System.Linq.Enumerable.ToArray(this.UniqueObjects.Values);
	}

	public void EnumerateObjectsInRange(object root)
	{
		EnumerateObjectsInRange(null, root, this.UniqueObjects);
	}

	public void EnumerateObjectsInRange(System.Type staticType)
	{
		// A static class is emitted as both abstract and sealed, so a type lacking either flag is
		// rejected.
		if(staticType.IsAbstract == false || staticType.IsSealed == false)
			throw new System.ArgumentException("staticType is not a type of Static class !");

		var fieldInfos = staticType.GetFields(System.Reflection.BindingFlags.Static
			| System.Reflection.BindingFlags.Public
			| System.Reflection.BindingFlags.NonPublic
			| System.Reflection.BindingFlags.FlattenHierarchy);
		// Each static field value becomes a root, with the static class recorded as the type that
		// held it.
		var rootObjects = GetObjectsFromFieldInfos(null, fieldInfos);

		foreach(var rootObject in rootObjects)
		{
			EnumerateObjectsInRange(staticType, rootObject, this.UniqueObjects);
		}
	}

	private void EnumerateObjectsInRange(System.Type parentType, object root, System.Collections.Generic.Dictionary<int, ObjectInfo> uniqueObjects)
	{
		if(root == null)
			return;

		// Value types are skipped, so a boxed struct is neither recorded nor walked into.
		if(root is System.ValueType)
			return;

		var type = root.GetType();

		// The identity hash is used so an overridden GetHashCode is ignored. Distinct objects
		// sharing a hash code are stored under the next free key.
		var hashCode = System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(root);

		ObjectInfo info;
		// If object X hashes to 42 and key 42 already holds another object Y, key 43 is tried, and
		// so on until the key holds X or is free. When the key is free, TryGetValue leaves info
		// null.
		while(uniqueObjects.TryGetValue(hashCode, out info) && !object.ReferenceEquals(info.Object, root))
			hashCode = unchecked(hashCode + 1);

		// An object that is already recorded is only counted again and not walked. This also stops
		// cycles from recursing forever.
		if(info != null)
		{
			info.IncreasReferencesCount();

			if(parentType != null)
				info.IncreasAssignFromType(parentType);

			return;
		}

		info = new ObjectInfo(root);
		info.IncreasReferencesCount();
		uniqueObjects.Add(hashCode, info);

		if(parentType != null)
			info.IncreasAssignFromType(parentType);

		// Arrays are walked by element rather than by field, with the array type recorded as the
		// holder.
		if(root.GetType().IsSubclassOf(typeof(System.Array)))
		{
			var array = (System.Array)root;
			foreach(var element in array)
			{
				EnumerateObjectsInRange(type, element, uniqueObjects);
			}

			return;
		}

		// Instance and static fields from every level of the class hierarchy are read, so private
		// fields of base classes are included.
		var fieldInfos = ReflectionExtensions.GetAllFields(
			root.GetType(),
			System.Reflection.BindingFlags.Instance
			| System.Reflection.BindingFlags.Static
			| System.Reflection.BindingFlags.Public
			| System.Reflection.BindingFlags.NonPublic
			| System.Reflection.BindingFlags.FlattenHierarchy);

		if(fieldInfos.Count == 0)
			return;

		var objects = GetObjectsFromFieldInfos(root, fieldInfos);
		foreach(var obj in objects)
		{
			EnumerateObjectsInRange(type, obj, uniqueObjects);
		}
	}

	private object[] GetObjectsFromFieldInfos(
		object target,
		System.Collections.Generic.IList<System.Reflection.FieldInfo> fieldInfos)
	{

		var objects = new object[fieldInfos.Count];
		for(var index = 0; index < fieldInfos.Count; ++index)
		{
			// Pointer fields are left null in the result, so the walk skips them.
			if(fieldInfos[index].FieldType.IsPointer)
				continue;

			objects[index] = fieldInfos[index].GetValue(target);
		}

		return objects;
	}

	public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<ObjectInfo, System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<System.Delegate, int>>>> GetSubscribers()
	{
		var subscribers = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<ObjectInfo, System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<System.Delegate, int>>>>();

		foreach(var info in this.UniqueObjects.Values)
		{
			var d = info.Object as System.Delegate;
			if(d == null)
				continue;

			var invocationList = d.GetInvocationList();
			// Delegates compare equal when their target and method match. Grouping the invocation
			// list therefore counts how often each handler appears, for example two entries for a
			// handler added twice.
			var targets = System.Linq.Enumerable.ToList(
				System.Linq.Enumerable.Select(
					System.Linq.Enumerable.GroupBy(invocationList, x => x),
					(System.Linq.IGrouping<System.Delegate, System.Delegate> g) => new System.Collections.Generic.KeyValuePair<System.Delegate, int>(g.Key, System.Linq.Enumerable.Count(g))));

			subscribers.Add(new System.Collections.Generic.KeyValuePair<ObjectInfo, System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<System.Delegate, int>>>(info, targets));
		}

		return subscribers;
	}

	public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<ObjectInfo, System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<System.Delegate, int>>>> GetDuplicatedSubscribers()
	{
		var result = this.GetSubscribers();

		for(var i = result.Count - 1; i >= 0; --i)
		{
			var targets = result[i].Value;
			// Entries counted once are dropped, and an object left with no repeated handler is
			// removed altogether.
			targets.RemoveAll(x => x.Value <= 1);
			if(targets.Count == 0)
			{
				result.RemoveAt(i);
			}
		}

		return result;
	}

	public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<ObjectInfo, System.Delegate>> FindSubscribers(System.Predicate<System.Collections.Generic.KeyValuePair<System.Delegate, int>> subscriberMethodPredicate)
	{
		if(subscriberMethodPredicate == null)
			throw new System.ArgumentNullException("subscriberMethodPredicate");

		var resultList = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<ObjectInfo, System.Delegate>>();

		var subscribers = this.GetSubscribers();
		for(var i = subscribers.Count - 1; i >= 0; --i)
		{
			var targets = subscribers[i].Value;
			foreach(var targetDelegate in targets)
			{
				if(subscriberMethodPredicate(targetDelegate) == true)
					resultList.Add(new System.Collections.Generic.KeyValuePair<ObjectInfo, System.Delegate>(subscribers[i].Key, targetDelegate.Key));
			}
		}

		return resultList;
	}
}
