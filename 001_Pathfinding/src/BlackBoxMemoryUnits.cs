/*
 * Memory units that expire over time. LifetimeBasedBlackBoxMemoryUnit keeps one object.
 * LifetimeListBlackBoxMemoryUnit keeps many, each wrapped in a LifetimeObjectPair with its own
 * countdown. Both return false from Update once their contents expire, which lets BlackBoxMemory
 * drop them. Objects implementing IDestroyed count as expired as soon as they report being
 * destroyed. The Unreachable classes only fix the element type and forward their constructors.
 */
using System.Collections.Generic;

public class LifetimeBasedBlackBoxMemoryUnit<T> : IBlackBoxMemoryUnit
{
	public LifetimeBasedBlackBoxMemoryUnit(float lifetime, T objectToMemorize)
	{
		BaseLifetime = Lifetime = lifetime;
		MemorizedObject = objectToMemorize;
	}

	public float BaseLifetime
	{
		get;
		set;
	}

	public float Lifetime
	{
		get;
		set;
	}

	public T MemorizedObject
	{
		get;
		set;
	}

	/// <summary>
	/// Counts down by dTime and expires only when Lifetime drops below zero: with lifetime 1 and
	/// steps of 0.5 it survives two updates at exactly 0 and expires on the third.
	/// </summary>
	public bool Update(float dTime)
	{
		Lifetime -= dTime;
		if (Lifetime < 0)
			return false;

		IDestroyed destr = MemorizedObject as IDestroyed;
		if (destr != null && destr.IsDestroyed)
			return false;
		return true;
	}

	public void ResetTime()
	{
		Lifetime = BaseLifetime;
	}
}

public class LifetimeObjectPair<T>
{
	public LifetimeObjectPair(float lifetime, T obj)
	{
		Object = obj;
		Lifetime = BaseLifetime = lifetime;
	}

	public T Object
	{
		get;
		set;
	}

	public float Lifetime
	{
		get;
		set;
	}

	public float BaseLifetime
	{
		get;
		set;
	}

	/// <summary>
	/// Same countdown rule as the single-object unit; a destroyed object also ends the pair even
	/// with time left.
	/// </summary>
	public bool Update(float dTime)
	{
		Lifetime -= dTime;
		if (Lifetime < 0)
			return false;
		return !IsDestroyed();
	}

	public bool IsDestroyed()
	{
		IDestroyed destr = Object as IDestroyed;
		if (destr != null)
			return destr.IsDestroyed;
		return false;
	}

	public void ResetTime()
	{
		Lifetime = BaseLifetime;
	}
}

public class LifetimeListBlackBoxMemoryUnit<T> : IBlackBoxMemoryUnit
{
	/// <summary>
	/// With the default lifetime of 0, each item added later expires on the first Update with a
	/// positive dTime, while the list unit itself never reports expiry.
	/// </summary>
	public LifetimeListBlackBoxMemoryUnit()
		: this(0.0f, false)
	{	
	}

	public LifetimeListBlackBoxMemoryUnit(float lifetime, bool destroyWhenEmpty)
	{
		BaseLifetime = lifetime;
		MemorizedObjects = new List<LifetimeObjectPair<T>>();
		DestroyWhenEmpty = destroyWhenEmpty;
	}

	public bool DestroyWhenEmpty
	{
		get;
		set;
	}

	public float BaseLifetime
	{
		get;
		set;
	}

	List<LifetimeObjectPair<T>> MemorizedObjects
	{
		get;
		set;
	}

	/// <summary>
	/// Matches with Equals on the stored object. An item already present keeps its remaining
	/// lifetime and its existing pair is returned, so no duplicates are stored.
	/// </summary>
	public LifetimeObjectPair<T> AddUnique(T item)
	{
		LifetimeObjectPair<T> retPair = MemorizedObjects.Find(obj => obj.Object.Equals(item));
		if (retPair != null)
			return retPair;

		retPair = new LifetimeObjectPair<T>(BaseLifetime, item);
		MemorizedObjects.Add(retPair);
		return retPair;
	}

	/// <summary>
	/// Also restarts the countdown of an existing pair; a newly created pair already starts at
	/// BaseLifetime, so resetting it changes nothing.
	/// </summary>
	public LifetimeObjectPair<T> AddUnique(T item, bool resetTimeIfAlreadyContained)
	{
		LifetimeObjectPair<T> retPair = AddUnique(item);
		if (resetTimeIfAlreadyContained)
			retPair.ResetTime();
		return retPair;
	}

	public void AddUniqueRange(IEnumerable<T> items, bool resetTimeIfAlreadyContained)
	{
		foreach (var item in items)
			AddUnique(item, resetTimeIfAlreadyContained);
	}

	public void Remove(T item)
	{
		MemorizedObjects.RemoveAll(x => x.Object.Equals(item));
	}

	/// <summary>
	/// Iterates backwards so removals keep unvisited indices stable. Returning false when
	/// DestroyWhenEmpty is set and nothing is left tells BlackBoxMemory.Update to remove this whole
	/// unit.
	/// </summary>
	public bool Update(float dTime)
	{
		for (int i = MemorizedObjects.Count - 1; i >= 0; --i)
		{
			LifetimeObjectPair<T> ent = MemorizedObjects[i];
			if (ent.Update(dTime) == false)
				MemorizedObjects.RemoveAt(i);
		}

		if (DestroyWhenEmpty && MemorizedObjects.Count == 0)
			return false;
		return true;
	}

