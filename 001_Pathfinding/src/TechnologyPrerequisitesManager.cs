/*
 * Holds at most one TechnologyPrerequisites per TechnologyName, keyed by the name stored on the
 * object, and looks them up by name.
 */
using System.Collections.Generic;
using System;

public class TechnologyPrerequisitesManager
{
    public TechnologyPrerequisitesManager()
    {
        TechnologyPrerequisitesList = new Dictionary<TechnologyName,TechnologyPrerequisites>();
    }

    private Dictionary<TechnologyName, TechnologyPrerequisites> TechnologyPrerequisitesList { get; set; }

    public void Add(TechnologyPrerequisites technologyPrerequisites)
    {
        if (technologyPrerequisites == null)
        {
            throw new ArgumentNullException("technologyPrerequisites");
        }

        // Dictionary.Add throws ArgumentException on a duplicate key; it is rethrown as
        // GameException naming the technology.
        try
        {
            TechnologyPrerequisitesList.Add(technologyPrerequisites.TechnologyName, technologyPrerequisites);
        }
        catch (ArgumentException)
        {
            throw new GameException("Possibly duplication of Prerequisites key: " + technologyPrerequisites.TechnologyName);
        }
    }

    public TechnologyPrerequisites GetPrerequisites(TechnologyName technologyName)
    {
        TechnologyPrerequisites prerequisites;

        // Unknown names give null rather than an exception.
        if (!TechnologyPrerequisitesList.TryGetValue(technologyName, out prerequisites))
        {
            return null;
        }
        
        return prerequisites;
    }
}
