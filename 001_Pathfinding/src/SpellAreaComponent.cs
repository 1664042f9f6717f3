/*
 * Shows a projected ground marker for spell targeting, driven only by messages. Awake checks the
 * four materials and subscribes six handlers; each stores the casting state, range, validity,
 * progress, mana sufficiency or targeted-point flag and then calls Refresh. OnDestroy removes the
 * same six. Refresh keeps the object active only while the state is on and a point is targeted,
 * places and sizes the projector at the current terrain point, picks one of the four materials and
 * writes the values into its shader properties.
 */
using UnityEngine;

public class SpellAreaComponent : MonoBehaviour
{
    public Material validMaterial;
    public Material invalidMaterial;
    public Material validNoRangeMaterial;
    public Material invalidNoRangeMaterial;

    /// <summary>
    /// Projector size and range value used when the range is exactly 0, so a non-ranged spell still
    /// shows a marker.
    /// </summary>
    public float nonRangedAreaSize = 3;

    /// <summary>
    /// Shader property names; a property the chosen material lacks is skipped rather than set.
    /// </summary>
    public string rangePropertyName = "_Range";
    public string centerPropertyName = "_Center";
    public string progressPropertyName = "_Progress";
    public string isManaSufficientPropertyName = "_IsManaSufficient";


    bool isVisible;

    bool state;
    bool validity = true;
    bool isManaSufficient;
    float currentRange;
    float progress = 1;

    Transform Transform { get; set; }


    void Awake()
    {
        if (validMaterial == null)
        {
            throw new System.NullReferenceException("validStateMaterial");
        }
        if (invalidMaterial == null)
        {
            throw new System.NullReferenceException("invalidStateMaterial");
        }
        if (validNoRangeMaterial == null)
        {
            throw new System.NullReferenceException("validNoRangeStateMaterial");
        }
        if (invalidNoRangeMaterial == null)
        {
            throw new System.NullReferenceException("invalidNoRangeStateMaterial");
        }

        Transform = transform;

        // Messages
        Messenger.AddListener<PointChangedMessage>(MessangerMessage.TerrainPointChanged, TerrainPointChanged);
        Messenger.AddListener<SetStateMessage<bool>>(MessangerMessage.SpellCastingAreaSetState, SpellCastingState);
        Messenger.AddListener<SetValueMessage<float>>(MessangerMessage.SpellCastingAreaSetRange, SpellCastingRange);
        Messenger.AddListener<SetValueMessage<bool>>(MessangerMessage.SpellCastingAreaSetValidity, SpellCastingValidity);
        Messenger.AddListener<SetValueMessage<float>>(MessangerMessage.SpellCastingAreaSetProgress, SpellCastingProgress);
        Messenger.AddListener<SetValueMessage<bool>>(MessangerMessage.SpellCastingAreaSetIsManaSufficient, SpellCastingIsManaSufficient);
    }

