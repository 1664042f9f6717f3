/// <summary>
/// Locomotion gaits: walking, running and crawling.
/// </summary>
public enum MovementType
{
    Walking,
    Running,
    Crawling
}
