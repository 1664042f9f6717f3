using UnityEngine;
using Steamworks;

/// <summary>
/// Shows a randomly chosen trailer on a screen mesh and opens that game's store page in the Steam
/// overlay when the screen is clicked.
/// </summary>
public class CrossPromoTrailerManager : MonoBehaviour {

    #region CrossPromoGame
    /// <summary>
    /// Serializable so the private array of these structs can be filled in the Inspector.
    /// </summary>
    [System.Serializable]
    private struct	CrossPromoGame
    {
        public string videoFileName;
        public int		steamAppId;
    }
    #endregion


    #region Variables
    // in the editor, let the designer drag and drop one reference per game
    [SerializeField]
    private CrossPromoGame[]		crossPromoGames;

    // the color to highlight menu items by
    [SerializeField]
    private Color				highlightColor = Color.green;

    // the mesh behind the trailer screen, tinted when highlighted
    [SerializeField]
    private MeshRenderer		backgroundMeshRenderer;

    // the mesh which has the trailer video playing on it
    [SerializeField]
    private MeshRenderer		screenMeshRenderer;

    /// <summary>
    /// Kept so OnDestroy can unload the asset loaded in Start.
    /// </summary>
    private MovieTexture		movieTexture;

    // we have to track the status of steamAPI so we don't reinitialize it
    // we make it static so it gets persisted across the game
    private static bool				steamAPIInitialized = false;

    // a copy of the struct previously stored in the crossPromoGames array
    private CrossPromoGame currentGameChosenForVideoPlayer;

    private bool isMouseOver = false;
    #endregion




    #region Unity Callbacks
    // default monobehaviour method: called when we instantiate the object
    void Awake () {
		// Stops before any setup that would use missing renderers. CheckReferences has already
		// disabled the component.
		if (!CheckReferences())
		{
			return;
		}
	
		InitializeMouseCollider();

		// The restart check runs before Init, because the game may quit here instead.
		AttemptToStartSteamClientIfNotAlreadyRunning();
		InitializeTheSteamAPI();
	}



	// default monobehaviour method: same as awake but down the pipe after everything's been set up
	void Start () {
        // Start only runs if Awake left the component enabled, so the game array is non-empty
        // here.
        LoadAndPlayRandomTrailerVideo();
	}


	
	// default monobehaviour method: called when we destroy the object
	void OnDestroy () {
        UnloadTrailerVideoFromMemory();
	}
    #endregion


    private bool CheckReferences()
	{
		bool success = true;

		if (crossPromoGames.Length == 0)
		{
			success = false;
			Debug.LogWarning ("YOU NEED AT LEAST ONE CROSSPROMOGAME FOR THE PROMO TRAILER TO WORK. PAUSING.", this);
			Debug.Log ("YOU NEED AT LEAST ONE CROSSPROMOGAME FOR THE PROMO TRAILER TO WORK. PAUSING.", this);
		}

		if (screenMeshRenderer == null)
		{
			success = false;
			Debug.LogWarning ("YOU NEED TO DRAG AND DROP A MESHRENDERER INTO THE TRAILERSCREENMESH VARIABLE SLOT FOR THE PROMO TRAILER TO WORK. PAUSING.", this);
			Debug.Log ("YOU NEED TO DRAG AND DROP A MESHRENDERER INTO THE TRAILERSCREENMESH VARIABLE SLOT FOR THE PROMO TRAILER TO WORK. PAUSING.", this);
		}

		if (backgroundMeshRenderer == null)
		{
			success = false;
			Debug.LogWarning ("YOU NEED TO DRAG AND DROP A MESHRENDERER INTO THE BACKGROUNDMESHRENDERER VARIABLE SLOT FOR THE PROMO TRAILER TO WORK. PAUSING.", this);
			Debug.Log ("YOU NEED TO DRAG AND DROP A MESHRENDERER INTO THE BACKGROUNDMESHRENDERER VARIABLE SLOT FOR THE PROMO TRAILER TO WORK. PAUSING.", this);
		}

		if (!success)
		{
			// Disabling keeps the remaining callbacks from running with missing references.
			// Debug.Break pauses the editor so the warnings get noticed.
			enabled = false;
			Debug.Break ();
			return false;
		}
		
		return true;
	}

	#region QA


	// for player one-click access: size it and position it to cover the trailer screen
	private void InitializeMouseCollider()
	{
		BoxCollider col = GetComponent<BoxCollider>();
		if (col == null)
			col = gameObject.AddComponent<BoxCollider>();
		
		// A trigger, so it never physically collides with other bodies.
		col.isTrigger = true;
		// The center is in this object's local space, so the box sits over the background even
		// when the background is another object.
		col.center = this.transform.InverseTransformPoint(backgroundMeshRenderer.transform.position);
		Vector3 outer = backgroundMeshRenderer.transform.lossyScale;
		Vector3 inner = transform.lossyScale;
		// Local size is the background's world scale divided by ours. A background scaled 4x2
		// under a parent scaled 2 gives 2x1, which returns to 4x2 in world space and covers a
		// unit-sized mesh. Abs keeps negative scales from giving a negative size.
		col.size = new Vector3(Mathf.Abs(outer.x / inner.x), Mathf.Abs(outer.y / inner.y), 0.001f);

        SetVideoHighlight(isMouseOver);
	}



