/*
 * Holds a model's bindings in one list and finds them by type. Each lookup returns the first
 * matching entry, so insertion order decides between bindings of the same type.
 */
using System.Collections.Generic;

public class GUIModel : IGUIModel
{
	public GUIModel()
	{
		Bindings = new List<object>();
	}

	public List<object> Bindings
	{
		get; 
		protected set;
	}

	public object GetBinding(System.Type type)
	{
		int count = Bindings.Count;
		for(int i = 0; i < count; ++i)
		{
			if(type.IsAssignableFrom(Bindings[i].GetType()))
			{
				return Bindings[i];
			}
		}
		return null;
	}

	public T GetBinding<T>()
	{
		int count = Bindings.Count;
		for(int i = 0; i < count; ++i)
		{
			if(Bindings[i] is T)
			{
				return (T)Bindings[i];
			}
		}
		return default(T);
	}

	public T SafeGetBinding<T>()
	{
		var binding = GetBinding<T>();
		if(binding == null)
		{
			// A missing binding throws here instead of returning null.
			throw new MissingBindingException(typeof(T));
		}
		return binding;
	}
}
