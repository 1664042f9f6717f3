/*
 * Chooses one character of a requested type and sends it to a destination. It gathers eligible
 * characters, sorts them nearest first by straight-line distance, and asks a PathFinder about one
 * candidate at a time whether that candidate can reach the exact destination. The first reachable
 * candidate that still passes CanCallCharacter gets a GoToBehavior on its AI. Candidates that fail
 * are remembered for a while and skipped by later searches. The search runs through the
 * PathCalculated callback, and the current chain data ties each result to the search that started
 * it, so results that arrive after Reset or Stop are dropped.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using Pathfinding;

public class CharacterCaller : Destroyable
{    
    /// <summary>
    /// Convenience constructor for a call that can't be interrupted.
    /// </summary>
    public CharacterCaller( IVector3 destination, CharacterType characterType )
        : this( destination, characterType, false, false ) {
    }

    /// <summary>
    /// Throws on a null destination and starts searching right away, so a
    /// CanCallCharacterLastConditionDelegate set after construction misses the initial filtering
    /// and only applies to later eligibility checks.
    /// </summary>
    public CharacterCaller( IVector3 destination, CharacterType characterType, bool isCallInterruptable, bool isCallInterruptableByPlayer ) {
        this.IsCallInterruptable = isCallInterruptable;
        this.IsCallInterruptableByPlayer = isCallInterruptableByPlayer;
        if( destination == null ) {
            throw new ArgumentNullException("destination");
        }
        this.Destination = destination;
        this.CharacterTypeToCall = characterType;
        this.IsCallInterruptable = isCallInterruptable;
        this.IsCallInterruptableByPlayer = isCallInterruptableByPlayer;
        // Characters whose path failed stay here for a lifetime of 5, counted down by the dTime
        // passed to Update; destroyWhenEmpty false keeps the unit usable when it empties.
        this.UnreachableCharactersMemory = new LifetimeListBlackBoxMemoryUnit<ICharacter>( lifetime: 5f, destroyWhenEmpty: false );

        // These modifiers are applied to every reachability path; ValidCellsOnlyModifier cuts the
        // path at the first disconnected or unwalkable cell, which can make the exact destination
        // unreachable.
        this.PathToDestinationCheckModifiers = new List<IPathModifier>();
        this.PathToDestinationCheckModifiers.Add( new StartEndModifier() );
        this.PathToDestinationCheckModifiers.Add( new ValidCellsOnlyModifier() );

        DoTheCalling();
    }

    /// <summary>
    /// Cancels the current called character, clearing its behaviour, and searches again;
    /// unreachable memory is kept, so recently failed characters are still skipped.
    /// </summary>
    public void Reset() {
        if( this.CalledCharacter != null ) {
            this.DeregisterCharacter( true );
        }
        DoTheCalling();
    }

    /// <summary>
    /// Clearing the chain data makes any pending path result fail the identity check in
    /// PathFinder_PathCalculated, so it is ignored.
    /// </summary>
    public void Stop() {
        if( this.CalledCharacter != null ) {
            this.DeregisterCharacter( true );
        }
        this.CallingEnded = true;
        this.CurrentCharacterCallerChainData = null;
    }

    public void Update( float dTime ) {
        this.UnreachableCharactersMemory.Update( dTime );        
    }
   
    private void DoTheCalling() {
        this.CurrentCharacterCallerChainData = null;
        this.CallingEnded = false;

        // An unavailable destination ends calling without starting any pathfinding.
        if( !this.Destination.IsAvailable ) {
            this.CallingEnded = true;
            return;
        }

        List<ICharacter> filteredCharacters = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(x => {
                return this.CanCallCharacter( x ) && !this.UnreachableCharactersMemory.Contains( x ); });           
        
        var allPossiblyPossibleGuy = new List<KeyValuePair<ICharacter, float>>( filteredCharacters.Count ); 

        Vector3 destinationPos = this.Destination.Vector3;
                
        for( int i = 0 ; i < filteredCharacters.Count ; i++ ) {
            var guy = filteredCharacters[ i ];
            // Squared distance keeps the same order as real distance without a square root, e.g.
            // distances 3 and 4 become 9 and 16.
            float sqrMagnitude = (destinationPos - guy.Position).sqrMagnitude;
            allPossiblyPossibleGuy.Add( new KeyValuePair<ICharacter, float>( guy, sqrMagnitude ) );
        }

        // Ascending sort, so the nearest candidate is tried first.
        allPossiblyPossibleGuy.Sort( (x, y) => { return Comparer<float>.Default.Compare( x.Value, y.Value ); } );
        var sortedCharacter = allPossiblyPossibleGuy.ConvertAll( x => x.Key );

        // With no candidates calling ends at once; chain data is only created for a non-empty
        // list, which GetCurrentCharacter needs.
        if( sortedCharacter.Count > 0 ) {
            this.CurrentCharacterCallerChainData = new CharacterCallerChainData( sortedCharacter );
            StartPathFindingForCurrentCharacterInChain( this.CurrentCharacterCallerChainData );
        } else {
            this.CallingEnded = true;
        }        
    }

    /// <summary>
    /// Cheap built-in checks run first; the optional delegate is consulted only when they all pass,
    /// and its answer is final.
    /// </summary>
    private bool CanCallCharacter( ICharacter character ) {
        if( character.IsDestroyed || !character.Enabled ) {
            return false;
        }
        if( character.CharacterType != this.CharacterTypeToCall ) {
            return false;
        }
        if( !character.AgentAI.IsAutonomous.Value ) {
            return false;
        }

        if( null != this.CanCallCharacterLastConditionDelegate ) {
            return this.CanCallCharacterLastConditionDelegate( character );
        }

        return true;
    }

    private void StartPathFindingForCurrentCharacterInChain( CharacterCallerChainData chainData ) {
        if( chainData == null ) {
            throw new ArgumentNullException("chainData");
        }

        var  character = chainData.GetCurrentCharacter();

        // Each candidate gets a new PathFinder carrying the chain data, which lets the callback
        // tell which search a result belongs to.
        var pathFinder = new PathFinder();
        pathFinder.AssociatedObject = chainData;
        pathFinder.PathCalculated += this.PathFinder_PathCalculated;
        pathFinder.Start( character.Position, this.Destination.Vector3, character.CharacterModel.PathfindingTags, 
                         this.PathToDestinationCheckModifiers );
    }

    private void PathFinder_PathCalculated( object sender, PathFinderEventArgs args ) {
        // Unsubscribes before any early return, so each PathFinder reports to this caller only
        // once.
        args.PathFinder.PathCalculated -= this.PathFinder_PathCalculated;

        if( this.CalledCharacter != null || this.IsDestroyed ) {
            return;
        }

        var chainData = args.PathFinder.AssociatedObject as CharacterCallerChainData;

        // A result from a replaced or stopped search is dropped here.
        if( chainData != this.CurrentCharacterCallerChainData ) {            
            return;
        }
       
        var character = chainData.GetCurrentCharacter();

        // A reachable character is checked again, since its state may have changed while the path
        // was computed; a reachable but no longer eligible character is not remembered and the
        // chain moves on.
        if( args.Error || !args.PathFinder.IsExactDestinationReachable ) {       
            this.UnreachableCharactersMemory.AddUnique( character );
        }
        else if( this.CanCallCharacter( character ) ) {
            this.CallCharacter( character );
            return;
        } 

       
        // Moves to the next candidate and starts its pathfinding; after the last candidate,
        // calling ends with nobody called.
        if( chainData.SetToNextCharacter() ) {
            this.StartPathFindingForCurrentCharacterInChain( chainData );
        } else {
            this.CallingEnded = true;
        }
        
    }

    /// <summary>
    /// Marks calling ended before assigning the behaviour, then listens for both the behaviour
    /// ending and the character being destroyed, either of which releases the character.
    /// </summary>
    private void CallCharacter( ICharacter character ) {
        this.CallingEnded = true;       
        this.CurrentCharacterCallerChainData = null;

        this.CalledCharacter = character;        

        this.CharacterCallBehavior = new GoToBehavior( character.AgentAI, Destination, this.IsCallInterruptable, this.IsCallInterruptableByPlayer );
        this.CharacterCallBehavior.BehaviorEnded += this.CharacterCallBehavior_BehaviorEnded;
        character.AgentAI.Behavior = this.CharacterCallBehavior;
        character.Destroyed += Character_Destroyed;
    }

    void Character_Destroyed( object sender, EventArgs args ) {
        if( this.CalledCharacter != null ) {
            this.DeregisterCharacter( false );
        }
    }

    private void CharacterCallBehavior_BehaviorEnded( object sender, EventArgs args ) {
        if( this.CalledCharacter != null ) {
            this.DeregisterCharacter( false );
        }
    }

    /// <summary>
    /// Requires a called character, which every caller checks first. resetBehaviour true clears the
    /// AI behaviour when this caller cancels; the event handlers pass false.
    /// </summary>
    private void DeregisterCharacter( bool resetBehaviour ) {
        this.CalledCharacter.Destroyed -= Character_Destroyed;
        this.CharacterCallBehavior.BehaviorEnded -= this.CharacterCallBehavior_BehaviorEnded;
        if( resetBehaviour ) {
            this.CalledCharacter.AgentAI.Behavior = null;
        }
        this.CharacterCallBehavior = null;
        this.CalledCharacter = null;
        this.CallingEnded = true;
    }

    /// <summary>
    /// Destroying the caller also withdraws its behaviour from a called character.
    /// </summary>
    protected override void OnDestroy() {
        base.OnDestroy();

        if( this.CalledCharacter != null ) {
            this.DeregisterCharacter( true );
        }
    }

    public bool CallingEnded { get; protected set; }

    public ICharacter CalledCharacter { get; protected set; }
	
    public bool IsCallInterruptable { get; protected set; }

    public bool IsCallInterruptableByPlayer { get; protected set; }

    public System.Func<ICharacter, bool> CanCallCharacterLastConditionDelegate { get; set; }

    private IVector3 Destination { get; set; }   

    private LifetimeListBlackBoxMemoryUnit<ICharacter> UnreachableCharactersMemory { get; set; }

    private List<IPathModifier> PathToDestinationCheckModifiers { get; set; }

    private CharacterType CharacterTypeToCall { get; set; }

    private CharacterCallerChainData CurrentCharacterCallerChainData { get; set; }
   
    private IBehavior CharacterCallBehavior { get; set; }

    /// <summary>
    /// Holds a copied, distance-sorted candidate list and a cursor that starts at 0 and only moves
    /// forward.
    /// </summary>
    private class CharacterCallerChainData
    {
        public CharacterCallerChainData( IList<ICharacter> possiblyCallableCharacters  ) {
            this.PossiblyCallableCharacters = new List<ICharacter>( possiblyCallableCharacters );
        }

        public List<ICharacter> PossiblyCallableCharacters { get; protected set; }

        public int PossiblyCallableCharactersCurrentIndex { get; protected set; }

        public ICharacter GetCurrentCharacter() {
            return this.PossiblyCallableCharacters[ this.PossiblyCallableCharactersCurrentIndex ];
        }

        public bool SetToNextCharacter() {
            if( this.IsLastCharacter ) {
                return false;
            }
            this.PossiblyCallableCharactersCurrentIndex++;
            return true;
        }

        /// <summary>
        /// For 3 candidates, index 2 gives 3 - 1 &lt;= 2, so it is the last.
        /// </summary>
        public bool IsLastCharacter {
            get {
                return this.PossiblyCallableCharacters.Count - 1 <= this.PossiblyCallableCharactersCurrentIndex;
            }
        }
    }
}
