using System;
using System.ComponentModel;

/// <summary>
/// Extensions for enums.
/// </summary>
public static class EnumExtensions {
    /// <summary>
    /// Helper method that tries to convert a string into one of the predefined values for an enum.
    /// </summary>
    /// <typeparam name="T">Enum that we are trying to convert into.</typeparam>
    /// <param name="theEnum">Enum object to which we're applying this extension method.</param>
    /// <param name="valueToParse">The string value that we are trying to convert into a valid entry in the enum.</param>
    /// <param name="returnValue">OUT parameter. Value of the enum if parsing was successful.</param>
    /// <returns>True if parsing was successful, false if not.</returns>
    public static bool TryParse<T>(this System.Enum theEnum, string valueToParse, out T returnValue) {
        // The out value is default(T) whenever false is returned.
        returnValue = default(T);

        // IsDefined matches member names exactly, including case. It throws if T is not an enum
        // type. theEnum itself is never read.
        if (Enum.IsDefined(typeof(T), valueToParse)) {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
            returnValue = (T)converter.ConvertFromString(valueToParse);

            return true;
        }
        return false;
    }
}
