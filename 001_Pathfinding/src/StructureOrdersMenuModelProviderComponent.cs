using UnityEngine;

/// <summary>
/// Put on a structure's prefab: hands the orders menu of the structure placed with it to the
/// selection, as the characters' providers do for theirs.
/// </summary>
public class StructureOrdersMenuModelProviderComponent : OrdersMenuModelProviderComponent
{
    protected override void OnStart()
    {
        base.OnStart();
        this.OrdersMenuModelProvider = this.gameObject.SafeGetComponent<StructureComponent>().Structure.OrdersMenuModelProvider;
    }
}
