/// <summary>
/// Objective outcome: unresolved, victory or failed.
/// </summary>
public enum ObjectiveState 
{ 
    Unresolved,
    Victory, 
    Failed
}
