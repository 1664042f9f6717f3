/*
 * Base for components that can be shown or hidden and that report when either state is fully
 * reached.
 */
using UnityEngine;

public abstract class ShowHideComponent : MonoBehaviour
{
    public abstract bool IsFullyShown { get; }
    public abstract bool IsFullyHidden { get; }

    public abstract void Show();
    public abstract void Hide();
}
