/*
 * Drives a cutscene from a legacy Animation timeline clip. Awake indexes by name every descendant
 * object that carries an ICutsceneActionComponent, and DoAction runs all actions on the container
 * picked by name. Actions share data through a name-keyed registry of objects. The cutscene ends
 * when the timeline stops playing, when Stop is called, or on a cancel message if endOnCancel is
 * set. Ending cleans up the actions, restores the time scale, activates follow-up objects, raises
 * CutsceneEnded and destroys this GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CutsceneControllerComponent : MonoBehaviour, ICutsceneController 
{
    // EVENTS --------------------------------------------------------------

    public event System.EventHandler CutsceneEnded;

    // INTERFACE -----------------------------------------------------------
    
    public AnimationClip cutsceneTimelineClip;
    public GameObjectsActivation activateOnCutsceneStart;
    public GameObjectsActivation deactivateOnCutsceneStart;
    public GameObject[] activateWhenFinished;

	public bool endOnCancel = false;

    public bool changeTimeScale = true;

    // PROPERTIES PRIVATE --------------------------------------------------

    Dictionary<string, GameObject> CutsceneScriptsContainers
    {
        get;
        set;
    }

    AnimationState CutsceneTimelineAnimation
    {
        get;
        set;
    }

    Dictionary<string, object> RegisteredObjects
    {
        get;
        set;
    }

    float PreservedTimeScale
    {
        get;
        set;
    }

    float PreservedFixedDeltaTime
    {
        get;
        set;
    }

    // PUBLIC --------------------------------------------------------------

    #region ICutsceneController regiostration

    public void RegisterObject(string name, object obj)
    {
        if(string.IsNullOrEmpty(name))
            throw new GameException("name cannot be null or empty");
        
        // RegisteredObjects is created in Awake, so registration has to happen after Awake has
        // run.
        if(RegisteredObjects.ContainsKey(name))
            throw new GameException("name must be unique, duplication of: " + name);
        
        RegisteredObjects.Add(name, obj);
    }

    public void DeregisterObject(string name)
    {
        if(ContainsObject(name) == false)
            throw new GameException("object with name: " + name + " was not registered.");
        
        RegisteredObjects.Remove(name);
    }

    public object GetObject(string name)
    {
        if(ContainsObject(name) == false)
            throw new GameException("object with name: " + name + " is not registered.");
        
        return RegisteredObjects[name];
    }

    public T GetObject<T>(string name)
    {
        object obj = GetObject(name);
        
        // A null stored value fails this check too, since is returns false for null.
        if(obj is T == false)
            throw new GameException("object with name: " + name + " is not of type: " + typeof(T).Name);

        return (T)obj;
    }
    
    public bool ContainsObject(string name)
    {
        return RegisteredObjects.ContainsKey(name);
    }

    #endregion

    #region ICutsceneController

    public void DoAction(string scriptsContianer)
    {
        GameObject scriptsContainer = null;

        // Keys are GameObject names taken in Awake, so only the first of several same-named
        // containers can be reached.
        if(CutsceneScriptsContainers.TryGetValue(scriptsContianer, out scriptsContainer) == false)
            throw new GameException("Object of name: '" + scriptsContianer + "' not present or don't have component of type: " + typeof(ICutsceneActionComponent).Name);

        // Inactive containers are logged and skipped rather than thrown on, so the cutscene keeps
        // playing.
        if(scriptsContainer.activeInHierarchy == false)
        {
            Debug.LogError("GameObject: " + scriptsContainer.name + " not active, skipping");
            return;
        }

        ICutsceneActionComponent[] scripts = scriptsContainer.GetComponents<ICutsceneActionComponent>();

        foreach(var script in scripts)
        {
            script.DoAction(this);
        }
    }
    

    public bool IsPaused
    {
        get
        {
            // Paused means the timeline speed is exactly 0, and setting false resumes at speed 1
            // whatever speed was used before. The state exists only after StartCutscene assigns
            // it.
            return CutsceneTimelineAnimation.speed == 0;
        }   
        set
        {
            CutsceneTimelineAnimation.speed = value ? 0 : 1;
        }
    }

	public void StopCutscene()
	{
		animation.Stop();
	}

    #endregion


    // MONO ----------------------------------------------------------------

    void Awake()
    {
        this.CutsceneScriptsContainers = new Dictionary<string, GameObject>();
        this.RegisteredObjects = new Dictionary<string, object>();

        // When two containers share a name, the first one found is kept and later ones are
        // skipped.
        var components = ObjectUtils.FindComponentsDown<ICutsceneActionComponent>(transform);

        foreach(var component in components)
        {
            var container = component.gameObject;
            
            if(CutsceneScriptsContainers.ContainsKey(container.name))
            {
                continue;
            }

            CutsceneScriptsContainers.Add(container.name, container);
        }
    }

    // Use this for initialization
    void Start () 
    {
        // The current time scale and fixed step are saved before StartCutscene overrides them, so
        // that EndCutscene can put them back.
        if(changeTimeScale)
        {
            PreservedTimeScale = Time.timeScale;
            PreservedFixedDeltaTime = Time.fixedDeltaTime;
        }

        // The coroutine yields on WaitForSeconds before calling StartCutscene, so even with delay
        // 0 the cutscene starts after Start has returned.
        StartCoroutine(WaitAndSetToCinematics(0));
    }

    private IEnumerator WaitAndSetToCinematics(float delay)
    {
        yield return new WaitForSeconds(delay);

        StartCutscene();

        yield return null;
    }

    void Update()
    {
        // Natural end: once the cutscene has started, a timeline that is no longer playing
        // triggers the end sequence.
        if(IsRunning == true && animation.isPlaying == false)
        {
            EndCutscene();
        }
    }

    
    void StartCutscene()
    {
        Debug.Log("Cutscene Started " + gameObject.name);


        // Activate some objects in current scene
        activateOnCutsceneStart.Activate();
        deactivateOnCutsceneStart.Deactivate();

        if(changeTimeScale)
        {
            // Forces normal speed for the cutscene whatever the game's current speed is.
            Time.timeScale = 1f;
            Time.fixedDeltaTime = GameRoot.Instance.Config.DefaultFixedDeltaTime;
        }

        var timelineAnimation = ObjectUtils.AddOrRetriveComponent<Animation>(this.gameObject);

        // Adds the timeline clip to the Animation if needed, then takes its state by clip name;
        // that state backs IsPaused.
        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(animation, cutsceneTimelineClip);
        CutsceneTimelineAnimation = animation[cutsceneTimelineClip.name];
        CutsceneTimelineAnimation.speed = 1;
        CutsceneTimelineAnimation.weight = 1;
        CutsceneTimelineAnimation.enabled = true;

		if(endOnCancel)
		{
			// The listener is added only when endOnCancel is set, which matches the conditional
			// removal in EndCutscene.
			Messenger.AddListener<CancelActionMessage>(MessangerMessage.CancelAction, PerformCancelAction);
		}

        this.IsRunning = true;
    }

    void EndCutscene()
    {
        // This guard makes a second end call harmless, for example a cancel message followed by
        // the Update check.
        if(IsRunning == false)
            return;
        
        Debug.Log("Cutscene Ended " + gameObject.name);
        
        this.IsRunning = false;

        if(endOnCancel)
			Messenger.RemoveListener<CancelActionMessage>(MessangerMessage.CancelAction, PerformCancelAction);

        CutsceneTimelineAnimation.speed = 0;

        // Every indexed container gets CleanUp on each of its actions, which reaches OnCleanUp
        // only for actions whose DoAction ran.
        foreach(var container in CutsceneScriptsContainers)
        {
            if(container.Value == null)
            {
                throw new GameException(string.Format("GameObject with ICutsceneActionComponent was null: {0}", container.Key));
            }
            
            var actions = container.Value.GetComponents<ICutsceneActionComponent>();
            foreach(var action in actions)
            {
                action.CleanUp();
            }
        }

        // The registry is cleared only after every action has cleaned up, so registered objects
        // stay in place during cleanup.
        RegisteredObjects.Clear();

        if(changeTimeScale)
        {
            Time.timeScale = this.PreservedTimeScale;
            Time.fixedDeltaTime = this.PreservedFixedDeltaTime;
        }

        foreach(var obj in activateWhenFinished)
        {
            if(obj != null)
                obj.SetActive(true);
        }

        // Listeners are notified before the destroy request below, while the controller is still
        // intact.
        if(CutsceneEnded != null)
            CutsceneEnded(this, System.EventArgs.Empty);

        // top down dependence destruction, just to clean up a bit
        ObjectUtils.Destroy(this.gameObject);
    }
    

	private void PerformCancelAction(CancelActionMessage message)
	{
		EndCutscene();
	}

	public void Play()
	{
		StartCutscene();
	}

	public void Stop()
	{
		EndCutscene();
	}

	public bool IsRunning
	{
		get;
		protected set;
	}



    
    
}
