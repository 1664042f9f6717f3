/// <summary>
/// A Collection&lt;T&gt; that raises CollectionChanged after each insert, replace, remove or clear,
/// so handlers already see the updated contents. A replace reports Removed for the old item and
/// then Added for the new one. A clear reports one Removed for each former item. SwapItems and
/// RelocateItem edit the inner Items list directly, so they raise no event.
/// </summary>
public class ConsciousCollection<T> : System.Collections.ObjectModel.Collection<T>
{
	public ConsciousCollection()
	{
	}


	public event System.EventHandler<CollectionChangedEventArgs<T>> CollectionChanged;


	protected override void InsertItem(int index, T item)
	{
		base.InsertItem(index, item);
		
		if(this.CollectionChanged != null)
			this.CollectionChanged(this, new CollectionChangedEventArgs<T>(CollectionChangeType.Added, item));
	}

	protected override void SetItem(int index, T item)
	{
		T previusItem = this[index];

		base.SetItem(index, item);

		if(this.CollectionChanged != null)
			this.CollectionChanged(this, new CollectionChangedEventArgs<T>(CollectionChangeType.Removed, previusItem));

		if(this.CollectionChanged != null)
			this.CollectionChanged(this, new CollectionChangedEventArgs<T>(CollectionChangeType.Added, item));
	}

	protected override void RemoveItem(int index)
	{
		T item = this[index];

		base.RemoveItem(index);

		if(this.CollectionChanged != null)
			this.CollectionChanged(this, new CollectionChangedEventArgs<T>(CollectionChangeType.Removed, item));
	}

	protected override void ClearItems()
	{
		// The items are copied before clearing because the collection is empty afterwards, and the
		// Removed events still need the former items.
		T[] items = this.ToArray();

		base.ClearItems();

		foreach(T item in items)
		{
			if(this.CollectionChanged != null)
				this.CollectionChanged(
					this, 
					new CollectionChangedEventArgs<T>(CollectionChangeType.Removed, item));
		}
	}

	public T[] ToArray()
	{
		var array = new T[this.Count];
		for(int i = 0; i < array.Length; i++)
			array[i] = this[i];

		return array;
	}
	
	public System.Collections.ObjectModel.ReadOnlyCollection<T> AsReadOnly()
	{
		return new System.Collections.ObjectModel.ReadOnlyCollection<T>(this.Items);
	}

	public System.Collections.Generic.List<T> FindAll(System.Predicate<T> predicate)
	{
		var resultList = new System.Collections.Generic.List<T>();

		foreach(T item in this)
		{
			if(predicate(item) == true)
				resultList.Add(item);
		}

		return resultList;
	}
	
	public T Find(System.Predicate<T> predicate)
	{
		foreach(T item in this)
		{
			if(predicate(item) == true)
				return item;
		}

		// When nothing matches, the default of T is returned. For reference types this cannot be
		// told apart from a stored null.
		return default(T);
	}


	public TOutput[] ConvertToArray<TOutput>(System.Func<T, TOutput> convertion)
	{
		var convertionResult = new TOutput[this.Count];
		for(int i = 0; i < this.Count; i++)
			convertionResult[i] = convertion(this[i]);

		return convertionResult;
	}
	
	public void SwapItems(int indexA, int indexB)
	{
		if((indexA < 0) || (indexA >= this.Count) == true)
			throw new System.IndexOutOfRangeException("indexA");

		if((indexB < 0) || (indexB >= this.Count) == true)
			throw new System.IndexOutOfRangeException("indexB");

		var itemA = this.Items[indexA];
		this.Items[indexA] = this.Items[indexB];
		this.Items[indexB] = itemA;
	}
	
	public void RelocateItem(int oldIndex, int newIndex)
	{
		if((oldIndex < 0) || (oldIndex >= this.Count) == true)
			throw new System.IndexOutOfRangeException("oldIndex");

		if((newIndex < 0) || (newIndex >= this.Count) == true)
			throw new System.IndexOutOfRangeException("newIndex");
		
		// With [A,B,C,D], moving 0 to 2 inserts A at 3, giving [A,B,C,A,D]. The original stays at
		// 0 and is removed, giving [B,C,A,D]. Moving 3 to 1 inserts D at 1, giving [A,D,B,C,D], so
		// the original D shifts to 4 and is removed from there.
		this.Items.Insert(newIndex > oldIndex ? newIndex + 1 : newIndex, this.Items[oldIndex]);

		if(newIndex <= oldIndex)
			++oldIndex;   // the element is moved one index "ahead" in the collection

		this.Items.RemoveAt(oldIndex);
	}
}
