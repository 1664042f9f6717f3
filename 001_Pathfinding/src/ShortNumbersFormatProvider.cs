/// <summary>
/// Handles format strings starting with "sh", followed by an optional minimum digit count. Example:
/// "{0:sh}" on 2500 gives "2K", and "{0:sh3}" on 7 gives "007".
/// </summary>
public class ShortNumbersFormatProvider : System.IFormatProvider, System.ICustomFormatter
{
	private const string shortNumberFormat = "sh";


	/// <summary>
	/// Initializes a new instance of the <see cref="ShortNumbersFormatProvider"/> class.
	/// </summary>
	public ShortNumbersFormatProvider() { }


	/// <summary>
	/// Returns an object that provides formatting services for the specified type.
	/// </summary>
	/// <param name="formatType">An object that specifies the type of format object to return.</param>
	/// <returns>An instance of the object specified by formatType, if the System.IFormatProvider implementation can supply that type of object; otherwise, null.</returns>
	public object GetFormat(System.Type formatType)
	{
		return formatType == typeof(System.ICustomFormatter) ? this : null;
	}

	/// <summary>
	/// Converts the value of a specified object to an equivalent string representation using specified format and cultural-specific formatting information.
	/// </summary>
	/// <param name="format">A format string containing formatting specifications.</param>
	/// <param name="arg">An object to format.</param>
	/// <param name="formatProvider">An System.IFormatProvider that supplies format information about the current instance.</param>
	/// <returns>The string representation of the value of arg, formatted as specified by format and provider.</returns>
	public string Format(string format, object arg, System.IFormatProvider formatProvider)
	{
		// The prefix is matched case-insensitively. Any other format string, or none, falls back
		// to the value's own formatting.
		if(format == null || format.StartsWith(shortNumberFormat, System.StringComparison.InvariantCultureIgnoreCase) == false)
			return defaultFormat(format, arg, formatProvider);

		if(arg is string)
			return defaultFormat(format, arg, formatProvider);

		float value;
		try
		{
			// Conversion failures other than InvalidCastException, such as FormatException or
			// OverflowException, are not caught and propagate.
			value = System.Convert.ToSingle(arg);
		}
		catch(System.InvalidCastException)
		{
			return defaultFormat(format, arg, formatProvider);
		}

		string suffix;
		if(value >= 1000000f)
		{
			value /= 1000000f;
			suffix = "M";
		}
		else if(value >= 1000f)
		{
			value /= 1000f;
			suffix = "K";
		}
		else
		{
			suffix = string.Empty;
		}

		var digitsCountFormatString = format.Substring(shortNumberFormat.Length);
		var digits = 0;
		if(string.IsNullOrEmpty(digitsCountFormatString) == false)
		{
			if(int.TryParse(digitsCountFormatString, out digits) == false)
				throw new GameException("Error when parsing digits count for format!");
		}

		var resultFormatString = string.Empty;

		// Zero padding is dropped whenever a K or M suffix applies.
		if(string.IsNullOrEmpty(suffix) == false && digits > 0)
			digits = 0;

		resultFormatString = "{0:D" + digits.ToString() + "}{1}";

		// The cast to int truncates toward zero, so 1999999 gives "1M". Negative values never get
		// a suffix.
		return string.Format(resultFormatString, (int)value, suffix);
	}


	private static string defaultFormat(string format, object arg, System.IFormatProvider formatProvider)
	{
		var formattableArg = arg as System.IFormattable;
		return formattableArg != null ? formattableArg.ToString(format, formatProvider) : arg.ToString();
	}
}
