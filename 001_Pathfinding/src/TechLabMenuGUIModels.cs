/// <summary>
/// Tech lab menu GUI elements: MimsSkills comes before the Skill entries and Technologies before
/// the Technology entries, with values implicit from zero.
/// </summary>
public enum TechLabMenuGUIModels
{
    MimsSkills,
    SkillFruitFreeze,
    SkillPositiveHumor,
    SkillSixthSense,
    SkillSuperThrow,
    SkillTelephaty,
    Technologies,
    TechnologyEconomic,
    TechnologyElectricity,
    TechnologyFarm,
    TechnologyFuturePredictL1,
    TechnologyFuturePredictL2,
    TechnologyFuturePredictL3,
    TechnologyVitality,
}
