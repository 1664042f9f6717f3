/*
 * Upgrade button for one structure. After the base class pays the technology's costs, it raises
 * the structure's level by one.
 */
using System;

/// <summary>
/// Build button orders menu item
/// </summary>
public class StructureUpgradeButtonOrdersMenuItem : AutoPayButtonOrdersMenuItem
{
    #region Constructors and destructors

    public StructureUpgradeButtonOrdersMenuItem(
        IStructure structure, TechnologyPrerequisites technologyPrerequisites) : 
        base(OrdersMenuGUIModels.OrdersMenuUpgade, technologyPrerequisites)
    {
        // Checked after the base constructor has already run.
        if (structure == null)
        {
            throw new System.ArgumentNullException("structure");
        }

        Structure = structure;
    }
    #endregion

    #region Private properties

    private IStructure Structure { get; set; }

    #endregion

    #region Overriden methods

    protected override void OnPayCost()
    {
        base.OnPayCost();
        // The level rises only after every cost is paid, for example from level 2 to 3.
        Structure.Level++;
    }
    #endregion
}
