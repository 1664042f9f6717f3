/*
 * Runs two mirrored conversions between MimsWorker and MimsGuardian characters. Guardian creation
 * calls an allied worker and turns it into a guardian, and worker creation does the reverse. A
 * menu button toggles a pipeline's on/off binding and pays or refunds its technology costs. While
 * a pipeline is on and idle, a CharacterCaller is created or reset every RefreshCallInterval
 * seconds to call a suitable character to InsideArea. On arrival in the trigger area, the
 * character is stored in a socket and disabled, and OnUpdate feeds stored energy into the
 * conversion timer. At full progress, a CreateCharacter message spawns the other type and the
 * captured character is destroyed.
 */
using System;
using UnityEngine;

public class Guardians : Structure, IStructure, IGuardians
{
    public Guardians(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData,
        Transform insideArea, IVector3 notificationPosition) : base(gameObject, orientation, prebuildData)
    {
        // Each socket holds the one character currently being converted. The worker socket feeds
        // guardian creation, and the guardian socket feeds worker creation.
        MimsWorkerCurrentlyConverting = Sockets.GetSocket<ICharacter>();
        MimsGuardianCurrentlyConverting = Sockets.GetSocket<ICharacter>();

        // RefreshCallTime starts at 0, so the first OnUpdate already runs a refresh, and later
        // refreshes follow every 1.3 seconds.
        RefreshCallInterval = 1.3f;

        InsideArea = insideArea;

        // Arrivals of called characters are detected through trigger-stay events on the InsideArea
        // object.
        TriggerEventsComponent triggerEventComponent = ObjectUtils.AddOrRetriveComponent<TriggerEventsComponent>(InsideArea.gameObject);
        triggerEventComponent.TriggerStay += OnTriggerStay;

        MimsGuardianCreationController = new BaseControlGUIModel();

        MimsGuardianCreationOnOffBinding = new OnOffBinding();
        MimsGuardianCreationOnOffBinding.IsOnChanged += MimsGuardianCreationOnOffBinding_IsOnChanged;
        MimsGuardianCreationController.Bindings.Add(MimsGuardianCreationOnOffBinding);

        // The progress object is created inline so that the binding and
        // MimsGuardianCreationProgress share the same instance.
        MimsGuardianCreationController.Bindings.Add(new ProgressBasedProgressBinding(MimsGuardianCreationProgress = new SimpleProgress()));
        MimsGuardianCreationController.EnabledBinding.Enabled = true;
        // -1 is the idle value, and it is restored again after each finished conversion.
        MimsGuardianCreationProgress.ProgressValue = -1;
        MimsGuardianCreationController.ActionBinding.ActionTaken += MimsGuardianCreationController_ActionTaken;

        MimsGuardianCreationPrerequisites = GameRoot.Instance.TechnologyPrerequisitesManager.GetPrerequisites(TechnologyName.WorkerToGuardian);
        MimsGuardianCreationPrerequisites.IsFulfilled.ValueChanged += MimsGuardianCreationPrerequisites_IsFulfilled_ValueChanged;
        // Overrides the true set above, so the button starts enabled only when the
        // WorkerToGuardian prerequisites hold.
        MimsGuardianCreationController.EnabledBinding.Enabled = MimsGuardianCreationPrerequisites.IsFulfilled.Value;
        // values[1] is the total that the accumulated energy must reach, because OnUpdate advances
        // the timer by the energy drawn rather than by time.
        MimsGuardianCreationTime = GameRoot.Instance.TechnologyDataManager.GetTechnologyData(TechnologyName.WorkerToGuardian).values[1];

        MimsWorkerCreationController = new BaseControlGUIModel();

        MimsWorkerCreationOnOffBinding = new OnOffBinding();
        MimsWorkerCreationOnOffBinding.IsOnChanged += MimsWorkerCreationOnOffBinding_IsOnChanged;
        MimsWorkerCreationController.Bindings.Add(MimsWorkerCreationOnOffBinding);

        MimsWorkerCreationController.Bindings.Add(new ProgressBasedProgressBinding(MimsWorkerCreationProgress = new SimpleProgress()));
        MimsWorkerCreationController.EnabledBinding.Enabled = true;
        MimsWorkerCreationProgress.ProgressValue = -1;
        MimsWorkerCreationController.ActionBinding.ActionTaken += MimsWorkerCreationController_ActionTaken;

        // The worker pipeline repeats the same setup using GuardianToWorker data.
        MimsWorkerCreationPrerequisites = GameRoot.Instance.TechnologyPrerequisitesManager.GetPrerequisites(TechnologyName.GuardianToWorker);
        MimsWorkerCreationPrerequisites.IsFulfilled.ValueChanged += MimsWorkerCreationPrerequisites_IsFulfilled_ValueChanged;
        MimsWorkerCreationController.EnabledBinding.Enabled = MimsWorkerCreationPrerequisites.IsFulfilled.Value;
        MimsWorkerCreationTime = GameRoot.Instance.TechnologyDataManager.GetTechnologyData(TechnologyName.GuardianToWorker).values[1];

        ordersMenuModelProvider = new OrdersMenuModelProvider(this);
        OrdersMenuModelProvider = ordersMenuModelProvider;

        ordersMenuModelProvider.OrdersMenuModel = CreateMainOrdersMenuModel();

        ElectricityNotification = GameRoot.Instance.NotificationCenter.GetElectricityNotification(notificationPosition);
        EnergyStorage = new EnergyStorage(this, 5f);
        EnergyStorage.ElectricityPresence.IsPresentChanged += EnergyIsPresent_ValueChanged;
        // Sets the initial visibility; EnergyIsPresent_ValueChanged keeps it in step afterwards.
        ElectricityNotification.SetVisibility(!EnergyStorage.ElectricityPresence.IsPresent);

        //Binding
        MimsGuardianCreationController.Bindings.Add(EnergyStorage.ElectricityPresence);
        MimsWorkerCreationController.Bindings.Add(EnergyStorage.ElectricityPresence);
    }

