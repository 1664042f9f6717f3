using System;
using System.Reflection;
using UnityEngine;

public class Config {
    #region Properties

    public string Version { get; protected set; }

    public string PlacementMaskPostfix { get; protected set; }

    public string UnwalkableMaskPostfix { get; protected set; }

    /// <summary> Размер на всички клетки на terrain. </summary>
    public float CellSize { get; protected set; }

    public float StructureMaxOverflow { get; protected set; }

    public float StructureMaxUnderflow { get; protected set; }

    public int StructureMargin { get; protected set; }

    public bool StructureUnwalkableMask { get; protected set; }

    public bool StructureReverseUnwalkableMask { get; protected set; }

    public bool StructureAlignToTerrain { get; protected set; }

    public Vector3 StructureRandomOrientation { get; protected set; }

    public RotationDirection StructureRotationDirection { get; protected set; }

    public bool StructureCanBePlacedOutsideRange { get; protected set; }

    public float StructureMinScale { get; protected set; }

    public float StructureMaxScale { get; protected set; }

    public uint StructurePathfindingTag { get; protected set; }

    public string FruitSocketPrefix { get; protected set; }

    public string MimsCountDisplayFormat { get; protected set; }

    public string BioMassDisplayFormat { get; protected set; }

    public string GemsDisplayFormat { get; protected set; }

    public string OrdersMenuStructuresCaptionFormat { get; protected set; }

    public string OrdersMenuCharactersCaptionFormat { get; protected set; }

    public int GUILayerMask { get; protected set; }

    public int TriggersLayerMask { get; protected set; }

    public int SelectingLayerMask { get; protected set; }

    public float MaxAnimalsSmellIndicatorValue { get; protected set; }

    public float MaxFruitsSmellIndicatorValue { get; protected set; }

    // shift-ове от нива на камерата.

    /// <summary> Ключове за завъртане на камерата наляво в горнин изглед. </summary>
    public KeyCode[] RotateLeftKeys { get; protected set; }
    /// <summary> Ключове за завъртане на камерата надясно в горнин изглед. </summary>

    public KeyCode[] RotateRightKeys { get; protected set; }

    /// <summary> Ключове за преместване на камерата наляво в горнин изглед. </summary>
    public KeyCode[] StrafeLeftKeys { get; protected set; }

    /// <summary> Ключове за преместване на камерата надясно в горнин изглед. </summary>
    public KeyCode[] StrafeRightKeys { get; protected set; }

    /// <summary> Ключове за повдигане на камерата нагоре в страничен изглед. </summary>
    public KeyCode[] PitchUpKeys { get; protected set; }

    /// <summary> Ключове за повдигане на камерата надолу в страничен изглед. </summary>
    public KeyCode[] PitchDownKeys { get; protected set; }

    /// <summary> Ключове за придвижване на камерата напред по главната й ос. </summary>
    public KeyCode[] ForwardKeys { get; protected set; }

    /// <summary> Ключове за придвижване на камерата назад по главната й ос. </summary>
    public KeyCode[] BackwardKeys { get; protected set; }

    /// <summary> Ключове за придвижване на камерата напред по плоскостта си. </summary>
    public KeyCode[] ForwardOnPlaneKeys { get; protected set; }

    /// <summary> Ключове за придвижване на камерата назад по плоскостта си. </summary>
    public KeyCode[] BackwardOnPlaneKeys { get; protected set; }

    /// <summary> Ключове за увеличаване на високото на камерата. </summary>
    public KeyCode[] LevelUpKeys { get; protected set; }

    /// <summary> Ключове за намаляване на високото на камерата. </summary>
    public KeyCode[] LevelDownKeys { get; protected set; }

    // Shift-ове от нива на трупата.

    /// <summary> Ключове за агресивно нападение/движение. </summary>
    public KeyCode[] AttackMoveKeys { get; protected set; }

    public KeyCode[] CancelKeys { get; protected set; }

    public float DefaultFixedDeltaTime { get; protected set; }