    /// <summary>
    /// Awake has already subscribed, so the hidden object still receives messages and Refresh can
    /// show it again.
    /// </summary>
    void Start()
    {
        // Hide on load
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Must mirror each AddListener in Awake with the same message type and handler.
    /// </summary>
    void OnDestroy()
    {
        Messenger.RemoveListener<PointChangedMessage>(MessangerMessage.TerrainPointChanged, TerrainPointChanged);
        Messenger.RemoveListener<SetStateMessage<bool>>(MessangerMessage.SpellCastingAreaSetState, SpellCastingState);
        Messenger.RemoveListener<SetValueMessage<float>>(MessangerMessage.SpellCastingAreaSetRange, SpellCastingRange);
        Messenger.RemoveListener<SetValueMessage<bool>>(MessangerMessage.SpellCastingAreaSetValidity, SpellCastingValidity);
        Messenger.RemoveListener<SetValueMessage<float>>(MessangerMessage.SpellCastingAreaSetProgress, SpellCastingProgress);
        Messenger.RemoveListener<SetValueMessage<bool>>(MessangerMessage.SpellCastingAreaSetIsManaSufficient, SpellCastingIsManaSufficient);
    }


    void TerrainPointChanged(PointChangedMessage message)
    {
        if (message.IsPointTargeted)
        {
            isVisible = true;
        }
        else
        {
            isVisible = false;
        }

        // If new message comes and SpellCastingAreaComponent is already on screen
        // we should update its position (etc.) as well
        if (isVisible || gameObject.activeSelf)
        {
            // An active marker refreshes even when the point is lost, so Refresh can hide it; an
            // inactive one with no point is left alone.
            Refresh();
        }
    }

    void SpellCastingState(SetStateMessage<bool> message)
    {
        // State changes always refresh, unlike validity and mana sufficiency, which return early
        // when unchanged.
        state = message.State;
        Refresh();
    }

    void SpellCastingRange(SetValueMessage<float> message)
    {
        currentRange = message.Value;
        Refresh();
    }

    void SpellCastingValidity(SetValueMessage<bool> message)
    {
        if (validity == message.Value)
        {
            // Nothing has changed
            return;
        }

        validity = message.Value;
        Refresh();
    }

    void SpellCastingIsManaSufficient(SetValueMessage<bool> message)
    {
        if (isManaSufficient == message.Value)
        {
            // Nothing has changed
            return;
        }

        isManaSufficient = message.Value;
        Refresh();
    }

    void SpellCastingProgress(SetValueMessage<float> message)
    {
        progress = message.Value;
        // Negative progress counts as complete, e.g. -1 becomes 1.
        if (progress < 0)
        {
            progress = 1;
        }

        Refresh();
    }


    void Refresh()
    {
        // Returning while not visible skips the projector work, since the object has just been
        // deactivated.
        gameObject.SetActive(state && isVisible);
        if (!isVisible)
        {
            return;
        }

        // Calculate appropriate position
        Vector3 terrainPoint = GameRoot.Instance.CurrentPoint;

        // Update Projector size
        var projector = gameObject.SafeGetComponent<Projector>();

        // Z-coordinate in local Projector coordinate system
        float projectorZ = projector.farClipPlane - projector.nearClipPlane;
        // Backs the projector off along its forward by half the clip depth, so the terrain point
        // lies that far in front of it; e.g. near 0 and far 20 put it 10 units ahead, midway
        // through the frustum.
        Vector3 projectorPositionOffset = -projector.transform.forward * projectorZ * 0.5f;
        projector.transform.position = terrainPoint + projectorPositionOffset;


        // A range of exactly 0 selects the no-range materials and uses nonRangedAreaSize for both
        // the projector size and the range property.
        float visualRange = currentRange == 0 ? nonRangedAreaSize : currentRange;
        projector.orthographicSize = visualRange;

        // Update properties
        if (currentRange == 0)
        {
            projector.material = validity ? validNoRangeMaterial : invalidNoRangeMaterial;
        }
        else
        {
            projector.material = validity ? validMaterial : invalidMaterial;
        }

        // Values are written to the material just assigned, which is one of the four inspector
        // materials.
        SetMaterialProperty(projector.material, rangePropertyName, visualRange);
        SetMaterialProperty(projector.material, centerPropertyName, terrainPoint);
        SetMaterialProperty(projector.material, progressPropertyName, progress);
        SetMaterialProperty(projector.material, isManaSufficientPropertyName, isManaSufficient);
    }

    void SetMaterialProperty(Material material, string propertyName, float val)
    {
        if (material.HasProperty(propertyName))
        {
            material.SetFloat(propertyName, val);
        }
    }

    void SetMaterialProperty(Material material, string propertyName, bool val)
    {
        if (material.HasProperty(propertyName))
        {
            // Booleans reach the shader as floats, 1 for true and 0 for false.
            material.SetFloat(propertyName, val ? 1 : 0);
        }
    }

    void SetMaterialProperty(Material material, string propertyName, Vector3 vector)
    {
        if (material.HasProperty(propertyName))
        {
            material.SetVector(propertyName, vector);
        }
    }

    void Hide()
    {
        isVisible = false;
        Refresh();
    }

    void Show()
    {
        isVisible = true;
        Refresh();
    }
}
