/// <summary>
/// Spell orders menu
/// </summary>
public class SpellOrdersMenuModel : OrdersMenuModel
{
    #region Constuctors and destructors

    public SpellOrdersMenuModel(ISpell spell)
    {
        string _spellName;
        // Falls back to a fixed placeholder caption when the spell's technology has no
        // translation.
        if (!GameRoot.Instance.TechnologyNameTranslator.TryGetTranslation(spell.TechnologyName, out _spellName))
        {
            _spellName = "-undefined-";
        }

        // Cancel
        CancelGUIModel _cancelGUIModel = new CancelGUIModel();

        // Caption
        CaptionOrdersMenuItem _captionTransformName = new CaptionOrdersMenuItem(_spellName);
        // The caption is added before cancel.
        Add(_captionTransformName);
        
        Add(new OrdersMenuModelItem(OrdersMenuGUIModels.OrdersMenuCancel, _cancelGUIModel));
    }
    #endregion
}
