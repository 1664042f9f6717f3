using UnityEngine;

/// <summary>
/// Builds a wind turbine and sets its rotation speed from the environment's wind, which is what makes it
/// produce.
/// </summary>
public class WindTurbineStructureGeneratorComponent : StructureGeneratorComponent<WindTurbine>
{
    public float energyGenerationPerFullRotation = 1f;
    /// <summary>
    /// Degrees per second the rotor turns for each unit of wind speed.
    /// </summary>
    public float rotationSpeedPerWindSpeed = 90f;

    protected override IStructure OnGenerateStructureData(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData)
    {
        return new WindTurbine(gameObject, orientation, prebuildData, energyGenerationPerFullRotation);
    }

    private void Update()
    {
        this.Structure.CurrentRotationSpeed = this.Structure.WindVelocity.magnitude * this.rotationSpeedPerWindSpeed;
    }
}