    private OrdersMenuModelProvider ordersMenuModelProvider { get; set; }

    //Guardian creation
    private BaseControlGUIModel MimsGuardianCreationController { get; set; }
    private OnOffBinding MimsGuardianCreationOnOffBinding { get; set; }
    private SimpleProgress MimsGuardianCreationProgress { get; set; }
    private TechnologyPrerequisites MimsGuardianCreationPrerequisites { get; set; }
    private float MimsGuardianCreationTime { get; set; }
    /// <summary>
    /// Accumulated energy, not seconds, for the worker held in MimsWorkerCurrentlyConverting. It is
    /// reset to 0 on capture.
    /// </summary>
    private float CurrentMimsGuardianCreationTime { get; set; }

    private BaseControlGUIModel MimsWorkerCreationController { get; set; }
    private OnOffBinding MimsWorkerCreationOnOffBinding { get; set; }
    private SimpleProgress MimsWorkerCreationProgress { get; set; }
    private TechnologyPrerequisites MimsWorkerCreationPrerequisites { get; set; }
    private float MimsWorkerCreationTime { get; set; }
    /// <summary>
    /// Accumulated energy for the guardian held in MimsGuardianCurrentlyConverting, reset to 0 on
    /// capture.
    /// </summary>
    private float CurrentMimsWorkerCreationTime { get; set; }

    //Refreshing
    private Transform InsideArea { get; set; }
    private EnergyStorage EnergyStorage { get; set; }
    private ShowHideNotificationObject ElectricityNotification { get; set; }
    private ISocket<ICharacter> MimsWorkerCurrentlyConverting { get; set; }
    private ISocket<ICharacter> MimsGuardianCurrentlyConverting { get; set; }

