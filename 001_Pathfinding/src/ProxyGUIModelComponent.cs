/*
 * Creates a ProxyGUIModel and registers it as this component's model. It is exposed with its own
 * type so other code can change what the proxy points at.
 */
using UnityEngine;

public class ProxyGUIModelComponent : GUIModelComponent 
{
    public ProxyGUIModel ProxyGUIModel { protected set; get; }

    protected override void OnAwake()
    {
        ProxyGUIModel = new ProxyGUIModel();
        GUIModel = ProxyGUIModel;
        base.OnAwake();
    }
}
