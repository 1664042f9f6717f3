/*
 * Base cutscene action. The controller calls DoAction, which runs OnDoAction and then marks the
 * action initialized; at cutscene end, CleanUp calls OnCleanUp only for initialized actions.
 * Unity's Awake, Start and Update are forwarded to virtual hooks for subclasses.
 */
using UnityEngine;

public class ICutsceneActionComponent : MonoBehaviour 
{
    // PROPERTIES ----------------------------------------------------------

	public bool Initialized
	{
		get;
		protected set;
	}

    // PUBLIC --------------------------------------------------------------

	public void DoAction(ICutsceneController controller)
	{
		OnDoAction(controller);
		// This is set after OnDoAction, so an action whose OnDoAction threw is never cleaned up.
		Initialized = true;
	}



    // OVERRIDE ------------------------------------------------------------

	public void CleanUp()
	{
		if(Initialized == true)
			OnCleanUp();
	}


    // MONO ----------------------------------------------------------------

    void Awake()
    {
        OnAwake();
    }

    void Start()
    {
        OnStart();
    }

    void Update()
    {
        OnUpdate();
    }

    
	protected virtual void OnDoAction(ICutsceneController controller)
	{
        Debug.Log("DoAction " + GetType().Name + " on " + gameObject.name);
	}

	protected virtual void OnCleanUp()
	{

	}

    protected virtual void OnAwake()
    {

    }

    protected virtual void OnStart()
    {
        
    }

    protected virtual void OnUpdate()
    {
        
    }
}
