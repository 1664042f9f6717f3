/*
 * Static helpers over Unity transform hierarchies. They merge renderer bounds, destroy objects
 * through DestroyableObjectComponent when one is present, and search for named transforms,
 * components and game objects. Recursive walks are depth-first, visiting a node before its
 * children in child-index order, and the private overloads pass one shared result list through the
 * recursion.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public static partial class ObjectUtils
{
    public static bool CalculateBounds( Transform gameObject, out Bounds finalBounds, bool activeOnly ) {
        return CalculateBounds( gameObject, out finalBounds, activeOnly, null );
    }

    /// <summary>
    /// Grows the first bounds to contain the rest. With no renderers it returns false and outputs a
    /// default Bounds, which should not be used as a real extent.
    /// </summary>
    public static bool CalculateBounds( Transform gameObject, out Bounds finalBounds, bool activeOnly, Predicate<Renderer> predicate ) {
        var boundsList = GetherAllRenderersBounds( gameObject, activeOnly, predicate );
        finalBounds = boundsList.Count > 0 ? boundsList[0] : new Bounds();
        for( int i = 1 ; i < boundsList.Count ; i++ ) {
            finalBounds.Encapsulate( boundsList[i] );
        }
        return boundsList.Count > 0;
    }

    public static bool CalculateBounds( this Transform gameObject, out Bounds finalBounds ) {		
        return CalculateBounds( gameObject, out finalBounds, false );
	}
	
    public static List<Bounds> GetherAllRenderersBounds( Transform gameObject ) {
        return GetherAllRenderersBounds( gameObject, null, false, null );
    }

    public static List<Bounds> GetherAllRenderersBounds(Transform gameObject, bool activeOnly ) {
        return GetherAllRenderersBounds( gameObject, null, activeOnly, null );
    }

    public static List<Bounds> GetherAllRenderersBounds( Transform gameObject, bool activeOnly, Predicate<Renderer> predicate ) {
        return GetherAllRenderersBounds( gameObject, null, activeOnly, predicate );
    }

    /// <summary>
    /// With activeOnly, a node whose activeSelf is false is skipped along with its whole subtree;
    /// the predicate filters renderers only and never stops the descent.
    /// </summary>
    private static List<Bounds> GetherAllRenderersBounds( Transform gameObject, List<Bounds> boundsList, bool activeOnly, Predicate<Renderer> predicate) {
        if( boundsList == null ) {
            boundsList = new List<Bounds>();
        }
        if (!gameObject.gameObject.activeSelf && activeOnly) {
            return boundsList;
        }

        var renderer = gameObject.renderer;
        if (renderer != null) {
            if (predicate == null || predicate(renderer)) {
                boundsList.Add(renderer.bounds);
            }
        }

        Transform transform = gameObject.transform;
        int childCount = transform.childCount;

        for (int i = 0 ; i < childCount ; i++) {
            Transform child = transform.GetChild(i);
            GetherAllRenderersBounds(child, boundsList, activeOnly, predicate);
        }
               
        return boundsList;
    }

    /// <summary>
    /// A null object is ignored. A DestroyableObjectComponent on the object takes over destruction;
    /// otherwise Unity destroys it directly.
    /// </summary>
    public static void Destroy( this GameObject gameObject ) {
        if( gameObject == null ) {
            return;
        } 

        var destroyableObjectComp = gameObject.GetComponent<DestroyableObjectComponent>();
        if( destroyableObjectComp != null ) {
            destroyableObjectComp.Destroy();
        } else {
            UnityEngine.Object.Destroy( gameObject );
        }               
    }

    public static void Destroy( this Transform transform ) {
        if( transform == null ) {
            return;
        }

        Destroy( transform.gameObject );
    }

    /// <summary>
    /// Hands destruction to the nearest DestroyableObjectComponent on the object or any ancestor,
    /// which can belong to a parent object.
    /// </summary>
    public static void DestroyFindDestroyableUp( this GameObject gameObject ) {
        var destroyableObjectComp = ObjectUtils.FindComponentUp<DestroyableObjectComponent>( gameObject.transform );
        if( destroyableObjectComp != null ) {
            destroyableObjectComp.Destroy();
        } else {
            UnityEngine.Object.Destroy( gameObject );
        }        
    }
    
    public static void DestroyChildren( Transform someTransform ) {
        foreach( Transform child in someTransform ) {
            ObjectUtils.Destroy( child.gameObject );
        }
    }

    /// <summary>
    /// Checks the root first, then searches children depth-first and returns the first match, or
    /// null.
    /// </summary>
    public static Transform FindTransformByNameDown( Transform rootTransform, string searchedName ) {
        if( rootTransform.name == searchedName ) {
            return rootTransform;
        }

        foreach( Transform child in rootTransform ) {
            var result = FindTransformByNameDown( child, searchedName );
            if( result != null ) {
                return result;
            }
        }

        return null;
    }

    /// <summary>
    /// Checks the transform itself before its parents; a null transform returns null.
    /// </summary>
    public static T FindComponentUp<T>( this Transform transform ) where T : Component {
        T comp = null;       
        while( comp == null && transform != null) {
            comp = transform.GetComponent<T>();
            transform = transform.parent;
        }

        return comp;
    }

    /// <summary>
    /// Pre-order search that returns the first match found, or null.
    /// </summary>
    public static T FindComponentDown<T>( this Transform transform ) where T : Component {
        if (transform == null) {
            throw new ArgumentNullException("transform");
        }

        T result = transform.GetComponent<T>();
        if (result != null) {
            return result;
        }

        foreach( Transform childTransform in transform ) {
            result = FindComponentDown<T>( childTransform );
            if( result != null ) {
                return result;
            }
        }      

        return null;
    }

    public static T FindComponentDownSafe<T>( this Transform transform ) where T : Component {
        T comp = FindComponentDown<T>( transform );
        if( comp == null ) {
            throw new MissingComponentException( typeof(T).Name );
        }

        return comp;
    }

    public static List<T> FindComponentsDown<T>( this Transform transform ) where T : Component {
        var gethered = new List<T>();
        ObjectUtils.FindComponentsDown<T>( transform, gethered );
        return gethered;
    }

    /// <summary>
    /// Appends every component of type T on each node to the caller's list, so results from
    /// repeated calls accumulate.
    /// </summary>
    public static void FindComponentsDown<T>( Transform transform, List<T> gethered ) where T : Component {
        if( gethered == null ) {
            throw new System.ArgumentNullException( "gethered" );
        }
        if( transform == null ) {
            throw new System.ArgumentNullException( "transform" );
        }


        var comps = transform.GetComponents<T>();
        if( comps != null ) {
            gethered.AddRange( comps );
        }

        foreach( Transform childTransfom in transform ) {
            ObjectUtils.FindComponentsDown<T>( childTransfom, gethered );
        }
    }

    /// <summary>
    /// Returns the existing component if there is one, otherwise adds a new one.
    /// </summary>
    public static T AddOrRetriveComponent<T>( this GameObject gameObject ) where T : Component {
        if( gameObject == null ) {
            throw new System.ArgumentNullException("gameObject");
        }

        T comp = gameObject.GetComponent<T>();
        if( comp == null ) {
            comp = gameObject.AddComponent<T>();
        }

        return comp;
    }

    public static T SafeGetComponent<T>( this GameObject gameObject ) where T : Component {
        if( gameObject == null ) {
            throw new System.ArgumentNullException( "gameObject" );
        } 

        // The error path runs from the object to the root, e.g. "Child<-Parent<-Root".
        T comp = gameObject.GetComponent<T>();
        if( comp == null ) {
            var go = gameObject;
            string path = go.name;
            while( go.transform.parent != null ) {
                go = go.transform.parent.gameObject;
                path = path +"<-"+ go.name;
            }
            throw new MissingComponentException( typeof(T).Name + " On object by path: " + path );
        }
        
        return comp;
    }

    public static List<GameObject> GetGameObjects( Transform transform ) {
        if( transform == null ) {
            throw new System.ArgumentNullException( "transform" );
        }

        return ObjectUtils.GetGameObjects( transform, null );
    }

    /// <summary>
    /// The starting object is added first, followed by all descendants in depth-first order.
    /// </summary>
    public static List<GameObject> GetGameObjects( Transform transform, List<GameObject> list ) {
        if( transform == null ) {
            throw new System.ArgumentNullException( "transform" );
        }

        if( list == null ) {
            list = new List<GameObject>();
        }

        list.Add( transform.gameObject );

        foreach (Transform childTransfom in transform) {
            ObjectUtils.GetGameObjects( childTransfom, list );
        }

        return list;
    }
}
