/*
 * Base class whose Unity callbacks and public selection calls forward to protected virtual hooks.
 * By default the hooks do nothing and every object reports itself selectable, so subclasses
 * override only what they need.
 */
using UnityEngine;


public class SelectionAwareComponent : MonoBehaviour
{
    void Awake()
    {
        OnAwake();
    }
    
    protected virtual void OnAwake()
    {
    }
    
    void Start()
    {
        OnStart();
    }
    
    protected virtual void OnStart()
    {
    }
    
    public bool IsSelectable()
    {
        return OnIsSelectable();
    }
    
    protected virtual bool OnIsSelectable()
    {
        return true;
    }
    
    public void Select()
    {
        OnSelect();
    }
    
    protected virtual void OnSelect()
    {
    }
}