    private CharacterCaller WorkerCharacterCaller { get; set; }
    private CharacterCaller GuardianCharacterCaller { get; set; }
    private float RefreshCallInterval { get; set; }
    /// <summary>
    /// Countdown to the next caller refresh. It is reloaded with RefreshCallInterval after each
    /// refresh.
    /// </summary>
    private float RefreshCallTime { get; set; }
    
    /// <summary>
    /// Filter for worker calls. Only allies pass, and only if they have no AI or behaviour, an
    /// interruptable behaviour, or are collecting to an extractor or PSI tower or constructing.
    /// </summary>
    private bool CanCallWorkerCharacterCondition(ICharacter character)
    {
        if(GameRoot.Instance.CharactersRelationsManager.GetPlayerRelation(character) != CharactersRelation.Ally)
        {
            return false;
        }

        if (character.AgentAI == null || character.AgentAI.Behavior == null || character.AgentAI.Behavior.Interruptable)
        {
            return true;
        }

        if (character.AgentAI.Behavior is CollectToExtractorBehavior)
        {
            return true;
        }

        if (character.AgentAI.Behavior is CollectToPSITowerBehavior)
        {
            return true;
        }

        if (character.AgentAI.Behavior is ConstructSpecifiedBehavior)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Stricter filter for guardian calls: allies pass only if they have no AI, no behaviour, or an
    /// interruptable behaviour.
    /// </summary>
    private bool CanCallGuardianCharacterCondition(ICharacter character)
    {
        if (GameRoot.Instance.CharactersRelationsManager.GetPlayerRelation(character) != CharactersRelation.Ally)
        {
            return false;
        }

        if (character.AgentAI == null || character.AgentAI.Behavior == null || character.AgentAI.Behavior.Interruptable)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// XOR with true flips the binding, so presses alternate between starting and cancelling a
    /// request. Costs are paid when the binding turns on and repaid when it turns off.
    /// </summary>
    private void MimsGuardianCreationController_ActionTaken(object sender, ActionBindingEventArgs args)
    {
        bool onOff = true;
        MimsGuardianCreationOnOffBinding.IsOn ^= onOff;

        bool prerequisitesPayOnOff = MimsGuardianCreationOnOffBinding.IsOn;
        ICost[] costs = MimsGuardianCreationPrerequisites.FindCosts();
        foreach (ICost curCost in costs)
        {
            if (prerequisitesPayOnOff)
            {
                curCost.Pay();
            }
            else
            {
                curCost.Repay();
            }
        }  
    }

    /// <summary>
    /// Only a switch to on updates Enabled, using the prerequisites at that moment; switching off
    /// leaves Enabled as it was.
    /// </summary>
    private void MimsGuardianCreationOnOffBinding_IsOnChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        if (args.Value)
        {
            MimsGuardianCreationController.EnabledBinding.Enabled = MimsGuardianCreationPrerequisites.IsFulfilled.Value;
        }
    }

    /// <summary>
    /// Prerequisite changes reach the button only while the pipeline is off. While it is on,
    /// Enabled is left to the on/off and capture logic.
    /// </summary>
    private void MimsGuardianCreationPrerequisites_IsFulfilled_ValueChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        if (!MimsGuardianCreationOnOffBinding.IsOn)
        {
            MimsGuardianCreationController.EnabledBinding.Enabled = args.Value;
        }
    }

    /// <summary>
    /// Mirrors the guardian handler, paying or repaying the GuardianToWorker costs.
    /// </summary>
    private void MimsWorkerCreationController_ActionTaken(object sender, ActionBindingEventArgs args)
    {
        bool onOff = true;
        MimsWorkerCreationOnOffBinding.IsOn ^= onOff;

        bool prerequisitesPayOnOff = MimsWorkerCreationOnOffBinding.IsOn;
        ICost[] costs = MimsWorkerCreationPrerequisites.FindCosts();
        foreach (ICost curCost in costs)
        {
            if (prerequisitesPayOnOff)
            {
                curCost.Pay();
            }
            else
            {
                curCost.Repay();
            }
        }
    }

