namespace DALLETRA.Logging
{
    /// <summary>
    /// Event ids of the transform framework's log entries.
    /// </summary>
    public enum TransformFrameworkEventIds
    {
        OnErrorEvent = 1,
        ExceptionEvent = 2
    }

    /// <summary>
    /// Categories of the transform framework's log entries.
    /// </summary>
    public enum TransformFrameworkEventCategories
    {
        Controller = 1,
        ThreadCoordination = 2
    }
}
