/// <summary>
/// Stands in for another binding of type T so the binding behind it can be swapped. SetBinding
/// ignores a repeat of the current object and rejects a non-T object replacing a bound one.
/// Otherwise it calls OnSetBinding, which stores the object and sets IsBinded; overrides must call
/// the base to keep the two in step. IsBindedChanged fires only when IsBinded really changes.
/// </summary>
public class ProxyBinding<T> : IProxyBinding
{
	private bool isBinded = false;

	protected ProxyBinding()
		: base()
	{
		// NO OP
	}
	protected ProxyBinding(T bindingObject)
		: this()
	{
		SetBinding(bindingObject);
	}

	#region IProxyBinding
	public event System.EventHandler IsBindedChanged;

	public T BindingObject
	{
		get; 
		protected set;
	}

	public System.Type GetBindingObjectType()
	{
		return typeof(T);
	}

	public bool CanBind(object obj)
	{
		return obj is T;
	}

	public void SetBinding(object obj)
	{
		if(BindingObject == null && obj == null)
		{
			return;
		}

		if(obj != null && BindingObject != null)
		{
			if(BindingObject.Equals(obj))
			{
				return;
			}
			if(!CanBind(obj))
			{
				throw new GameException("Not supported type of binding object!");
			}
		}

		OnSetBinding((T)obj);
	}


	protected virtual void OnSetBinding(T newBinding)
	{
		BindingObject = newBinding;
		IsBinded = !(BindingObject == null);
	}

	public object GetBinding()
	{
		return BindingObject;
	}

	public bool IsBinded
	{
		get
		{
			return isBinded;
		}
		set
		{
			if(isBinded == value)
			{
				return;
			}
			isBinded = value;
			if(IsBindedChanged != null)
			{
				IsBindedChanged(this, System.EventArgs.Empty);
			}
		}
	}
	#endregion
}
