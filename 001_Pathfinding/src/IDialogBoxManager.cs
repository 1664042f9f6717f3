/*
 * Dialog box showing text with flag buttons, reporting the chosen button through a callback.
 */
using System;
/// <summary>
/// Yes is 1 and No is 2, so offering both passes 3.
/// </summary>
[Flags]
public enum DialogBoxButtons { Yes = 1 << 0, No = 1 << 1, }
public interface IDialogBoxManager
{
    bool IsDialogBoxVisible { get; }
    void Show(string text, DialogBoxButtons buttons, Action<DialogBoxButtons> result);
}
