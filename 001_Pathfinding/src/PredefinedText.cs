/// <summary>
/// Keys for fixed texts: dialog questions, a continue prompt and loading progress.
/// </summary>
public enum PredefinedText
{
    RestartQuestion,
    ExitToMainMenuQuestion,
    ClickToContinue,
    LoadingProgress
}
