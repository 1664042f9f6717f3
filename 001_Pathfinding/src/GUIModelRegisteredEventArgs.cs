/*
 * Carries the name and model passed to GUI model registration handlers. Both values are fixed at
 * construction.
 */
using System;

public class GUIModelRegisteredEventArgs : EventArgs {

    #region Properties

    public string Name { get; protected set; }

    public GUIModel GUIModel { get; protected set; }

    #endregion // Properties

    #region Constructors

    public GUIModelRegisteredEventArgs(string name, GUIModel model) {
        Name = name;
        GUIModel = model;
    }

    #endregion // Constructors
}
