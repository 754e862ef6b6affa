public enum Need : int {
    Sustenance,
    Offspring,
    Fellowship,
    Surplus,
    Esteem,
    Safety,

    Count,
    /// <summary>
    /// Sits after Count so it is never counted among the real needs.
    /// </summary>
    Unassigned,  // Used as a clever efficiency
}
