namespace Obvofen.Core
{
    /// <summary>
    /// Tells the engine how fatal an exception/error is.
    /// </summary>
    public enum ExceptionGrade
    {
        /// <summary>
        /// Bug is value 0, the default for an unassigned grade.
        /// </summary>
        Bug, Warning, Critical
    }
}
