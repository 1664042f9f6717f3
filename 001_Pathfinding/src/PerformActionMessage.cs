/*
 * Data-free message: the instance carries nothing, so its type alone tells receivers what to do.
 */
using UnityEngine;
  public class PerformActionMessage  {
    #region Fields


    #endregion Fields


    #region Constructors
    public PerformActionMessage()
        {
        }

    #endregion Constructors


    #region Properties


    #endregion Properties


    #region Methods


    #endregion Methods
}
