/*
 * Stores memory units under identifier keys in two parallel lists, where index i of the key list
 * belongs to index i of the unit list. Add rejects a key that is already present. Lookups scan
 * linearly with ==. Update ticks every unit and drops each one whose own Update returns false.
 */
using System.Collections.Generic;

public class BlackBoxMemory
{
	List<BlackBoxMemoryUnitIdentifier> memoryUnitsKeys =
		new List<BlackBoxMemoryUnitIdentifier>();
	List<IBlackBoxMemoryUnit> memoryUnits = new List<IBlackBoxMemoryUnit>();

	public BlackBoxMemory()
	{	
	}

	public bool TryRetrive<T>(BlackBoxMemoryUnitIdentifier key, out T memoryUnit)
		where T : class, IBlackBoxMemoryUnit
	{
		IBlackBoxMemoryUnit m = null;
		bool ankka = TryRetrive(key, out m);

		memoryUnit = m as T;
		if (ankka == false)
			return false;

		// Reached only when the key exists but the stored unit is not a T; a missing key returns
		// false with memoryUnit null instead of throwing.
		if (memoryUnit == null)
			throw new GameException(string.Format(
				"Stored IBlackBoxMemoryUnit for key '{0}' is of different type than requested " +
				"Stored: {1} Requested: {2}", key, m.GetType(), typeof(T)));

		return true;
	}

	public bool TryRetrive(BlackBoxMemoryUnitIdentifier key, out IBlackBoxMemoryUnit memoryUnit)
	{
		for (int i = 0; i < memoryUnitsKeys.Count; ++i)
			if (memoryUnitsKeys[i] == key)
			{
				memoryUnit = memoryUnits[i];
				return true;
			}

		memoryUnit = null;
		return false;
	}

	public void Add(BlackBoxMemoryUnitIdentifier key, IBlackBoxMemoryUnit memoryUnit)
	{
		IBlackBoxMemoryUnit baka = null;
		if (TryRetrive(key, out baka))
			throw new GameException(string.Format("Specified key '{0}' already contained!", key));
		memoryUnitsKeys.Add(key);
		memoryUnits.Add(memoryUnit);
	}

	public void Remove(BlackBoxMemoryUnitIdentifier key)
	{
		for (int i = memoryUnitsKeys.Count - 1; i >= 0; i--)
			if (memoryUnitsKeys[i] == key)
			{
				memoryUnitsKeys.RemoveAt(i);
				memoryUnits.RemoveAt(i);
				break;
			}
	}

	void RemoveAt(int index)
	{
		memoryUnitsKeys.RemoveAt(index);
		memoryUnits.RemoveAt(index);
	}

	public void Update(float dTime)
	{
		// Walks backwards so RemoveAt never shifts an unvisited unit into the current index.
		for (int i = memoryUnits.Count - 1; i >= 0; i--)
		{
			if (memoryUnits[i].Update(dTime) == false)
				RemoveAt(i);
		}
	}
}
