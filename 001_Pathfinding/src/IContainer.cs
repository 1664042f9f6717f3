/*
 * GUI control holding child controls, with add overloads for one child, an enumerable or an array,
 * removal, a contains check and listing.
 */
using System.Collections.Generic;
public interface IContainer : IControl, IDestroyable, IDestroyed
{
    bool ContainsChild(IControl child);
    void AddChild(IControl child);
    void AddChildren(IEnumerable<IControl> children);
    void AddChildren(IControl[] children);
    void RemoveChild(IControl child);
    IControl[] GetChildren();
}
