/// <summary>
/// Shows a notification, then on each task tick hides it once it is fully shown, and destroys it
/// and ends the task once it is fully hidden. A notification destroyed elsewhere also ends the
/// task.
/// </summary>
public class ShowHideNotificationController
{
    public ShowHideNotificationController(IShowHideNotification notification)
    {
        notification.Show();
        DelegatedTask task = new DelegatedTask((dTime) =>
        {
            if (notification.IsDestroyed)
            {
                return TaskResult.End;
            }

            if (notification.IsFullyShown)
            {                
                notification.Hide();
            }
            else if (notification.IsFullyHidden)
            {
                notification.Destroy();
                return TaskResult.End;
            }

            return TaskResult.Continue;
        }, null);

        GameRoot.Instance.TaskManager.Add(task);
    }
}
