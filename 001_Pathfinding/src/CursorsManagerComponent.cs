/*
 * Maps each GameCursor value to a CursorData set in the inspector, and applies its texture,
 * hotspot and mode through Unity's Cursor.SetCursor. The last requested value is kept so it can be
 * read back. Awake applies the normal cursor and then broadcasts a creation message that carries
 * this manager. Start schedules one reapply of the current cursor half a second later. Disabling
 * the component restores Unity's default cursor.
 */
using System;
using UnityEngine;

public class CursorsManagerComponent : MonoBehaviour, ICursorsManager
{
    #region Private attributes
    /// <summary>
    /// A new CursorData with no texture; choosing GameCursor.system passes a null texture, which
    /// makes Unity show its default cursor.
    /// </summary>
    CursorData systemCursor = new CursorData();

    /// <summary>
    /// Last requested cursor, returned by GetCursor and reapplied by the delayed call that Start
    /// schedules.
    /// </summary>
    GameCursor currentCursor = GameCursor.Normal;
    #endregion

    #region Public attributes
    public CursorData normalCursor;
    public CursorData plantsCursor;
    public CursorData spellAttackCursor;
    public CursorData spellSupportCursor;
    public CursorData constructCursor;
    public CursorData walkCursor;
    public CursorData attackCursor;
    public CursorData attackMoveCursor;
    public CursorData plantsImpossibleCursor;
    public CursorData constructImpossibleCursor;
    public CursorData attackImpossibleCursor;
    public CursorData attackMoveImpossibleCursor;
    #endregion

    /// <summary>
    /// Enable this flag when changing your cursor and disable when going back to windows cursor.
    /// Sometimes adding custom cursor during onApplicationFocus may cause cursor flickering when positioning.
    /// This flag may allow us to skip this change if this is a startup mode and application has just focused.
    /// </summary>
    public bool customCursorEnabled;

    #region Methods of Unity
    void Awake()
    {
        // The cursor is applied before the broadcast, so listeners receive a manager that already
        // shows a cursor.
        SetCursor(GameCursor.Normal);

        // Notification about awake.
        Messenger.Broadcast<CreationMessage<ICursorsManager>>(MessangerMessage.CursorsManagerCreated, new CreationMessage<ICursorsManager>(MessangerMessage.CursorsManagerCreated, this));
    }

    void Start()
    {
        // Bug fix for the cursor resetting.

        base.Invoke("InvokeBecauseOfBugThatResetsCursorToDefault", 0.5f);
    }

    /// <summary>
    /// Runs once, 0.5 seconds after Start, through Invoke with this method's name as a string, so
    /// renaming the method means changing that string too. It reapplies whatever cursor is current
    /// at that moment, including one set after Start.
    /// </summary>
    void InvokeBecauseOfBugThatResetsCursorToDefault()
    {
        SetCursor(currentCursor);
    }

    void OnDisable()
    {
        // Set Unitys default cursor.
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        // Cleared because the custom cursor has just been replaced by the default; the next
        // SetCursor sets it again.
        customCursorEnabled = false;
    }
    #endregion

    #region Public methods
    public void SetCursor(GameCursor cursor)
    {
        // Recorded before the lookup, so both GetCursor and the delayed reapply see the newest
        // request.
        this.currentCursor = cursor;
        CursorData cursorToSet;
        switch (cursor) 
        {
            case GameCursor.system:
                cursorToSet = systemCursor;
                break;
            case GameCursor.Normal:
                cursorToSet = normalCursor;
                break;
            case GameCursor.Plants:
                cursorToSet = plantsCursor;
                break;
            case GameCursor.SpellAttack:
                cursorToSet = spellAttackCursor;
                break;
            case GameCursor.SpellSupport:
                cursorToSet = spellSupportCursor;
                break;
            case GameCursor.Construct:
                cursorToSet = constructCursor;
                break;
            case GameCursor.Walk:
                cursorToSet = walkCursor;
                break;
            case GameCursor.Attack:
                cursorToSet = attackCursor;
                break;
            case GameCursor.AttackMove:
                cursorToSet = attackMoveCursor;
                break;
            case GameCursor.ConstructImpossible:
                cursorToSet = constructImpossibleCursor;
                break;
            case GameCursor.PlantsImpossible:
                cursorToSet = plantsImpossibleCursor;
                break;
            case GameCursor.AttackImpossible:
                cursorToSet = attackImpossibleCursor;
                break;
            case GameCursor.AttackMoveImpossible:
                cursorToSet = attackMoveImpossibleCursor;
                break;
            // A value with no case here, including a newly added enum member, throws before the
            // cursor changes; a new member needs its own field and case.
            default:
                throw new GameException("Unsupported cursor!");
        }
        Cursor.SetCursor(cursorToSet.cursorTexture, cursorToSet.hotSpot, cursorToSet.cursorMode);
         // Set after every successful change, including the system cursor.
         customCursorEnabled = true;
    }

    public GameCursor GetCursor()
    {
        return currentCursor;
    }

    #endregion

    #region Nested class CursorData
    /// <summary>
    /// Serializable so each cursor's texture, hotspot and mode can be edited in the inspector as a
    /// nested group.
    /// </summary>
    [Serializable]
    public class CursorData
    {
        public Texture2D cursorTexture;
        /// <summary>
        /// Pixel offset from the texture's top-left corner that Unity uses as the click point.
        /// </summary>
        public Vector2 hotSpot;
        public CursorMode cursorMode;
    }
    #endregion
}
