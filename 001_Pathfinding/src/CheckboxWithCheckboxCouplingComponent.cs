/*
 * Couples two boolean value components so that a change in one may be copied, optionally inverted,
 * into the other, under a coupling type chosen separately for each target. Handlers are attached
 * in Awake. Start runs both directions once: first B from A, then A from B, so the second pass
 * reads B after it may have been set from A.
 */
using System;
using UnityEngine;

public class CheckboxWithCheckboxCouplingComponent : MonoBehaviour
{
	public enum CheckboxCouplingType
	{
		InheritNone,
		InheritAllways,
		InheritWhenTrue,
		InheritWhenFalse
	}
	
	public ISimpleValueComponent checkboxA;
	/// <summary>
	/// When true, the value copied into A is inverted.
	/// </summary>
	public bool reverseInheritedOnA;
	public ISimpleValueComponent checkboxB;
	public bool reverseInheritedOnB;
	/// <summary>
	/// Governs when A takes B's value; the B type governs the other direction.
	/// </summary>
	public CheckboxCouplingType checkboxACouplingType = CheckboxCouplingType.InheritAllways;
	public CheckboxCouplingType checkboxBCouplingType = CheckboxCouplingType.InheritAllways;
	
	private void Awake ()
	{
		if (checkboxA == null) {
			throw new NullReferenceException ("checkboxA");
		}
		if (checkboxB == null) {
			throw new NullReferenceException ("checkboxB");
		}
		checkboxA.ValueChanged += CheckboxA_ValueChanged;
		checkboxB.ValueChanged += CheckboxB_ValueChanged;
	}

	private void Start ()
	{
		SolveCoupling (checkboxBCouplingType, checkboxB, checkboxA, reverseInheritedOnB);
		SolveCoupling (checkboxACouplingType, checkboxA, checkboxB, reverseInheritedOnA);
	}

	private void CheckboxA_ValueChanged (object sender, EventArgs e)
	{
		SolveCoupling (checkboxBCouplingType, checkboxB, checkboxA, reverseInheritedOnB);
	}

	private void CheckboxB_ValueChanged (object sender, EventArgs e)
	{
		SolveCoupling (checkboxACouplingType, checkboxA, checkboxB, reverseInheritedOnA);
	}

	private void SolveCoupling (CheckboxCouplingType couplingType, ISimpleValueComponent checkboxTarget, ISimpleValueComponent checkboxSource, bool reverseOnInherit)
	{
		// Both components are assumed to hold bools; the unboxing cast fails on any other value.
		var sourceValue = (bool)checkboxSource.GetValue ();
		switch (couplingType) {
		case CheckboxCouplingType.InheritNone:
			break;
		case CheckboxCouplingType.InheritAllways:
			checkboxTarget.SetValue (reverseOnInherit ? !sourceValue : sourceValue);
			break;
		// Example: with InheritWhenFalse and reverse set, a source of false writes true to the
		// target, while a source of true leaves the target as it is.
		case CheckboxCouplingType.InheritWhenFalse:
			if (!sourceValue) {
				checkboxTarget.SetValue (reverseOnInherit ? !sourceValue : sourceValue);
			}
			break;
		case CheckboxCouplingType.InheritWhenTrue:
			if (sourceValue) {
				checkboxTarget.SetValue (reverseOnInherit ? !sourceValue : sourceValue);
			}
			break;
		}
	}
}
