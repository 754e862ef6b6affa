namespace TechTree
{
    /// <summary>
    /// The category a task belongs to; each has its own tab in the teachings window.
    /// </summary>
    public enum TaskType
    {
        Practical,
        Spiritual,
        Dedication,
        Ascendance,
    }
}
