/*
 * Holds a technology's numeric values and a format string that turns them into readable text.
 */
using System;
using UnityEngine;

[Serializable]
public class TechnologyData {
    public string informationTextFormatKey = String.Empty;
    public string       informationTextFormat;
    public float[]      values;
    public string GetInformationText() {
        // The floats are boxed into an object array so each value fills its indexed placeholder,
        // {0}, {1} and so on.
        object[] valuesObject = values.Convert(x => (object)x);
        return string.Format(informationTextFormat, valuesObject);
    }
}
