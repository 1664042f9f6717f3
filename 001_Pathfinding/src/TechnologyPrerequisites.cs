/*
 * Prerequisites tagged with a TechnologyName, which TechnologyPrerequisitesManager uses as its
 * dictionary key.
 */
using UnityEngine;

public class TechnologyPrerequisites : Prerequisites
{
    public TechnologyPrerequisites(
            TechnologyName technologyName,
            ICondition[] conditions)
        : base(conditions)
    {
        TechnologyName = technologyName;
    }

    public TechnologyName TechnologyName { get; set; }
}
