/*
 * Shows a transporter's cargo slots as a grid of indicator objects under this object. Its GUI
 * model must supply a cargo binding. Each cargo change destroys all current indicators and builds
 * a fresh set, one per slot of CargoSpace. Filled slots use a prefab for their character type, and
 * the rest use the empty prefab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TransporterCargoControlComponent : BaseGUIModelBasedControlComponent
{
    public float width;

    public int columns = 5;

    public GameObject emptyCargoIndicatorPrefab;

    public CargoIndicatorPrefabForCharacter[] cargoIndicatorPrefabs;

    private List<GameObject> CurrentCargoIndicators { get; set; }

    private ITransporterCargoBinding TransporterCargoBinding { get; set; }

    protected override void OnAwake()
    {
        CurrentCargoIndicators = new List<GameObject>();

        if (emptyCargoIndicatorPrefab == null)
        {
            throw new NullReferenceException("emptyCargoIndicatorPrefab");
        }

        base.OnAwake();
    }

    protected override void OnStart()
    {
        // base.OnStart runs first, and GUIModel, a base-class member, is read only after it.
        base.OnStart();

        TransporterCargoBinding = GUIModel.GetBinding<ITransporterCargoBinding>();

        if (TransporterCargoBinding == null)
        {
                throw new NullReferenceException("TransporterCargoBinding");
        }

        TransporterCargoBinding.TransporterCargoChanged += TransporterCargo_Changed;

        UpdateDisplay();
    }

    private void TransporterCargo_Changed(object sender, ValueChangedEventArgs<ITransporterCargo> args)
    {
        UpdateDisplay();
    }

    private void UpdateDisplay()
    {
        foreach (GameObject indicator in CurrentCargoIndicators)
        {
            indicator.Destroy();
        }

        CurrentCargoIndicators.Clear();

        ITransporterCargo cargo = TransporterCargoBinding.TransporterCargo;

        // With no cargo the old indicators are already destroyed, so nothing is shown.
        if (cargo == null)
        {
            return;
        }

        var parent = gameObject.transform.position;
        // Slots are spaced width / columns apart. columns must be non-zero, since i % columns
        // below throws at zero.
        var offset = width / columns;
        var y = -1;
        var x = 0;

        for (int i = 0; i < cargo.CargoSpace; i++ )
        {
            // y starts at -1 so that slot 0 opens row 0, and each multiple of columns starts a new
            // row. For example, with columns 5 and offset 0.4, slot 7 gets x 2 and y 1, placing it
            // 0.8 right of and 0.4 below this object.
            if (i % columns == 0)
            {
                y++;
                x = 0;
            }
            else
            {
                x++;
            }

            var indicatorPosition = parent + (Vector3.right * x - Vector3.up * y) * offset;
            GameObject indicator;
            // Slots past the end of StorageSpaceCharacterIndicators are shown as empty.
            if (i >= cargo.StorageSpaceCharacterIndicators.Length)
            {
                indicator = GenerateEmptyCargoIndicator(indicatorPosition);
            }
            else
            {
                indicator = GenerateIndicatorForCharacterType(cargo.StorageSpaceCharacterIndicators[i], indicatorPosition);
            }

            // Parenting after creation keeps the indicator's world position and makes it move with
            // this object.
            indicator.transform.parent = gameObject.transform;
            CurrentCargoIndicators.Add(indicator);
        }
    }

    public GameObject GenerateIndicatorForCharacterType(CharacterType characterType, Vector3 indicatorPosition)
    {
        // Array.Find returns the first entry for the type, or null, which is turned into an
        // exception.
        var cargoIndicator = Array.Find(cargoIndicatorPrefabs, (x) => { return x.characterType == characterType; });

        if (cargoIndicator == null)
        {
            throw new GameException("Could not find indicator prefab for character type " + characterType);
        }

        var indicatorObject = Instantiate(cargoIndicator.cargoIndicatorPrefab, indicatorPosition, Quaternion.identity) as GameObject;

        return indicatorObject;
    }

    public GameObject GenerateEmptyCargoIndicator(Vector3 indicatorPosition)
    {
        return Instantiate(emptyCargoIndicatorPrefab, indicatorPosition, Quaternion.identity) as GameObject;
    }

    [Serializable]
    public class CargoIndicatorPrefabForCharacter
    {
        public CharacterType characterType;
        public GameObject cargoIndicatorPrefab;
    }
}
