/*
 * Holder components that each expose one spell-target interface on a game object; spells reach
 * them with FindComponentUp from a collider and call through the property. None of the properties
 * is set here. Spells such as haste, slow and growth call the interface without a null check, so
 * it has to be assigned before the object can be hit.
 */
using UnityEngine;

public class BlastSpellTargetComponent : MonoBehaviour
{
    public IBlastSpellTarget BlastSpellTarget { get; set; }
}

public class BlindSpellTargetComponent : MonoBehaviour
{
    public IBlindSpellTarget BlindSpellTarget { get; set; }
}

public class BurnSpellTargetComponent : MonoBehaviour
{
    public IBurnSpellTarget BurnSpellTarget { get; set; }
}

public class DegenerateTargetComponent : MonoBehaviour
{
    public IDegenerateTarget DegenerateTarget { get; set; }
}

public class DezintegrateSpellTargetComponent : MonoBehaviour
{
    public IDezintegrateSpellTarget DezintegrateTarget { get; set; }
}

public class GrowthSpellTargetComponent : MonoBehaviour
{
    public IGrowthSpellTarget GrowthSpellTarget { get; set; }
}

public class HasteSpellTargetComponent : MonoBehaviour
{
    public IHasteSpellTarget HasteSpellTarget { get; set; }
}

public class ReplenishSpellTargetComponent : MonoBehaviour
{
    public IReplenishSpellTarget ReplenishSpellTarget { get; set; }
}

public class SlowSpellTargetComponent : MonoBehaviour
{
    public ISlowSpellTarget SlowSpellTarget { get; set; }
}
