/*
 * Type-filtered queries over the full Structures collection rather than the typed lists, so they
 * find any IStructure subtype, including ones no typed list tracks.
 */
using System;
using System.Collections.Generic;

public partial class StructuresCollection
{
    public T[] FindStructures<T>() where T : IStructure
    {
        // The is T test decides membership, so a structure implementing several interfaces is
        // found under each of them.
        var rawResult = Structures.FindAll(s => s is T);
        return rawResult.ToArrayAs<IStructure, T>();
    }

    public T[] FindStructures<T>(ICollection<T> excluded) where T : IStructure
    {
        if (excluded == null)
            throw new ArgumentNullException("excluded");

        // The is T test runs first, so the (T) casts cannot fail. The && order also means
        // excluded.Contains is evaluated before any later condition.
        var rawResult = Structures.FindAll(s => s is T && !excluded.Contains((T)s));
        return rawResult.ToArrayAs<IStructure, T>();
    }

    public T[] FindStructures<T>(Func<T, bool> isStructureValid) where T : IStructure
    {
        if (isStructureValid == null)
            throw new ArgumentNullException("isStructureValid");

        var rawResult = Structures.FindAll(s => s is T && isStructureValid((T)s));
        return rawResult.ToArrayAs<IStructure, T>();
    }

    public T[] FindStructures<T>(ICollection<T> excluded, Func<T, bool> isStructureValid) where T : IStructure
    {
        if (excluded == null)
            throw new ArgumentNullException("excluded");
        if (isStructureValid == null)
            throw new ArgumentNullException("isStructureValid");

        // isStructureValid is called only for structures of type T that are not excluded.
        var rawResult = Structures.FindAll(s => s is T && !excluded.Contains((T)s) && isStructureValid((T)s));
        return rawResult.ToArrayAs<IStructure, T>();
    }

    public T FindStructure<T>() where T : IStructure
    {
         // Returns the structure Structures.Find picks by the type test, cast to T. Unlike the
         // array searches, it takes no filters.
         T result = (T) Structures.Find(s => s is T);
         return result;
    }
}
