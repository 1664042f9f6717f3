 /// <summary>
 /// Asks for the cover state of the spell GUI element identified by a SpellsGUIModels value to be
 /// set to the given bool. Both values are fixed after construction.
 /// </summary>
 public class SetSpellCoverStateMessage 
 {
     #region Properties

     #region SpellGUIModel
     public SpellsGUIModels SpellGUIModel { get; protected set; }
     #endregion SpellGUIModel

     #region CoverState
     public bool CoverState { get; protected set; }
     #endregion CoverState

     #endregion Properties

     #region Constructors

     #region SetSpellCoverStateMessage
     public SetSpellCoverStateMessage(SpellsGUIModels spellGUIModel, bool coverState)
     {
         SpellGUIModel = spellGUIModel;
         CoverState = coverState;
     }
     #endregion SetSpellCoverStateMessage

     #endregion Constructors

}
