/// <summary>
/// Arguments of <see cref="ConsciousDictionary.DictionaryChanged"/> event.
/// </summary>
public class DictionaryChangedEventArgs : System.EventArgs
{
	/// <summary>
	/// Initializes a new instance of the <see cref="DictionaryChangedEventArgs"/> class.
	/// </summary>
	/// <param name="changeType">The type of the change.</param>
	/// <param name="key">The key that has been changed.</param>
	/// <param name="item">The value of an item that has been changed.</param>
	public DictionaryChangedEventArgs(DictionaryChangeType changeType, object key, object item)
	{
		// Key and Item are stored as object, so the typed subclass casts them back. A mismatched
		// type throws InvalidCastException on read.
		this.DictionaryChangeType = changeType;
		this.Key = key;
		this.Item = item;
	}


	/// <summary>
	/// Gets or sets the type of the change.
	/// </summary>
	public DictionaryChangeType DictionaryChangeType { get; set; }

	/// <summary>
	/// Gets the key that has been changed.
	/// </summary>
	public object Key { get; protected set; }

	/// <summary>
	/// Gets the value of an item that has been changed.
	/// </summary>
	public object Item { get; protected set; }
}

/// <summary>
/// A strongly typed arguments of <see cref="ConsciousDictionary.DictionaryChanged"/> event.
/// </summary>
/// <typeparam name="TKey">The type of the key.</typeparam>
/// <typeparam name="TValue">The type of the value.</typeparam>
public class DictionaryChangedEventArgs<TKey, TValue> : DictionaryChangedEventArgs
{
	/// <summary>
	/// Initializes a new instance of the <see cref="DictionaryChangedEventArgs{TKey, TValue}"/> class.
	/// </summary>
	/// <param name="changeType">The type of the change.</param>
	/// <param name="key">The key that has been changed.</param>
	/// <param name="item">The value of an item that has been changed.</param>
	public DictionaryChangedEventArgs(DictionaryChangeType changeType, TKey key, TValue item)
		: base(changeType, key, item)
	{ }


	/// <summary>
	/// Gets the key that has been changed.
	/// </summary>
	public new TKey Key
	{
		// Hides the base Key. Code holding only the base type still gets the untyped object.
		get { return (TKey)base.Key; }
	}

	/// <summary>
	/// Gets the value of an item that has been changed.
	/// </summary>
	public new TValue Item
	{
		get { return (TValue)base.Item; }
	}
}
