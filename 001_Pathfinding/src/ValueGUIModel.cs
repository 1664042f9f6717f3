/// <summary>
/// Gui model.
/// </summary>
public class ValueGUIModel<T> : GUIModel
{
    #region Constructors and descructors

    /// <summary>
    /// The value binding is added to Bindings so views bound to this model see it like any other
    /// binding.
    /// </summary>
    public ValueGUIModel()
    {
        ValueBinding = new ValueBinding<T>();
        Bindings.Add(ValueBinding);
    }

    /// <summary>
    /// Chains to the parameterless constructor first, so the binding exists before the initial
    /// value is stored.
    /// </summary>
    public ValueGUIModel(T val) : this ()
    {
        ValueBinding.Value = val;
    }

    #endregion

    #region Public properties

	/// <summary>
	/// Gets or sets the value.
	/// </summary>
	/// <value>
	/// The value.
	/// </value>
    public T Value
    {
        get { return ValueBinding.Value; }
        set { ValueBinding.Value = value; }
    }

    #endregion

	#region Private properties

    private ValueBinding<T> ValueBinding { get; set; }

    #endregion

}
