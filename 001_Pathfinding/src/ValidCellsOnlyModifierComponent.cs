/*
 * Wraps ValidCellsOnlyModifier as a component path modifier and passes every path straight to it;
 * it accepts any modifier data and outputs a vector path.
 */
using Pathfinding;

using UnityEngine;

[System.Serializable]
[AddComponentMenu("Pathfinding/Modifiers/ValidCellsOnly")]
public class ValidCellsOnlyModifierComponent : MonoModifier
{
	private IPathModifier modifier = new ValidCellsOnlyModifier();

	public override void Apply(Path p, ModifierData source)
	{
		modifier.Apply(p, source);
	}

	public override ModifierData input { get { return ModifierData.All; } }
	public override ModifierData output { get { return ModifierData.VectorPath; } }
}
