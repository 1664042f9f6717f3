using System;
using UnityEngine;

/// <summary>
/// Activate game objects if there is sufficent amount of gems.
/// </summary>
public class ActivateOnGemsCountComponent : MonoBehaviour
{
    public GameObjectsActivation activateObjects = null;

    public int gemsCount = 1;

    public EqualityType equality = EqualityType.GreaterOrEqual;
    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="ActivateOnGemsCountComponent"/> is performed.
    /// </summary>
    /// <value><c>true</c> if performed; otherwise, <c>false</c>.</value>
    private bool Performed
    {
        get;
        set;
    }

    #region MonoBehaviour Members

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        // Only changes are observed, so an amount that already satisfies the comparison at Start
        // does not fire until the next change.
        GameRoot.Instance.ResourcesManager.GemsStorageManager.CurrentAmmount.ValueChanged += GemsCount_ValueChanged;
    }

    /// <summary>
    /// Gems count value changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="ValueChangedEventArgs{Int32}"/> instance containing the event data.</param>
    private void GemsCount_ValueChanged(object sender, ValueChangedEventArgs<int> e)
    {
        if (this.Performed)
        {
            return;
        }

        int gemsCount = e.Value;

        // For example, GreaterOrEqual with gemsCount 1 fires on the first change that leaves one
        // or more gems.
        bool isSatisfied = EqualityTypeUtils.Compare(gemsCount, this.gemsCount, equality);

        if (isSatisfied)
        {
            this.activateObjects.Activate();

            this.Performed = true;

            // Unsubscribing after the first match; OnDestroy removes the handler again, which is
            // harmless for a C# event once the handler is gone.
            GameRoot.Instance.ResourcesManager.GemsStorageManager.CurrentAmmount.ValueChanged -= GemsCount_ValueChanged;
        }
    }

    void OnDestroy()
    {
        GameRoot.Instance.ResourcesManager.GemsStorageManager.CurrentAmmount.ValueChanged -= GemsCount_ValueChanged;
    }
    #endregion

}
