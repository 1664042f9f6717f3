/*
 * Gathers fields from a type and each base class down to object, base-class fields first, taking
 * only each level's declared fields.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public static class ReflectionExtensions
{
	public static System.Collections.Generic.List<System.Reflection.FieldInfo> GetAllFields(this System.Type type, System.Reflection.BindingFlags flags)
	{
		if(type == typeof(object))
		{
			return new List<FieldInfo>();
		}
		List<FieldInfo> list = GetAllFields(type.BaseType, flags);
		list.AddRange(type.GetFields(flags | BindingFlags.DeclaredOnly));
		return list;
	}
}
