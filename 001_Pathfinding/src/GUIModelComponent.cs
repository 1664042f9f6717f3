/*
 * Registers a GUI model with the game root's models manager during Awake. A subclass sets GUIModel
 * in its OnAwake override and then calls this base version. The base resolves the name, throws
 * GameException if the name is empty or the model is null, and registers the model.
 */
using UnityEngine;

public class GUIModelComponent : IGUIModelProviderComponent 
{
    public string registerName;

    public GUIModel GUIModel { protected set; get; }

    public override GUIModel GetGUIModel()
    {
        return GUIModel;
    }

    private void Awake()
    {
        OnAwake();
    }

    protected virtual void OnAwake()
    {
        GUIModelNameProviderComponent guiModelNameProvider = gameObject.GetComponent<GUIModelNameProviderComponent>();
        // A registerName typed in the Inspector wins. A sibling name provider is asked only when
        // registerName is empty, and the provider itself throws if it yields no name.
        if (string.IsNullOrEmpty(registerName) && guiModelNameProvider != null)
            registerName = guiModelNameProvider.GetGUIModelName();

        if (string.IsNullOrEmpty(registerName))
            throw new GameException("registerName cannot be Null or Empty!");

        if (GUIModel == null)
            throw new GameException("GUIModel has to be !=Null before exiting OnAwake!");

        // Registration sits last, so a subclass that adds bindings after calling base.OnAwake
        // changes the model that is already registered.
        GameRoot.Instance.GUIModelsManager.RegisterModel(registerName, GUIModel);
    }

    private void Start()
    {
        OnStart();
    }

    protected virtual void OnStart() { }
}
