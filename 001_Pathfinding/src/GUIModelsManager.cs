/*
 * A registry of GUI models keyed by string name, filled with a default set when it is constructed.
 * The enum-keyed overloads convert the enum value to its name and delegate to the string versions.
 * Registration rejects empty names, null models and duplicate names, and it raises
 * GUIModelRegistered after each successful add. LateUpdate forwards the frame time to the
 * electricity accumulation model, the only model also kept in a property.
 */
using System;
using System.Collections.Generic;

public class GUIModelsManager {

    #region Fields

    private Dictionary<string, GUIModel> guiModels = new Dictionary<string, GUIModel>();

    #endregion // Fields

    #region Events

    public event EventHandler<GUIModelRegisteredEventArgs> GUIModelRegistered;

    #endregion // Events

    #region Properties

    private ElectricityAccumulationGUIModel ElectricityAccumulation { get; set; }

    #endregion // Properties

    #region Constructors

    public GUIModelsManager() {
        // The defaults are registered inside the constructor, before anyone can subscribe, so no
        // handler ever sees these registrations.
        RegisterDefaultModels();
    }

    #endregion // Constructors

    #region Methods

    private void RegisterDefaultModels() {
        RegisterModel(GameGUIModels.InGameMenuOpen, new InGameMenuOpenGUIModel());
        RegisterModel(GameGUIModels.InGameMenuResumeButton, new SimpleActionGUIModel());
        RegisterModel(GameGUIModels.InGameMenuRestartButton, new SimpleActionGUIModel());
        RegisterModel(GameGUIModels.InGameMenuExitButton, new SimpleActionGUIModel());
        RegisterModel(GameGUIModels.InGameMenuControlsButton, new SimpleActionGUIModel());

        RegisterModel(GameGUIModels.ObjectivesInfoWindowOpen, new ObjectivesInfoWindowOpenGUIModel());
        RegisterModel(GameGUIModels.IslandInfoWindowOpen, new IslandInfoWindowOpenGUIModle());

        RegisterModel(GameGUIModels.SelectNextGuardian, new SelectNextCharacterOfTypeGUIModel(new CharacterType[] { CharacterType.MimsGuardian }));
        RegisterModel(GameGUIModels.SelectNextWorker, new SelectNextCharacterOfTypeGUIModel(new CharacterType[] { CharacterType.MimsWorker }));
        // This one model cycles through several special character types, not just one.
        RegisterModel(GameGUIModels.SelectNextSpecialCharacter, new SelectNextCharacterOfTypeGUIModel(new CharacterType[] { CharacterType.MimsCaptain, CharacterType.MimsFarmer, CharacterType.MimsOfficer, CharacterType.MimsShaman, CharacterType.Astronaut }));

        // The assignment inside the argument both keeps the instance for LateUpdate and registers
        // it.
        RegisterModel(GameGUIModels.ElectricityAccumulation, ElectricityAccumulation = new ElectricityAccumulationGUIModel());
        RegisterModel(GameGUIModels.ElectricityCapacity, new ElectricityCapacityGUIModel());
    }

    public void RegisterModel(GameGUIModels name, GUIModel model) {
        RegisterModel(name.ToString(), model);
    }

    public void RegisterModel(string name, GUIModel model) {
        if (string.IsNullOrEmpty(name)) {
            throw new GameException("name cannot be null or empty!");
        }
        if (model == null) {
            throw new ArgumentNullException("model");
        }
        // A repeated name throws instead of replacing the model already stored.
        if (guiModels.ContainsKey(name)) {
            throw new GameException("GUIModel of name " + name + " already registered!");
        }
        guiModels.Add(name, model);
        // The event is raised only after the model has been added, so handlers can already look it
        // up.
        if (GUIModelRegistered != null) {
            GUIModelRegistered(this, new GUIModelRegisteredEventArgs(name, model));
        }
    }

    /// <summary>
    /// A lookup that does not throw: it returns false and leaves model null when the name is
    /// absent.
    /// </summary>
    public bool TryGetModel(string name, out GUIModel model) {
        return guiModels.TryGetValue(name, out model);
    }

    public GUIModel GetModel(string modelName) {
        try {
            return guiModels[modelName];
        } catch (KeyNotFoundException) {

            // A missing key is rethrown as a GameException that includes the requested name.
            throw new GameException(
                string.Format("GUIModel not found in registered models. Model name: {0} ", modelName));
        }
    }

    public GUIModel GetModel(GameGUIModels modelName) {
        return GetModel(modelName.ToString());
    }

    public void LateUpdate(float dTime) {
        // This relies on the default registration having set ElectricityAccumulation in the
        // constructor.
        ElectricityAccumulation.LateUpdate(dTime);
    }

    #endregion // Methods
}