	public List<T> ToList()
	{
		// Skips destroyed objects that Update has not yet removed, so the result can be shorter
		// than the stored count.
		List<T> retList = new List<T>(MemorizedObjects.Count);
		for (int i = 0; i < MemorizedObjects.Count; ++i)
			if (MemorizedObjects[i].IsDestroyed() == false)
				retList.Add(MemorizedObjects[i].Object);
		return retList;
	}

	public List<U> ToListAs<U>(bool skipInvalidCasts) where U : class, T
	{
		List<U> retList = new List<U>(MemorizedObjects.Count);
		for (int i = 0; i < MemorizedObjects.Count; ++i)
			if (MemorizedObjects[i].IsDestroyed() == false)
			{
				U cst = MemorizedObjects[i].Object as U;
				// With skipInvalidCasts false, an object that is not a U is added as null, keeping
				// one entry per live stored object.
				if (skipInvalidCasts && cst == null)
					continue;
				retList.Add(cst);
			}
		return retList;
	}

	public bool Contains(T item)
	{
		foreach (LifetimeObjectPair<T> pair in MemorizedObjects)
		{
			T pairObj = pair.Object;
			if (pairObj.Equals(item))
				return true;
		}
		return false;
	}
}

public class UnreachableCharactersBlackBoxMemoryUnit : LifetimeListBlackBoxMemoryUnit<ICharacter>
{
	public UnreachableCharactersBlackBoxMemoryUnit()
	{
	}

	public UnreachableCharactersBlackBoxMemoryUnit(float lifetime, bool destroyWhenEmpty)
		:base(lifetime, destroyWhenEmpty)
	{
	}
}

public class UnreachableCollectibleObjectsCollectorsBlackBoxMemoryUnit
	: UnreachableStructureBlackBoxMemoryUnit<ICollectibleObjectsCollector>
{
	public UnreachableCollectibleObjectsCollectorsBlackBoxMemoryUnit()
	{
	}

	public UnreachableCollectibleObjectsCollectorsBlackBoxMemoryUnit(float lifetime, bool destroyWhenEmpty)
		: base(lifetime, destroyWhenEmpty)
	{
	}
}

public class UnreachableCollectiblesBlackBoxMemoryUnit : LifetimeListBlackBoxMemoryUnit<ICollectibleObject>
{
	public UnreachableCollectiblesBlackBoxMemoryUnit(float lifetime, bool destroyWhenEmpty)
		: base(lifetime, destroyWhenEmpty)
	{
	}
}

public class UnreachableCommandsBlackBoxMemoryUnit : UnreachableStructureBlackBoxMemoryUnit<ICommand>
{
	public UnreachableCommandsBlackBoxMemoryUnit()
	{
	}

	public UnreachableCommandsBlackBoxMemoryUnit(float lifetime, bool destroyWhenEmpty)
		: base(lifetime, destroyWhenEmpty)
	{
	}
}

public class UnreachableConstructionYardsBlackBoxMemoryUnit : UnreachableStructureBlackBoxMemoryUnit<IConstructionYard>
{
	public UnreachableConstructionYardsBlackBoxMemoryUnit()
	{
	}

	public UnreachableConstructionYardsBlackBoxMemoryUnit(float lifetime, bool destroyWhenEmpty)
		: base(lifetime, destroyWhenEmpty)
	{
	}
}

public class UnreachableExtractorsBlackBoxMemoryUnit : UnreachableStructureBlackBoxMemoryUnit<IExtractor>
{
	public UnreachableExtractorsBlackBoxMemoryUnit()
	{
	}

	public UnreachableExtractorsBlackBoxMemoryUnit(float lifetime, bool destroyWhenEmpty)
		: base(lifetime, destroyWhenEmpty)
	{
	}
}

public class UnreachableHousesBlackBoxMemoryUnit : UnreachableStructureBlackBoxMemoryUnit<IHouse>
{
	public UnreachableHousesBlackBoxMemoryUnit()
	{
	}

	public UnreachableHousesBlackBoxMemoryUnit(float lifetime, bool destroyWhenEmpty)
		: base(lifetime, destroyWhenEmpty)
	{
	}
}

public class UnreachablePSITowersBlackBoxMemoryUnit : UnreachableStructureBlackBoxMemoryUnit<PSITower>
{
	public UnreachablePSITowersBlackBoxMemoryUnit()
	{
	}

	public UnreachablePSITowersBlackBoxMemoryUnit(float lifetime, bool destroyWhenEmpty)
		: base(lifetime, destroyWhenEmpty)
	{
	}
}

/// <summary>
/// Restricts the element type to IStructure; the structure-specific subclasses above derive from
/// it.
/// </summary>
public class UnreachableStructureBlackBoxMemoryUnit<T> : LifetimeListBlackBoxMemoryUnit<T>
	where T : IStructure
{
	public UnreachableStructureBlackBoxMemoryUnit()
	{
	}

	public UnreachableStructureBlackBoxMemoryUnit(float lifetime, bool destroyWhenEmpty)
		: base(lifetime, destroyWhenEmpty)
	{
	}
}
