/*
 * Feeds the current orders menu model into proxy GUI models found under a parent transform. Start
 * fetches the collapse model and its on/off binding, indexes every ProxyGUIModelComponent below
 * the parent by registerName, and listens for provider-change messages. On a provider change, the
 * component detaches and resets the old provider, attaches the new one, and pushes its current
 * model. On each model change, the component switches the collapse binding on only if a model
 * exists, clears every proxy, and points each item's proxy at that item's GUI model.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OrdersMenuModelGUIComponent : MonoBehaviour
{
    public Transform findComponentsParent;
    public string collapseGUIModelName;

    private IOrdersMenuModelProvider OrdersMenuModelProvider { set; get; }
    private IOrdersMenuModel OrdersMenuModel { set; get; }
    private GUIModel GUIModel { get; set; }
    private OnOffBinding OnOffBinding { get; set; }
    private Dictionary<string, ProxyGUIModel> ProxyGUIModelsDict { get; set; }

    private void Awake()
    {
        // With no parent assigned, the search for proxies starts at this object.
        if (findComponentsParent == null)
            findComponentsParent = transform;

        // Created in Awake so the dictionary exists before Start fills it.
        ProxyGUIModelsDict = new Dictionary<string, ProxyGUIModel>();
    }

    private void Start()
    {
        // Looked up in Start, after the Awake calls in which GUIModelComponent registers models by
        // name.
        GUIModel = GameRoot.Instance.GUIModelsManager.GetModel(collapseGUIModelName);

        Messenger.AddListener<ValueChangedMessage<IOrdersMenuModelProvider>>(MessangerMessage.OrdersMenuModelProviderChanged, OrdersMenuModelProviderChanged);

        List<ProxyGUIModelComponent> proxyComponents = findComponentsParent.FindComponentsDown<ProxyGUIModelComponent>();
        foreach (ProxyGUIModelComponent proxyComponent in proxyComponents)
        {
            try
            {
                // Dictionary.Add throws ArgumentException on a duplicate key. It is rethrown as a
                // GameException that names the proxy registered twice.
                ProxyGUIModelsDict.Add(proxyComponent.registerName, proxyComponent.ProxyGUIModel);
            }
            catch (ArgumentException)
            {
                throw new GameException("Name already registered: " + proxyComponent.registerName);
            }
        }

        // Because of the as-cast, a binding that implements IOnOffBinding but is not an
        // OnOffBinding also ends in MissingBindingException.
        OnOffBinding = GUIModel.GetBinding<IOnOffBinding>() as OnOffBinding;
        if (OnOffBinding == null)
            throw new MissingBindingException(typeof(OnOffBinding));
    }

    private void OrdersMenuModelProviderChanged(ValueChangedMessage<IOrdersMenuModelProvider> message)
    {
        if (OrdersMenuModelProvider != null)
        {
            // The old provider is detached before Reset, so any change event that Reset raises is
            // not handled here.
            OrdersMenuModelProvider.OrdersMenuModelChanged -= OrdersMenuModelChanged;
            OrdersMenuModelProvider.Reset();
        }

        OrdersMenuModelProvider = message.Value;

        if (OrdersMenuModelProvider != null)
            OrdersMenuModelProvider.OrdersMenuModelChanged += OrdersMenuModelChanged;

        // A null provider gives a null model, which switches the menu off and leaves every proxy
        // unbound.
        IOrdersMenuModel model = OrdersMenuModelProvider == null ? null : OrdersMenuModelProvider.OrdersMenuModel;
        // Called directly so the new provider's current model shows at once instead of waiting for
        // the provider's next event.
        OrdersMenuModelChanged(OrdersMenuModelProvider, new ValueChangedEventArgs<IOrdersMenuModel>(model));
    }

    private void OrdersMenuModelChanged(object sender, ValueChangedEventArgs<IOrdersMenuModel> args)
    {
        OrdersMenuModel = args.Value;
        OnOffBinding.IsOn = OrdersMenuModel != null;

        // Clearing first means any proxy that no item in the new model names stays unbound.
        ClearMenuBindings();
        if (OrdersMenuModel != null)
        {
            BindMenuModel(OrdersMenuModel);
        }
    }

    private void ClearMenuBindings()
    {
        foreach (ProxyGUIModel proxyGUIModel in ProxyGUIModelsDict.Values)
        {
            proxyGUIModel.CurrentGUIModel = null;
        }
    }

    private void BindMenuModel(IOrdersMenuModel ordersMenuModel)
    {
        if (ordersMenuModel == null)
            throw new ArgumentNullException("ordersMenuModel");

        // Reads the OrdersMenuModel property rather than the parameter. From
        // OrdersMenuModelChanged both hold the same value.
        foreach (IOrdersMenuModelItem item in OrdersMenuModel.Items)
        {
            ProxyGUIModel proxyGui;
            // Every item name must match a proxy's registerName. An unknown name throws part-way
            // through, and the items bound before it stay bound.
            if (!ProxyGUIModelsDict.TryGetValue(item.GUIModelName, out proxyGui))
                throw new GameException(string.Format("GUIModel named '{0}' was not present in proxyGUIModelsDictionary", item.GUIModelName));

            proxyGui.CurrentGUIModel = item.GUIModel;
        }
    }
}
