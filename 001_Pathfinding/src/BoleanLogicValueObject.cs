/*
 * A read-only boolean that evaluates a postfix (reverse Polish) expression over an array of
 * boolean value objects and re-evaluates whenever any argument changes. The constructor parses the
 * string once into element codes, subscribes to each argument's ValueChanged and snapshots the
 * current values. Each change updates the snapshot at the sender's position and recomputes with a
 * reused stack. Destroy unsubscribes from every argument and raises Destroyed once.
 */
using System;
using System.Collections.Generic;

public class BoleanLogicValueObject : ValueObject<bool>, IDestroyable
{
    public BoleanLogicValueObject(object owner, IValueObject<bool>[] arguments, string postfixNotation)
        : base(owner, true)
    {
        if (postfixNotation == null)
            throw new ArgumentNullException("postfixNotation");
        this.Equation = ConvertStringToEquation(postfixNotation);
        if (arguments == null)
            throw new ArgumentNullException("arguments");
        // The capacity is only an initial size; the stack grows as needed.
        this.ResultsStack = new Stack<bool>(arguments.Length / 2);

        this.Arguments = arguments;
        this.CurrentValues = new bool[arguments.Length];
        for (int i = 0; i < this.Arguments.Length; i++)
        {
            IValueObject<bool> argument = this.Arguments[i];
            argument.ValueChanged += new EventHandler<ValueChangedEventArgs<bool>>(Argument_ValueChanged);
            this.CurrentValues[i] = argument.Value;
        }

        this.SetByPassReadOnly(EvaluateEquation());
    }

    public event EventHandler<EventArgs> Destroyed;
    private bool[] CurrentValues
    {
        get;
        set;
    }
    private IValueObject<bool>[] Arguments
    {
        get;
        set;
    }
    private EquationElement[] Equation
    {
        get;
        set;
    }
    private Stack<bool> ResultsStack
    {
        get;
        set;
    }

    #region Event Handlers

    private void Argument_ValueChanged(object sender, ValueChangedEventArgs<bool> e)
    {
        // The sender's position in Arguments selects which cached value to replace.
        int index = Array.IndexOf(this.Arguments, sender as IValueObject<bool>);
        this.CurrentValues[index] = e.Value;
        this.SetByPassReadOnly(this.EvaluateEquation());
    }

    #endregion

    private EquationElement[] ConvertStringToEquation(string postfixNotation)
    {
        // Tokens are split on whitespace and uppercased, so "t" and "f" are accepted too. For
        // example, "0 1 & !" becomes argument 0, argument 1, And, Negation.
        string[] elements = postfixNotation.ToUpper().Split(new char[0], StringSplitOptions.RemoveEmptyEntries);
        return elements.Convert<string, EquationElement>(element =>
            {
                if (element == "&")
                    return EquationElement.And;
                if (element == "|")
                    return EquationElement.Or;
                if (element == "^")
                    return EquationElement.Xor;
                if (element == "!")
                    return EquationElement.Negation;
                if (element == "F")
                    return EquationElement.False;
                if (element == "T")
                    return EquationElement.True;

                int index;
                // A numeric token n is stored as n plus _FirstIndexEnumValue (6), so "2" becomes
                // code 8.
                if (Int32.TryParse(element, out index))
                    return (EquationElement)(index + (int)EquationElement._FirstIndexEnumValue);
                throw new GameException("Unrecognized element: " + element);
            }
        );
    }

    /// <summary>
    /// Trace of "0 1 &amp; !" with values true and false: push true, push false, And pops both and
    /// pushes false, Negation pushes true, and the one remaining item gives the result true.
    /// </summary>
    private bool EvaluateEquation()
    {
        for (int i = 0; i < this.Equation.Length; i++)
        {
            switch (this.Equation[i])
            {
                case EquationElement.False:
                    this.ResultsStack.Push(false);
                    break;
                case EquationElement.True:
                    this.ResultsStack.Push(true);
                    break;
                case EquationElement.Or:
                    // A binary operator needs two values already on the stack, or Pop throws
                    // InvalidOperationException. The right operand is popped first.
                    bool or2 = this.ResultsStack.Pop();
                    bool or1 = this.ResultsStack.Pop();
                    this.ResultsStack.Push(or1 || or2);
                    break;
                case EquationElement.And:
                    bool and2 = this.ResultsStack.Pop();
                    bool and1 = this.ResultsStack.Pop();
                    this.ResultsStack.Push(and1 && and2);
                    break;
                case EquationElement.Xor:
                    bool xor2 = this.ResultsStack.Pop();
                    bool xor1 = this.ResultsStack.Pop();
                    this.ResultsStack.Push(xor1 ^ xor2);
                    break;
                case EquationElement.Negation:
                    bool negation = this.ResultsStack.Pop();
                    this.ResultsStack.Push(!negation);
                    break;
                default:
                    // Any code at or above _FirstIndexEnumValue is read back as an argument index.
                    this.ResultsStack.Push(this.CurrentValues[(int)this.Equation[i] - (int)EquationElement._FirstIndexEnumValue]);
                    break;
            }
        }

        // Exactly one value must remain; "0 1" leaves two on the stack and throws.
        if (this.ResultsStack.Count != 1)
        {
            throw new GameException("Error during evaluation of Equation, ResultStack != 1");
        }

        return this.ResultsStack.Pop();
    }

    #region Destroyable

    public bool IsDestroyed
    {
        get;
        protected set;
    }
    protected bool IsDestroying
    {
        get;
        private set;
    }
    /// <summary>
    /// Repeated or re-entrant calls return early. Destroyed fires once and its handlers are then
    /// dropped.
    /// </summary>
    public void Destroy()
    {
        if (IsDestroyed)
            return;

        if (IsDestroying)
            return;

        IsDestroying = true;

        OnDestroy();
        IsDestroyed = true;
        if (Destroyed != null)
            this.Destroyed(this, EventArgs.Empty);

        Destroyed = null;
        IsDestroying = false;
    }

    protected virtual void OnDestroy()
    {
        foreach (var argument in Arguments)
        {
            // A new delegate removes the earlier one because delegate equality compares target and
            // method.
            argument.ValueChanged -= new EventHandler<ValueChangedEventArgs<bool>>(Argument_ValueChanged);
        }
    }

    #endregion

    /// <summary>
    /// Codes 0 to 5 are constants and operators; _FirstIndexEnumValue marks where argument indexes
    /// begin.
    /// </summary>
    private enum EquationElement
    {
        False = 0,
        True,
        Or,
        Xor,
        And,
        Negation,

        _FirstIndexEnumValue,
    }
}
