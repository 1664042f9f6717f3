/*
 * Links a boolean checkbox to a numeric value. Unchecking remembers the number and sets it to 0,
 * and rechecking restores it. Any change to the number sets the checkbox to whether the number is
 * nonzero. The preventValueChange flag stops each handler from reacting while the other one is
 * writing.
 */
using System;
using UnityEngine;

public class CheckboxWithNumericSimpleValueCouplingComponent : MonoBehaviour
{
	public ISimpleValueComponent checkbox;
	public ISimpleValueComponent numeric;
	
	/// <summary>
	/// Holds the last nonzero number seen before unchecking, starting from the initial number; it
	/// is restored on recheck.
	/// </summary>
	private float storedValue;
	private bool isSettingCheckboxByNumeric;
	private bool preventValueChange;

	private void Start ()
	{
		if (checkbox == null) {
			throw new NullReferenceException ("checkbox");
		}
		if (numeric == null) {
			throw new NullReferenceException ("numeric");
		}
		storedValue = (float)numeric.GetValue ();
		checkbox.ValueChanged += Checkbox_ValueChanged;
		numeric.ValueChanged += Numeric_ValueChanged;
		checkbox.SetValue (!((float)numeric.GetValue () == 0f));
	}

	private void Checkbox_ValueChanged (object sender, EventArgs e)
	{
		if (preventValueChange) {
			return;
		}
		preventValueChange = true;
		if ((bool)checkbox.GetValue () == false) {
			// checkbox is unchecked ==> back up value and set it to 0
			var numericValue = (float)numeric.GetValue ();
			if (numericValue != 0f) {
				storedValue = (float)numeric.GetValue ();
			}
			// If the number was never nonzero, nothing is written. Example: start at 0 and
			// uncheck; storedValue stays 0 and SetValue is skipped.
			if (storedValue != 0f) {
				numeric.SetValue (0f);
			}
		} else {
			// checkbox is re-checked ==> restore value
			numeric.SetValue ((float)storedValue);
		}
		preventValueChange = false;
	}

	private void Numeric_ValueChanged (object sender, EventArgs e)
	{
		if (preventValueChange) {
			return;
		}
		preventValueChange = true;
		checkbox.SetValue (!((float)numeric.GetValue () == 0f));
		preventValueChange = false;
	}
}
