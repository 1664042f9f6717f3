 /// <summary>
 /// Asks for the cover state of the structure GUI element identified by a StructuresGUIModels value
 /// to be set to the given bool. Both values are fixed after construction by outside code.
 /// </summary>
 public class SetStructureCoverStateMessage  {

     #region Properties

     #region StructureGUIModel
     public StructuresGUIModels StructureGUIModel { get; protected set; }
     #endregion StructureGUIModel

     #region CoverState
     public bool CoverState { get; protected set; }
     #endregion CoverState

     #endregion Properties

     #region Constructors

     #region SetStructureCoverStateMessage
     public SetStructureCoverStateMessage(StructuresGUIModels structureGUIModel, bool coverState)
     {
         StructureGUIModel = structureGUIModel;
         CoverState = coverState;
     }
     #endregion SetStructureCoverStateMessage

     #endregion Constructors

}
