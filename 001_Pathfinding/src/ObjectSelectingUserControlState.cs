/*
 * Handles clicking on world objects to select them. A primary action raycasts from the mouse
 * through the selecting layers, finds the orders menu provider above the hit collider and
 * publishes it to the shared socket. It then either hands the click to a SelectionAwareComponent
 * or records the owner as the selection, broadcasting the new menu and selected object and playing
 * a selection sound. Deselection happens on empty clicks, on Exit and whenever the socket's object
 * becomes null. Cancel moves to the in-game menu when nothing is selected and to the default state
 * otherwise.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// State updates the current selection
/// </summary>
public class ObjectSelectingUserControlState : IUserControlState {
    /// <summary>
    /// Currently selected owner; null means no selection, which also decides where CancelAction
    /// leads.
    /// </summary>
    private GameObject selectedObject;

    /// <summary>
    /// Initializes a new instance of the <see cref="ObjectSelectingUserControlState" /> class.
    /// </summary>
    public ObjectSelectingUserControlState()
    {
        OrdersMenuModelProvider = Sockets.GetSocket<IOrdersMenuModelProvider>();
        // The socket subscription is made once at construction, independent of Enter and Exit.
        OrdersMenuModelProvider.ObjectChanged += OrdersMenuModelProvider_ObjectChanged;
    }

    private ISocket<IOrdersMenuModelProvider> OrdersMenuModelProvider { get; set; }

    #region IUserControlState implementation

    public void Enter() {

        Messenger.AddListener<PerformActionMessage>(MessangerMessage.PerformAction, PerformAction);
        Messenger.AddListener<PerformActionMessage>(MessangerMessage.PerformSecondaryAction, PerformSecondaryAction);
        Messenger.AddListener<CancelActionMessage>(MessangerMessage.CancelAction, CancelAction);

        // The cursor manager is used only once the game root is initialized, so entering this
        // state earlier skips it.
        if(GameRoot.Instance.IsInitialized) {
            GameRoot.Instance.CursorsManager.SetCursor(GameCursor.Normal);
        }
        Messenger.Broadcast(MessangerMessage.SetHUDState, new SetStateMessage<HUDState>(HUDState.Normal));
    }

    public void Exit() {
        Messenger.RemoveListener<PerformActionMessage>(MessangerMessage.PerformAction, PerformAction);
        Messenger.RemoveListener<PerformActionMessage>(MessangerMessage.PerformSecondaryAction, PerformSecondaryAction);
        Messenger.RemoveListener<CancelActionMessage>(MessangerMessage.CancelAction, CancelAction);

        DeselectObject();
    }

    private void PerformAction(PerformActionMessage message) {
        GameObject owner = null;
        // The socket is updated before any selection logic, so it holds whatever provider lies
        // under the mouse, even when a SelectionAwareComponent takes the click.
        OrdersMenuModelProvider.Object = GetCurrentOrdersMenuModelProvider(ref owner);
        if(owner != null) {
            // check if the selection was not captured by the selection aware component
            var selectionAwareComponent = owner.transform.FindComponentUp<SelectionAwareComponent>();
            // A SelectionAwareComponent consumes the click whether or not it is selectable, so its
            // object never becomes the regular selection.
            if(selectionAwareComponent != null) {
                if(selectionAwareComponent.IsSelectable()) {
                    selectionAwareComponent.Select();
                }
                return;
            }
        }

        if(owner != null && OrdersMenuModelProvider.Object != null) {
            SelectObject(owner, OrdersMenuModelProvider.Object);
        }

        // if there is no orders menu model provider, consider no object selected
        if(owner == null){
            // A click on nothing, or on an object without a provider component, clears the
            // selection.
            DeselectObject();
        }
    }

    /// <summary>
    /// With a selection, the secondary action goes through the input manager's cancel; CancelAction
    /// then switches to the default state.
    /// </summary>
    private void PerformSecondaryAction(PerformActionMessage message) {
        if(selectedObject != null) {
            GameRoot.Instance.InputManager.InitiateCancelAction();
        }
    }    

    private void OrdersMenuModelProvider_ObjectChanged(object sender, SocketObjectChangedEventArgs<IOrdersMenuModelProvider> args) {
        if(args.NewObject == null) {
            DeselectObject();
        }
    }

    private void CancelAction(CancelActionMessage message) {
        if(selectedObject == null) {
            GameRoot.Instance.UserControlState = new InGameMenuUserControlState();
        } else {
            GameRoot.Instance.UserControlState = new DefaultUserControlState();
        }
    }

    /// <summary>
    /// Returns the provider of the first object under the mouse on the selecting layers and writes
    /// that object to owner. With no main camera it returns null and leaves owner unchanged; when
    /// nothing with a provider component is hit, it returns null and sets owner to null.
    /// </summary>
    private IOrdersMenuModelProvider GetCurrentOrdersMenuModelProvider(ref GameObject owner) {
        var camera = GameRoot.Instance.CameraManager.MainCamera.Value;
        if(camera == null) {
            return null;
        }

        var layerMask = GameRoot.Instance.Config.SelectingLayerMask;
        owner = null;

        Vector3 inputPosition = Input.mousePosition;
        var ray = camera.ScreenPointToRay(inputPosition);
        RaycastHit hit;
        var raycastResult = Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask);
        IOrdersMenuModelProvider ordersMenuModelProviderComponent = null;
        if(raycastResult) {
            var component = hit.collider.transform.FindComponentUp<OrdersMenuModelProviderComponent>();
            if(component != null) {
                owner = component.gameObject;
                ordersMenuModelProviderComponent = component.OrdersMenuModelProvider;
            }
        }
        return ordersMenuModelProviderComponent;
    }

    private ISoundData LastVoiceSoundData { get; set; }

    private void SelectObject(GameObject gameObject, IOrdersMenuModelProvider objectMenuModelProvider) {
        // Broadcasts and sounds fire only when the selection changes; clicking the same object
        // again skips them.
        if(this.selectedObject != gameObject) {
            this.selectedObject = gameObject;
            Messenger.Broadcast(MessangerMessage.OrdersMenuModelProviderChanged,
                new ValueChangedMessage<IOrdersMenuModelProvider>(objectMenuModelProvider));

            Messenger.Broadcast(MessangerMessage.SelectedObjectChanged,
                new ValueChangedMessage<GameObject>(this.selectedObject));

            var voiceSoundPlayed = false;
            if(selectedObject != null) {
                var baseCharacterComponent = selectedObject.transform.FindComponentUp<BaseCharacterComponent>();
                if(baseCharacterComponent != null && baseCharacterComponent.Character != null) {
                    var selectionSoundInfo = baseCharacterComponent.Character.CharacterModel.CharacterSelectedSoundInfo;
                    if(selectionSoundInfo != null) {
                        // Set even when the voice is skipped below, so a character with a
                        // selection voice never falls back to the generic select sound.
                        voiceSoundPlayed = true;

                        // A new voice starts only once the previous one is destroyed, so rapid
                        // reselection does not stack voice lines.
                        if(LastVoiceSoundData == null || LastVoiceSoundData.IsDestroyed) {
                            LastVoiceSoundData = GameRoot.Instance.SoundManager.PlaySound(selectionSoundInfo);
                        }
                    }
                }
            }

            if(voiceSoundPlayed == false) {
                var soundInfo = new SoundInfo(SoundName.ObjectSelect, true);
                soundInfo.IgnoreTimeScale = true;
                GameRoot.Instance.SoundManager.PlaySound(soundInfo);
            }
        }

        // Runs on every call and shows the command border only for structures that are commands;
        // an object without a StructureComponent leaves the border as it was.
        if(selectedObject != null) {
            var structureComponent = selectedObject.GetComponent<StructureComponent>();
            if(structureComponent != null) {
                Messenger.Broadcast(MessangerMessage.CommandBorderSetState, new SetStateMessage<bool>((structureComponent.Structure is ICommand)));
            }
        }
    }
    private void DeselectObject() {
        if(this.selectedObject != null) {
            this.selectedObject = null;
            Messenger.Broadcast(MessangerMessage.OrdersMenuModelProviderChanged, new ValueChangedMessage<IOrdersMenuModelProvider>(null));
            Messenger.Broadcast(MessangerMessage.SelectedObjectChanged, new ValueChangedMessage<GameObject>(null));
        }
        // The border is switched off even when nothing was selected.
        Messenger.Broadcast(MessangerMessage.CommandBorderSetState, new SetStateMessage<bool>(false));
    }

    #endregion
}
