namespace TechTree
{
    /// <summary>
    /// Permanent tasks are given in every game; Easy and Hard ones are picked from the optional
    /// pools of TaskDescriptions.
    /// </summary>
    public enum TaskDifficulty
    {
        Permanent,
        Temporary,
        Easy,
        Hard,
    }
}
