/*
 * Keeps one PathFinder per destination structure of type T for a single character. Start finds
 * structures of T in the StructuresCollection, optionally filtered, adds any not yet tracked and
 * starts a search from the character's position toward each new one. Repath restarts existing
 * searches, and a structure is dropped together with its finder when it raises Destroyed. After
 * each change, IsCalculatingPaths and PathsCalculated are recomputed from all finders, and
 * PathsCalculated raises PathsCalculatedChanged. Results are read through
 * GetCalculatedStructuresWithPathLength or GetCurrentClosestByPathStructure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;

/// <summary>
/// Class for calculating and keeping paths of specific agent towards specified structures.
/// </summary>
public class PathsToStructuresFinder<T> : Destroyable where T : IStructure
{
	#region Constructors

		public PathsToStructuresFinder( ICharacter character, StructuresCollection structures )
		{
			if( character == null )
			{
				throw new ArgumentNullException( "character" );
			}

			if( structures == null )
			{
				throw new ArgumentNullException( "structures" );
			}

			Character = character;
			Structures = structures;

			// PathFinders[i] belongs to DestinationStructures[i]; every add and remove below
			// touches both lists at the same index to keep that pairing.
			PathFinders = new List<PathFinder>();
			DestinationStructures = new ConsciousCollection<T>();
            // The handler subscribes to each added structure's Destroyed event and unsubscribes
            // when the structure is removed.
            DestinationStructures.CollectionChanged += DestinationStructures_CollectionChanged;

			// This one modifier list is handed to every search started by StartPathFinder.
			Modifiers = new List<IPathModifier>();
			Modifiers.Add( new StartEndModifier() );
			Modifiers.Add( new ValidCellsOnlyModifier() );
		}

	#endregion

	#region Instance properties

		public ICharacter Character
		{
			get;
			set;
		}

		private StructuresCollection Structures
		{
			get;
			set;
		}

		private List<PathFinder> PathFinders
		{
			get;
			set;
		}

		private ConsciousCollection<T> DestinationStructures
		{
			get;
			set;
		}

		private List<IPathModifier> Modifiers
		{
			get;
			set;
		}

		public bool IsCalculatingPaths
		{
			get;
			set;
		}

		private bool pathsCalculated;

		public bool PathsCalculated
		{
			get
			{
				return pathsCalculated;
			}

			protected set
			{
				// Writes of the current value are ignored, so PathsCalculatedChanged fires only on
				// a real transition.
				if( pathsCalculated == value )
				{
					return;
				}

				pathsCalculated = value;

				if( PathsCalculatedChanged != null )
				{
					PathsCalculatedChanged( this, new ValueChangedEventArgs<bool>( value ) );
				}
			}
		}

		/// <summary>
		/// When set, this chooses each structure's target point; otherwise the structure's Position
		/// is used.
		/// </summary>
		public Func<T, Vector3> StructurePointDelegate
		{
			get;
			set;
		}

		public event EventHandler<ValueChangedEventArgs<bool>> PathsCalculatedChanged;

	#endregion

	#region Overrides

		protected override void OnDestroy()
		{
			PathsCalculatedChanged = null;

			// Clearing runs while CollectionChanged is still hooked, so any removal notices it
			// raises still reach the handler that unhooks Destroyed.
			DestinationStructures.Clear();
			DestinationStructures.CollectionChanged -= DestinationStructures_CollectionChanged;

			base.OnDestroy();
		}

	#endregion

	#region Event handling

		private void DestinationStructures_CollectionChanged( object sender, CollectionChangedEventArgs<T> args )
		{
			switch( args.CollectionChangeType )
			{
				case CollectionChangeType.Added:
					args.Item.Destroyed += StructureDestroyed;
					break;

				case CollectionChangeType.Removed:
					args.Item.Destroyed -= StructureDestroyed;
					break;
			}
		}

		/// <summary>
		/// If the structure is already tracked, returns false and hands back its existing finder.
		/// Otherwise appends the structure and a new, unstarted finder at the same index and
		/// returns true.
		/// </summary>
		private bool AddUniqueStructureToDestinations( T structure, out PathFinder pathFinder )
		{
			int indexInDestinationStructures = DestinationStructures.IndexOf( structure );
			if( indexInDestinationStructures >= 0 )
			{
				pathFinder = PathFinders[indexInDestinationStructures];
				return false;
			}

			DestinationStructures.Add( structure );

			pathFinder = new PathFinder();
			PathFinders.Add( pathFinder );

			IsCalculatingPaths = GetCalculatingPaths();
			PathsCalculated = GetPathsCalculated();

			return true;
		}

		private void RemoveStructure( T structure )
		{
			// Walks backwards so RemoveAt does not shift entries still to be visited; each
			// matching entry is removed along with its finder.
			for( int i = DestinationStructures.Count - 1; i >= 0; i-- )
			{
				if( DestinationStructures[i].Equals( structure ) )
				{
					DestinationStructures.RemoveAt( i );
					PathFinders.RemoveAt( i );
				}
			}
			IsCalculatingPaths = GetCalculatingPaths();
			PathsCalculated = GetPathsCalculated();
		}

		private void StructureDestroyed( object sender, EventArgs args )
		{
			// A sender that is not a T throws GameException instead of being ignored.
			if( sender is T )
			{
				RemoveStructure( ( T )sender );
			}
			else
			{
				throw new GameException( "Should not be here sender is not of specified type" );
			}
		}

		private void StartPathFinder( PathFinder pathFinder, Vector3 targetPos, T structureAsAssociatedObject )
		{
			IMovementAI movementAI = Character.AgentAI as IMovementAI;
			// A character whose AgentAI is not an IMovementAI searches with tags 0.
			uint pathfindingTags = movementAI != null ? movementAI.PathfindingTags : 0;

			pathFinder.AssociatedObject = structureAsAssociatedObject;
			// Unsubscribing before subscribing keeps a single handler per finder, however often
			// Repath restarts it.
			pathFinder.PathCalculated -= PathFinder_PathCalculated;
			pathFinder.PathCalculated += PathFinder_PathCalculated;
			pathFinder.Start( Character.Position, targetPos, pathfindingTags, Modifiers );
		}

		private void PathFinder_PathCalculated( object sender, PathFinderEventArgs e )
		{
			IsCalculatingPaths = GetCalculatingPaths();
			PathsCalculated = GetPathsCalculated();
		}

		/// <summary>
		/// True only if every finder has a calculated path; with no finders it returns true.
		/// </summary>
		private bool GetPathsCalculated()
		{
			for( int i = 0; i < PathFinders.Count; i++ )
			{
				if( !PathFinders[i].IsPathCalculated )
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// True if at least one finder is still calculating; false when the list is empty.
		/// </summary>
		private bool GetCalculatingPaths()
		{
			for( int i = 0; i < PathFinders.Count; i++ )
			{
				if( PathFinders[i].CalculatingPath )
				{
					return true;
				}
			}

			return false;
		}

	#endregion

	#region Methods

		/// <summary>
		/// Adds all structures of the specified type to the destinations and starts finding paths towards
		/// the newly added ones.
		/// </summary>
		public void Start()
		{
			// Both flags are forced here so observers see a calculation in progress, then
			// recomputed at the end. If nothing new is running and all earlier paths are done,
			// PathsCalculated ends true again.
			PathsCalculated = false;
			IsCalculatingPaths = true;

			T[] structuresCollection = Structures.FindStructures<T>();

			for( int i = 0; i < structuresCollection.Length; i++ )
			{
				PathFinder pathFinder;
				// Structures already tracked keep their finder and are not restarted; only new
				// ones start a search.
				if( AddUniqueStructureToDestinations( structuresCollection[i], out pathFinder ) )
				{
					StartPathFinder( pathFinder, GetStructurePoint( structuresCollection[i] ),
						structuresCollection[i] );
				}
			}
			IsCalculatingPaths = GetCalculatingPaths();
			PathsCalculated = GetPathsCalculated();
		}

		/// <summary>
		/// Same as Start() but will add only structures that are specified by the predicate.
		/// </summary>
		public void Start( Func<T, bool> isStructureValid, List<T> listForInvalidStructures )
		{
			PathsCalculated = false;
			IsCalculatingPaths = true;

			T[] structuresCollection = Structures.FindStructures<T>();

			List<T> validStructures = new List<T>( structuresCollection.Length );
			for( int i = 0; i < structuresCollection.Length; i++ )
			{
				T structure = structuresCollection[i];
				// Rejected structures are not tracked and go into the caller's list when one is
				// given; structures tracked earlier stay tracked even if now rejected.
				if( isStructureValid( structure ) )
				{
					validStructures.Add( structure );
				}
				else if( listForInvalidStructures != null )
				{
					listForInvalidStructures.Add( structure );
				}
			}

			for( int i = 0; i < validStructures.Count; i++ )
			{
				PathFinder pathFinder;
				if( AddUniqueStructureToDestinations( validStructures[i], out pathFinder ) )
				{
					StartPathFinder( pathFinder, GetStructurePoint( validStructures[i] ),
						validStructures[i] );
				}
			}
			IsCalculatingPaths = GetCalculatingPaths();
			PathsCalculated = GetPathsCalculated();
		}

		/// <summary>
		/// Recalculates all paths, only the ready ones if the flag is specified.
		/// </summary>
		public void Repath( bool onlyReadyOnes )
		{
			PathsCalculated = false;
			IsCalculatingPaths = true;

			for( int i = 0; i < PathFinders.Count; i++ )
			{
				PathFinder pathfinder = PathFinders[i];
				// With onlyReadyOnes false every finder restarts; with true, finders without a
				// calculated path are left as they are. The target point is recomputed on each
				// restart.
				if( !onlyReadyOnes || pathfinder.IsPathCalculated )
				{
					StartPathFinder( pathfinder, GetStructurePoint( DestinationStructures[i] ),
						DestinationStructures[i] );
				}
			}

			IsCalculatingPaths = GetCalculatingPaths();
			PathsCalculated = GetPathsCalculated();
		}

		/// <summary>
		/// Returns all structures for which path was successfully found.
		/// </summary>
		/// <param name="onlyExactlyReachable">If set to true will use only structures that are exactly reachable.</param>
		public List<KeyValuePair<T, float>> GetCalculatedStructuresWithPathLength( bool onlyExactlyReachable,
			Func<PathFinder, T, bool> isPathValid )
		{
			List<KeyValuePair<T, float>> foundResults = new List<KeyValuePair<T, float>>( PathFinders.Count );
			foreach( PathFinder pathFinder in PathFinders )
			{
				// The structure comes from AssociatedObject, set by StartPathFinder, rather than
				// from the parallel list.
				T structure = ( T )pathFinder.AssociatedObject;
				if( !pathFinder.IsPathCalculated )
				{
					continue;
				}

				// Paths whose last point is unavailable are skipped, as are those the optional
				// predicate rejects.
				if( !pathFinder.IsLastPointAvailable() )
				{
					continue;
				}

				if( isPathValid != null && !isPathValid( pathFinder, structure ) )
				{
					continue;
				}

				if( pathFinder.IsPathCalculated )
				{
					// onlyExactlyReachable additionally drops paths that do not reach the exact
					// destination; the remaining ones are paired with CalculatePathLength.
					if( onlyExactlyReachable && !pathFinder.IsExactDestinationReachable )
					{
						continue;
					}
					foundResults.Add(
						new KeyValuePair<T, float>( structure,
							pathFinder.CalculatePathLength() ) );
				}
			}

			return foundResults;
		}

		/// <summary>
		/// Returns the Structure closest to the structures finder, where 'distance' is geodesic distance. Not recommended
		/// to run every frame, instead each some ticks or  each second or so (else will e slow down game performance).
		/// </summary>
		/// <param name="isPathValid">Optional predicate that determines if structure can be deemed
		/// as the closest one.</param>
		public T GetCurrentClosestByPathStructure( Func<PathFinder, T, bool> isPathValid )
		{
			return GetCurrentClosestByPathStructure( isPathValid, null );
		}

		/// <summary>
		/// Returns the Structure closest to the structures finder, where 'distance' is geodesic distance. Not recommended
		/// to run every frame, instead each some ticks or each second or so (else will e slow down game performance).
		/// </summary>
		/// <param name="isPathValid">Optional predicate that determines if structure can be deemed
		/// as the closest one.</param>
		public T GetCurrentClosestByPathStructure( Func<PathFinder, T, bool> isPathValid,
			List<T> containerForInvalidPathsStructures )
		{
			List<Pair<T, float>> pathsLenghts = new List<Pair<T, float>>( PathFinders.Count );

			for( int i = 0; i < PathFinders.Count; i++ )
			{
				PathFinder pathfinder = PathFinders[i];
				if( !pathfinder.IsPathCalculated )
				{
					continue;
				}

				T structure = DestinationStructures[i];
				// Finders without a calculated path are skipped silently; those with an
				// unavailable last point or rejected by the predicate go into the optional
				// container.
				if( !pathfinder.IsLastPointAvailable() )
				{
					if( containerForInvalidPathsStructures != null )
					{
						containerForInvalidPathsStructures.Add( structure );
					}
				}
				else if( isPathValid != null && !isPathValid( pathfinder, structure ) )
				{
					if( containerForInvalidPathsStructures != null )
					{
						containerForInvalidPathsStructures.Add( structure );
					}
				}
				else
				{
					// The length here comes from MathUtils.PolyLineLength over VectorPath, not
					// from CalculatePathLength.
					pathsLenghts.Add( new Pair<T, float>( structure,
					MathUtils.PolyLineLength( pathfinder.VectorPath, true ) ) );
				}
			}

			Pair<T, float> result = Extensions.Min( pathsLenghts, pair => pair.Item2 );

			// If Min yields no pair, default(T) is returned.
			return result == null ? default( T ) : result.Item1;
		}

		private Vector3 GetStructurePoint( T structure )
		{
			if( StructurePointDelegate != null )
			{
				return StructurePointDelegate( structure );
			}

			return structure.Position;
		}

	#endregion
}