    /// <summary>
    /// Same rule as the guardian pipeline: Enabled is refreshed from the prerequisites only when
    /// switching on.
    /// </summary>
    private void MimsWorkerCreationOnOffBinding_IsOnChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        if (args.Value)
        {
            MimsWorkerCreationController.EnabledBinding.Enabled = MimsWorkerCreationPrerequisites.IsFulfilled.Value;
        }
    }

    /// <summary>
    /// Same as the guardian pipeline: prerequisite changes apply only while worker creation is off.
    /// </summary>
    private void MimsWorkerCreationPrerequisites_IsFulfilled_ValueChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        if (!MimsWorkerCreationOnOffBinding.IsOn)
        {
            MimsWorkerCreationController.EnabledBinding.Enabled = args.Value;
        }
    }

    /// <summary>
    /// Shows the electricity notification while energy is absent and hides it once energy is
    /// present.
    /// </summary>
    private void EnergyIsPresent_ValueChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        if (!args.Value)
        {
            ElectricityNotification.Show();
        }
        else
        {
            ElectricityNotification.Hide();
        }
    }

	private IOrdersMenuModel CreateMainOrdersMenuModel()
	{
		OrdersMenuModel mainOrdersMenuModel = new OrdersMenuModel();
		string captionFormat = GameRoot.Instance.Config.OrdersMenuStructuresCaptionFormat;

		mainOrdersMenuModel.Add(new StructuresCaptionOrdersMenuItem(this));
		mainOrdersMenuModel.Add(new CancelButtonOrdersMenuItem());
        mainOrdersMenuModel.Add(new DemolishStructureOrdersMenuItem(this));

        /* UPGRADES */
        mainOrdersMenuModel.Add(new UpgradeButtonOrdersMenuItem(GuardiansMenuGUIModels.CheapShotUpgrade, TechnologyName.CheapShot));
        mainOrdersMenuModel.Add(new UpgradeButtonOrdersMenuItem(GuardiansMenuGUIModels.MultiShotUpgrade, TechnologyName.MultiShot));
        mainOrdersMenuModel.Add(new UpgradeButtonOrdersMenuItem(GuardiansMenuGUIModels.StrongShotUpgrade, TechnologyName.StrongShot));

        /* CONVERSIONS */
        mainOrdersMenuModel.Add(new OrdersMenuModelItem(GuardiansMenuGUIModels.GuardianToWorkerConversion, MimsWorkerCreationController));
        // Each conversion entry is bound to its controller, whose ActionBinding drives the
        // ActionTaken handlers above.
        mainOrdersMenuModel.Add(new OrdersMenuModelItem(GuardiansMenuGUIModels.WorkerToGuardianConversion, MimsGuardianCreationController));

		return mainOrdersMenuModel;
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();

        ElectricityNotification.Release();

        // Characters disabled on capture are re-enabled so they are not left inert after the
        // structure is gone.
        if (MimsWorkerCurrentlyConverting.Object != null)
        {
            MimsWorkerCurrentlyConverting.Object.Enabled = true;
        }

        if (MimsGuardianCurrentlyConverting.Object != null)
        {
            MimsGuardianCurrentlyConverting.Object.Enabled = true;
        }
    }

    public override void OnUpdate(float dTime)
    {
        base.OnUpdate(dTime);

        // Only the worker socket advances guardian creation, and nothing advances while
        // EnergyStorage is empty.
        if (MimsWorkerCurrentlyConverting.Object != null && !EnergyStorage.IsEmpty)
        {
            // The timer grows by the energy drawn this frame rather than by dTime. With both
            // pipelines busy, each draws its own share.
            float energy = EnergyStorage.GetEnergy(dTime);
            CurrentMimsGuardianCreationTime += energy;

            // Example: a creation time of 10 with 7.5 accumulated gives 0.75. At 10.2, the clamp
            // gives 1 and the conversion completes.
            float progress = Mathf.Clamp01(CurrentMimsGuardianCreationTime / MimsGuardianCreationTime);
            MimsGuardianCreationProgress.ProgressValue = progress;

            if (progress >= 1)
            {
                ConvertWorkerIntoGuardian();
                // Turning the binding off here ends the request without any Repay, since that
                // happens only in ActionTaken. Progress returns to the idle -1, and the button is
                // re-enabled from the prerequisites.
                MimsGuardianCreationOnOffBinding.IsOn = false;
                MimsGuardianCreationProgress.ProgressValue = -1;
                MimsGuardianCreationController.EnabledBinding.Enabled = MimsGuardianCreationPrerequisites.IsFulfilled.Value;
            }
        }

        // Same steps for a captured guardian and worker creation.
        if (MimsGuardianCurrentlyConverting.Object != null && !EnergyStorage.IsEmpty)
        {
            float energy = EnergyStorage.GetEnergy(dTime);
            CurrentMimsWorkerCreationTime += energy;

            float progress = Mathf.Clamp01(CurrentMimsWorkerCreationTime / MimsWorkerCreationTime);
            MimsWorkerCreationProgress.ProgressValue = progress;

            if(progress >= 1)
            {
                ConvertGuardianIntoWorker();
                MimsWorkerCreationOnOffBinding.IsOn = false;
                MimsWorkerCreationProgress.ProgressValue = -1;
                MimsWorkerCreationController.EnabledBinding.Enabled = MimsWorkerCreationPrerequisites.IsFulfilled.Value;
            }
        }

        // Callers are ticked every frame, but they are only created, reset or destroyed during a
        // refresh.
        if(WorkerCharacterCaller != null && !WorkerCharacterCaller.IsDestroyed)
        {
            WorkerCharacterCaller.Update(dTime);
        }

        if (GuardianCharacterCaller != null && !GuardianCharacterCaller.IsDestroyed)
        {
            GuardianCharacterCaller.Update(dTime);
        }

        RefreshCallTime -= dTime;

        if (RefreshCallTime <= 0f)
        {
            // A worker is called only while guardian creation is on and no worker is already
            // captured.
            if(MimsWorkerCurrentlyConverting.Object == null && MimsGuardianCreationOnOffBinding.IsOn)
            {
                if(WorkerCharacterCaller == null)
                {
                    WorkerCharacterCaller = new CharacterCaller(new Vector3Transform(InsideArea), CharacterType.MimsWorker, false, true);
                    WorkerCharacterCaller.CanCallCharacterLastConditionDelegate = CanCallWorkerCharacterCondition;
                }

                // A call that ended without a character is restarted at this refresh.
                if (WorkerCharacterCaller.CallingEnded && WorkerCharacterCaller.CalledCharacter == null)
                {
                    WorkerCharacterCaller.Reset();
                }
            }

            if (MimsGuardianCurrentlyConverting.Object == null && MimsWorkerCreationOnOffBinding.IsOn)
            {
                if (GuardianCharacterCaller == null)
                {
                    GuardianCharacterCaller = new CharacterCaller(new Vector3Transform(InsideArea), CharacterType.MimsGuardian, false, true);
                    GuardianCharacterCaller.CanCallCharacterLastConditionDelegate = CanCallGuardianCharacterCondition;
                }

                if (GuardianCharacterCaller.CallingEnded && GuardianCharacterCaller.CalledCharacter == null)
                {
                    GuardianCharacterCaller.Reset();
                }
            }

            // Switching a pipeline off disposes its caller at the next refresh, up to
            // RefreshCallInterval later.
            if(GuardianCharacterCaller != null && !MimsWorkerCreationOnOffBinding.IsOn)
            {
                GuardianCharacterCaller.Destroy();
                GuardianCharacterCaller = null;
            }

            if (WorkerCharacterCaller != null && !MimsGuardianCreationOnOffBinding.IsOn)
            {
                WorkerCharacterCaller.Destroy();
                WorkerCharacterCaller = null;
            }

            // Reloads the countdown so the next refresh comes after RefreshCallInterval seconds.
            RefreshCallTime = RefreshCallInterval;
        }
    }

    private void OnTriggerStay(object sender, TriggerStayEventArgs args)
    {
        // Other colliders in the trigger are ignored unless FindComponentUp finds an
        // ICharacterComponent from their transform.
        ICharacterComponent characterComponent = args.Other.transform.FindComponentUp<ICharacterComponent>();
        if(characterComponent == null)
        {
            return;
        }

        ICharacter character = characterComponent.Character;

        if (WorkerCharacterCaller != null && !WorkerCharacterCaller.IsDestroyed)
        {
            // Capture needs the call to have ended and the arriving character to be exactly the
            // one called. Other characters passing through are ignored.
            if (WorkerCharacterCaller.CallingEnded && WorkerCharacterCaller.CalledCharacter == character)
            {
                MimsWorkerCurrentlyConverting.Object = character;
                // The captured character stays disabled during conversion and is re-enabled only
                // by OnDestroy. The caller is then dropped and the energy timer reset to 0.
                MimsWorkerCurrentlyConverting.Object.Enabled = false;
                WorkerCharacterCaller.Destroy();
                WorkerCharacterCaller = null;

                CurrentMimsGuardianCreationTime = 0f;
                // Disabled for the length of the conversion so the button cannot toggle the
                // request or repay its costs midway. OnUpdate re-enables it at completion.
                MimsGuardianCreationController.EnabledBinding.Enabled = false;
            }
        }

        if (GuardianCharacterCaller != null && !GuardianCharacterCaller.IsDestroyed)
        {
            if (GuardianCharacterCaller.CallingEnded && GuardianCharacterCaller.CalledCharacter == character)
            {
                MimsGuardianCurrentlyConverting.Object = character;
                MimsGuardianCurrentlyConverting.Object.Enabled = false;
                GuardianCharacterCaller.Destroy();
                GuardianCharacterCaller = null;

                CurrentMimsWorkerCreationTime = 0;
                // Same lockout for worker creation while a guardian is being converted.
                MimsWorkerCreationController.EnabledBinding.Enabled = false;
            }
        }
    }

    /// <summary>
    /// Spawns the replacement through a CreateCharacter broadcast at InsideArea's position and
    /// rotation, then destroys the captured worker.
    /// </summary>
    private void ConvertWorkerIntoGuardian()
    {
        IVector3 convertPosition = new Vector3Transform(InsideArea);
        IQuaternion convertRotation = new QuaternionTransform(InsideArea);

        CharacterCreationData charecterCreationData = new CharacterCreationData();
        charecterCreationData.CharacterType = CharacterType.MimsGuardian;

        Messenger.Broadcast(MessangerMessage.CreateCharacter, new CreateCharecterMessage(charecterCreationData, convertPosition, convertRotation, null));

        MimsWorkerCurrentlyConverting.Object.Destroy();
    }

    /// <summary>
    /// Mirror of ConvertWorkerIntoGuardian: spawns a MimsWorker and destroys the captured guardian.
    /// </summary>
    private void ConvertGuardianIntoWorker()
    {
        IVector3 convertPosition = new Vector3Transform(InsideArea);
        IQuaternion convertRotation = new QuaternionTransform(InsideArea);

        CharacterCreationData charecterCreationData = new CharacterCreationData();
        charecterCreationData.CharacterType = CharacterType.MimsWorker;

        Messenger.Broadcast(MessangerMessage.CreateCharacter, new CreateCharecterMessage(charecterCreationData, convertPosition, convertRotation, null));

        MimsGuardianCurrentlyConverting.Object.Destroy();
    }
}
