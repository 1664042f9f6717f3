/// <summary>
/// Continue is 0, so an unset result means Continue.
/// </summary>
public enum TaskResult
{
    Continue,   // Go to the next task at next frame
    End         // Stop the task chain
}
