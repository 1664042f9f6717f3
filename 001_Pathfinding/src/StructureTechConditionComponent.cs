/*
 * On the first request, builds one StructureTechCondition per configured entry and caches the
 * result. Edits to `structureConditions` after that first call are not reflected.
 */
using System;

public class StructureTechConditionComponent : IConditionsCollectionComponent {

    public StructureTechCondition.StructureCondition[] structureConditions;

    #region IConditionsCollectionComponent implementation

    private StructureTechCondition[] Conditions { get; set; }

    protected override ICondition[] OnGetConditions() {
        if(Conditions == null) {
            Conditions = structureConditions.Convert<StructureTechCondition.StructureCondition, StructureTechCondition>(x => {
                return new StructureTechCondition(x);
            });
        }
        return Conditions;
    }

    #endregion
}