    #endregion // Properties

    #region Constructors

    public Config() {
        // Takes the assembly version, so it changes with each build's version number, not from
        // this file.
        Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

        PlacementMaskPostfix = "_placement";
        UnwalkableMaskPostfix = "_unwalkable";

        // Every other terrain size is expressed in these cell units.
        CellSize = 1.0f;

        // Overflow and underflow are fractions of a cell, e.g. 0.25 and 0.5 of a 1.0 cell.
        StructureMaxOverflow = 0.25f;
        StructureMaxUnderflow = 0.5f;
        StructureMargin = 0;
        StructureUnwalkableMask = true;
        StructureReverseUnwalkableMask = false;
        StructureAlignToTerrain = false;
        StructureRandomOrientation = Vector3.zero;
        // Min and max scale are both 1.0, so structures keep their size unless these change.
        StructureMinScale = 1.0f;
        StructureMaxScale = 1.0f;
        StructureCanBePlacedOutsideRange = false;
        StructurePathfindingTag = 0;
        StructureRotationDirection = RotationDirection.CCW;

        FruitSocketPrefix = "socket";

        MimsCountDisplayFormat = "{0}";
        // SH and SH3 are custom format specifiers that need a matching formatter; plain
        // string.Format would reject them.
        BioMassDisplayFormat = "{0:SH3}/{1:SH3}";
        GemsDisplayFormat = "{0:SH}";

        OrdersMenuStructuresCaptionFormat = "{0}";
        OrdersMenuCharactersCaptionFormat = "{0}";

        MaxAnimalsSmellIndicatorValue = 500.0f;
        MaxFruitsSmellIndicatorValue = 500.0f;

        RotateLeftKeys = new KeyCode[] { KeyCode.Q, KeyCode.Insert };
        RotateRightKeys = new KeyCode[] { KeyCode.E, KeyCode.Delete };
        StrafeLeftKeys = new KeyCode[] { KeyCode.A, KeyCode.LeftArrow };
        StrafeRightKeys = new KeyCode[] { KeyCode.D, KeyCode.RightArrow };
        // RightControl is in both PitchDownKeys and AttackMoveKeys, so pressing it can trigger
        // both.
        PitchUpKeys = new KeyCode[] { KeyCode.F, KeyCode.RightShift };
        PitchDownKeys = new KeyCode[] { KeyCode.C, KeyCode.RightControl };
        ForwardKeys = new KeyCode[] { KeyCode.T, KeyCode.PageUp };
        BackwardKeys = new KeyCode[] { KeyCode.R, KeyCode.PageDown };
        ForwardOnPlaneKeys = new KeyCode[] { KeyCode.W, KeyCode.UpArrow };
        BackwardOnPlaneKeys = new KeyCode[] { KeyCode.S, KeyCode.DownArrow };
        LevelUpKeys = new KeyCode[] { KeyCode.X, KeyCode.Home };
        LevelDownKeys = new KeyCode[] { KeyCode.Z, KeyCode.End };

        AttackMoveKeys = new KeyCode[] { KeyCode.LeftControl, KeyCode.RightControl };

        CancelKeys = new KeyCode[] { KeyCode.Escape };

        // Saves the fixed time step in effect at construction so it can be restored after it is
        // changed.
        DefaultFixedDeltaTime = Time.fixedDeltaTime;
    }

    #endregion // Constructors

    #region Methods

    public void SetGUILayerMask(LayerMask layerMask) {
        GUILayerMask = (int)layerMask;
    }

    /// <summary>
    /// Stored as the plain int mask for raycasts, so converting back with a cast keeps every layer
    /// bit set in the LayerMask.
    /// </summary>
    public void SetTriggersLayerMask(LayerMask layerMask) {
        TriggersLayerMask = (int)layerMask;
    }

    public void SetSelectingLayerMask(LayerMask layerMask) {
        SelectingLayerMask = (int)layerMask;
    }

    #endregion // Methods
}
