/*
 * Runs the action of the BaseGUIModelBasedControlComponent on the same object once each time every
 * key in shortcutKeys is held down together. Start looks up that component and throws if it is
 * missing. Update polls the keys every frame and runs the action again only after the combination
 * has been released.
 */
using UnityEngine;

public class ActionShortcutForGUIModelBasedControlComponent : MonoBehaviour
{
    private BaseGUIModelBasedControlComponent GUIModelControl { get; set; }

    public KeyCode[] shortcutKeys;

    public bool disabledWhenGamePaused = true;

	// Use this for initialization
	void Start ()
    {
        GUIModelControl = gameObject.SafeGetComponent<BaseGUIModelBasedControlComponent>();
        if(GUIModelControl == null)
        {
            throw new MissingComponentException("BaseGUIModelBasedControlComponent");
        }
    }

    private bool ShortcutPerformed { get; set; }
	
	// Update is called once per frame
	void Update ()
    {
        // While the game is paused and this flag is set, the shortcut is ignored.
        // ShortcutPerformed keeps its value, so a combination held through the pause does not fire
        // again on resume.
        if(disabledWhenGamePaused && GameRoot.Instance.IsGamePaused)
        {
            return;
        }

        if(shortcutKeys.Length == 0)
        {
            return;
        }

        bool keysPerformed = true;
        foreach(var key in shortcutKeys)
        {
            // The AND stops at the first key that is not held, so the combination counts only when
            // all keys are down in the same frame.
            keysPerformed &= Input.GetKey(key);
            if(!keysPerformed)
            {
                break;
            }
        }

        if(keysPerformed)
        {
            // Holding the keys for many frames calls DoAction once.
            if(!ShortcutPerformed)
            {
                ShortcutPerformed = true;
                GUIModelControl.DoAction(false);
            }
        }
        else
        {
            ShortcutPerformed = false;
        }
	}
}
