/*
 * Holds one UpgradeTimeBasedProgressState for each of 34 TechnologyName values and exposes each
 * one both as a named property and through a dictionary lookup. The constructor creates all of
 * them and subscribes to their Completed events, which are forwarded as UpgradeCompleted messenger
 * broadcasts. Update advances them in four groups, each only while the player owns at least one
 * structure of the matching kind: bio labs, spaceports, guardians or tech labs. GetUpgrade finds a
 * state by its enum value and throws if it is absent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manages upgrades.
/// </summary>
public class UpgradesManager 
{
    /// <summary>
    /// Holds the same instances as the properties, so a state reached by either route is the same
    /// object. Dictionary.Add throws on a duplicate key, so each TechnologyName may appear only
    /// once in InitializeUpgrades.
    /// </summary>
    private Dictionary<TechnologyName, UpgradeTimeBasedProgressState> upgrades = new Dictionary<TechnologyName, UpgradeTimeBasedProgressState>();

	public UpgradesManager()
	{
        // All properties and dictionary entries are filled here, so Update and GetUpgrade can be
        // used as soon as construction finishes.
        InitializeUpgrades();
    }

    /// <summary>
    /// Assigned once in InitializeUpgrades. Replacing one through the protected setter would not
    /// update the dictionary entry or the Completed subscription.
    /// </summary>
    public UpgradeTimeBasedProgressState ChickenInvent { get; protected set; }
    public UpgradeTimeBasedProgressState JelozaurInvent { get; protected set; }
    public UpgradeTimeBasedProgressState RabbitInvent { get; protected set; }
    public UpgradeTimeBasedProgressState SheepInvent { get; protected set; }

    public UpgradeTimeBasedProgressState BioFruit1Invent { get; protected set; }
    public UpgradeTimeBasedProgressState BioFruit2Invent { get; protected set; }
    public UpgradeTimeBasedProgressState BioFruit3Invent { get; protected set; }
    public UpgradeTimeBasedProgressState FruitRed1Invent { get; protected set; }
    public UpgradeTimeBasedProgressState FruitRed2Invent { get; protected set; }
    public UpgradeTimeBasedProgressState FruitBlack1Invent { get; protected set; }
    public UpgradeTimeBasedProgressState FruitBlack2Invent { get; protected set; }
    public UpgradeTimeBasedProgressState FruitViolet1Invent { get; protected set; }
    public UpgradeTimeBasedProgressState FruitViolet2Invent { get; protected set; }

    public UpgradeTimeBasedProgressState TransporterCapacityL2 { get; protected set; }
    public UpgradeTimeBasedProgressState TransporterCapacityL3 { get; protected set; }
    public UpgradeTimeBasedProgressState TransporterCapacityL4 { get; protected set; }
    public UpgradeTimeBasedProgressState TransporterSpeedL2 { get; protected set; }
    public UpgradeTimeBasedProgressState TransporterSpeedL3 { get; protected set; }
    public UpgradeTimeBasedProgressState TransporterRefuelSpeedUp { get; protected set; }

    public UpgradeTimeBasedProgressState CheapShot { get; protected set; }
    public UpgradeTimeBasedProgressState MultiShot { get; protected set; }
    public UpgradeTimeBasedProgressState StrongShot { get; protected set; }

    public UpgradeTimeBasedProgressState SkillFruitFreeze { get; protected set; }
    public UpgradeTimeBasedProgressState SkillPositiveHumor { get; protected set; }
    public UpgradeTimeBasedProgressState SkillSixthSense { get; protected set; }
    public UpgradeTimeBasedProgressState SkillSuperThrow { get; protected set; }
    public UpgradeTimeBasedProgressState SkillTelephaty { get; protected set; }

    public UpgradeTimeBasedProgressState TechnologyEconomic { get; protected set; }
    public UpgradeTimeBasedProgressState TechnologyElectricity { get; protected set; }
    public UpgradeTimeBasedProgressState TechnologyFarm { get; protected set; }
    public UpgradeTimeBasedProgressState TechnologyFuturePredictionL1 { get; protected set; }
    public UpgradeTimeBasedProgressState TechnologyFuturePredictionL2 { get; protected set; }
    public UpgradeTimeBasedProgressState TechnologyFuturePredictionL3 { get; protected set; }
    public UpgradeTimeBasedProgressState TechnologyVitality { get; protected set; }
    
	/// <summary>
	/// Forwards dTime to the states of each group whose structure count is above zero. Example:
	/// with zero bio labs and one tech lab, the 13 bio-lab states stay unchanged while the 12
	/// tech-lab states advance. A new upgrade needs a property, a dictionary entry and a line here,
	/// or it never progresses.
	/// </summary>
	public void Update(float dTime)
    {
        if (GameRoot.Instance.StructuresCollection.BioLabsCount > 0)
        {
            ChickenInvent.Update(dTime);
            JelozaurInvent.Update(dTime);
            RabbitInvent.Update(dTime);
            SheepInvent.Update(dTime);
            BioFruit1Invent.Update(dTime);
            BioFruit2Invent.Update(dTime);
            BioFruit3Invent.Update(dTime);
            FruitRed1Invent.Update(dTime);
            FruitRed2Invent.Update(dTime);
            FruitBlack1Invent.Update(dTime);
            FruitBlack2Invent.Update(dTime);
            FruitViolet1Invent.Update(dTime);
            FruitViolet2Invent.Update(dTime);
        }
        if (GameRoot.Instance.StructuresCollection.SpaceportsCount > 0)
        {
            TransporterCapacityL2.Update(dTime);
            TransporterCapacityL3.Update(dTime);
            TransporterCapacityL4.Update(dTime);
            TransporterSpeedL2.Update(dTime);
            TransporterSpeedL3.Update(dTime);
            TransporterRefuelSpeedUp.Update(dTime);
        }
        if (GameRoot.Instance.StructuresCollection.GuardiansCount > 0)
        {
            CheapShot.Update(dTime);
            MultiShot.Update(dTime);
            StrongShot.Update(dTime);
        }
        if (GameRoot.Instance.StructuresCollection.TechLabsCount > 0)
        {
            SkillFruitFreeze.Update(dTime);
            SkillPositiveHumor.Update(dTime);
            SkillSixthSense.Update(dTime);
            SkillSuperThrow.Update(dTime);
            SkillTelephaty.Update(dTime);

            TechnologyEconomic.Update(dTime);
            TechnologyElectricity.Update(dTime);
            TechnologyFarm.Update(dTime);
            TechnologyFuturePredictionL1.Update(dTime);
            TechnologyFuturePredictionL2.Update(dTime);
            TechnologyFuturePredictionL3.Update(dTime);
            TechnologyVitality.Update(dTime);
        }
    }

    /// <summary>
    /// Each Add both assigns the property and stores the same object. The four animal inventions
    /// get the constructor argument 5 and all others get 10; every state starts with Progress set
    /// to -1. The three future-prediction keys are TechnologyFuturePredictL1 to L3, while their
    /// properties are named TechnologyFuturePredictionL1 to L3.
    /// </summary>
    private void InitializeUpgrades()
    {
        {
            upgrades.Add(TechnologyName.ChickenInvent, ChickenInvent = new UpgradeTimeBasedProgressState(5) { Progress = -1 });
            upgrades.Add(TechnologyName.JelozaurInvent, JelozaurInvent = new UpgradeTimeBasedProgressState(5) { Progress = -1 });
            upgrades.Add(TechnologyName.RabbitInvent, RabbitInvent = new UpgradeTimeBasedProgressState(5) { Progress = -1 });
            upgrades.Add(TechnologyName.SheepInvent, SheepInvent = new UpgradeTimeBasedProgressState(5) { Progress = -1 });
            upgrades.Add(TechnologyName.BioFruit1Invent, BioFruit1Invent = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.BioFruit2Invent, BioFruit2Invent = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.BioFruit3Invent, BioFruit3Invent = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.FruitRed1Invent, FruitRed1Invent = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.FruitRed2Invent, FruitRed2Invent = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.FruitBlack1Invent, FruitBlack1Invent = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.FruitBlack2Invent, FruitBlack2Invent = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.FruitViolet1Invent, FruitViolet1Invent = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.FruitViolet2Invent, FruitViolet2Invent = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.TransporterCapacityL2, TransporterCapacityL2 = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.TransporterCapacityL3, TransporterCapacityL3 = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.TransporterCapacityL4, TransporterCapacityL4 = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.TransporterSpeedL2, TransporterSpeedL2 = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.TransporterSpeedL3, TransporterSpeedL3 = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.TransporterRefuelSpeedUp, TransporterRefuelSpeedUp = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.CheapShot, CheapShot = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.MultiShot, MultiShot = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.StrongShot, StrongShot = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.SkillFruitFreeze, SkillFruitFreeze = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.SkillPositiveHumor, SkillPositiveHumor = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.SkillSixthSense, SkillSixthSense = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.SkillSuperThrow, SkillSuperThrow = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.SkillTelephaty, SkillTelephaty = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.TechnologyEconomic, TechnologyEconomic = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.TechnologyElectricity, TechnologyElectricity = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.TechnologyFarm, TechnologyFarm = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.TechnologyFuturePredictL1, TechnologyFuturePredictionL1 = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.TechnologyFuturePredictL2, TechnologyFuturePredictionL2 = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.TechnologyFuturePredictL3, TechnologyFuturePredictionL3 = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
            upgrades.Add(TechnologyName.TechnologyVitality, TechnologyVitality = new UpgradeTimeBasedProgressState(10) { Progress = -1 });
        }

        // Runs after every entry has been added, so each state in the dictionary gets exactly one
        // Completed handler.
        foreach (var upgrade in upgrades.Values)
        {
            upgrade.Completed += this.Upgrade_Completed;
        }
    }

    private void Upgrade_Completed(object sender, EventArgs args)
    {
        // The sender is cast with "as", so a sender of another type produces a message that
        // carries null.
        Messenger.Broadcast(MessangerMessage.UpgradeCompleted, new UpgradeCompletedMessage(sender as UpgradeTimeBasedProgressState));
    }

    /// <summary>
    /// Gets the upgrade based on the technology enum.
    /// </summary>
    public UpgradeTimeBasedProgressState GetUpgrade(TechnologyName technologyName)
    {
        UpgradeTimeBasedProgressState upgrade;
        // An enum value with no entry raises a GameException that names it, instead of returning
        // null.
        if (!upgrades.TryGetValue(technologyName, out upgrade))
        {
            throw new GameException("No upgrade named " + technologyName.ToString());
        }
        return upgrade;
    }
}