    // set the renderer color to highlightColor or white depending
    private void SetVideoHighlight(bool isHighlighted)
    {
        // Reading material gives this renderer its own copy, so the tint does not spread to other
        // objects sharing the asset.
        backgroundMeshRenderer.material.color = isHighlighted ? highlightColor : Color.white;
    }



    void OnMouseEnter()
    {
        isMouseOver = true;
        SetVideoHighlight(isMouseOver);
    }
    void OnMouseExit()
    {
        isMouseOver = false;
        SetVideoHighlight(isMouseOver);
    }
	void OnMouseUp()
    {
        // OnMouseUp also fires when the press started here but the cursor has since left. This
        // requires the release to happen over the screen.
        if (isMouseOver)
        {
            Debug.Log ("Clicked on trailer " + currentGameChosenForVideoPlayer.videoFileName);
            // The id is stored as int for the Inspector and cast to uint for AppId_t.
            AttemptToOpenAppStorePage ((uint)currentGameChosenForVideoPlayer.steamAppId);
        }   
    }
    #endregion







    // Loads a new level movie
    private void LoadAndPlayRandomTrailerVideo()
    {
        // CHOOSE A RANDOM CROSS PROMO GAME
        currentGameChosenForVideoPlayer = ChooseRandomGameToDisplayOnVideoPlayer();

        // USE RESOURCES.LOAD IF YOU CAN (Causes issues in HTML5 build)
        movieTexture = Resources.Load<MovieTexture>(currentGameChosenForVideoPlayer.videoFileName);

        // Load returns null for an empty name or when no movie with that name sits under a
        // Resources folder. The screen then keeps its current texture.
        if (movieTexture != null)
        {
            screenMeshRenderer.material.mainTexture = movieTexture;
            movieTexture.Play();
        }
        else
        {
            Debug.LogWarning ("YOU HAVE AN EMPTY SLOT IN YOUR MOVIEFILENAMES ARRAY OR THE FILE DOESN'T EXIST.");
            Debug.Log ("YOU HAVE AN EMPTY SLOT IN YOUR MOVIEFILENAMES ARRAY OR THE FILE DOESN'T EXIST.");
        }
    }



    // Unload video from memory so it doesnt crash in HTML5
    private void UnloadTrailerVideoFromMemory()
    {
        if (movieTexture != null)
        {
            Resources.UnloadAsset (movieTexture);
        }
    }





    private CrossPromoGame ChooseRandomGameToDisplayOnVideoPlayer()
    {
        // The int overload excludes the maximum, so three games yield index 0, 1 or 2.
        int rand = Random.Range (0, crossPromoGames.Length);
        return crossPromoGames [rand];
    }



    // attempt to open the store page even if this is the first time they're learning about it
    private void AttemptToStartSteamClientIfNotAlreadyRunning()
	{
		try
        {
			// If Steam is not running or the game wasn't started through Steam, SteamAPI_RestartAppIfNecessary starts the 
			// Steam client and also launches this game again if the User owns it. This can act as a rudimentary form of DRM.
			
            // Once you get a Steam AppID assigned by Valve, you need to replace AppId_t.Invalid with it and
            // remove steam_appid.txt from the game depot.
            if (SteamAPI.RestartAppIfNecessary(AppId_t.Invalid))
			{
				// Steam launches the game again, so this instance exits.
				Application.Quit();
			}
		}
		catch (System.DllNotFoundException e) {    // We catch this exception here, as it will be the first occurence of it.
			Debug.Log("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e, this);

			// Without the native library every later Steam call would fail the same way, so the
			// game exits.
			Application.Quit();
		}
	}


	
	// open up the store page for the trailer we clicked on in the steam overlay
	void AttemptToOpenAppStorePage ( uint appID )
	{
		// only possible when the steam api is running
		if (steamAPIInitialized)
        {
            Debug.Log ("Opening store for app id" + currentGameChosenForVideoPlayer.steamAppId);
            SteamFriends.ActivateGameOverlayToStore ((AppId_t)appID, EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
		}
	}



	private void InitializeTheSteamAPI()
	{
		// initialize the steamapi if not already initted
		if (!steamAPIInitialized)
		{
			// The static flag makes a successful Init happen once per session. A failed Init is
			// tried again by the next instance.
			steamAPIInitialized = SteamAPI.Init();
		}
	

		Debug.Log ("Steam API Initialized==" + steamAPIInitialized);

		// tell the user why the steam api is not initialized if it isn't
		if (!steamAPIInitialized)
		{
			// Editor and debug builds log quietly, while release builds report an error.
			if (Application.isEditor || Debug.isDebugBuild)
            {
				Debug.Log ("[Steamworks.NET] is not intialized.", this);
			}
			else
            {
				Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.", this);
			}
		
			Debug.Log ("Note: The Steam API might not have initialized because the steam_appid.txt file is missing from the folder with the game's executable!  Also, the Steam client might not be running at all!");

			return;
		}
	}
}
