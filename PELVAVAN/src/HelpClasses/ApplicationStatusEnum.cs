namespace PELVAVAN.HelpClasses
{
    /// <summary>
    ///     Work Status information
    /// </summary>
    public enum ApplicationStatusEnum
    {
        /// <summary>
        /// Values are explicit, and UNEXPECTED is the only negative one, kept outside the 0 to 3
        /// job states.
        /// </summary>
        UNEXPECTED = -1, // if an unexpected value is found
        READY = 0, // Ready
        ERROR = 1, // Something happens
        ABORTED = 2, // Job aborted by user
        DONE = 3 // Job done
    }
}
