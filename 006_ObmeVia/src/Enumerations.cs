namespace ObmeVia
{
    /// <summary>
    /// Upload status
    /// </summary>
    public enum UploadEventStatus
    {
        /// <summary>
        /// Upload is in progress
        /// </summary>
        InProgress,
        /// <summary>
        /// Upload has been completed successfully
        /// </summary>
        Completed,
        /// <summary>
        /// Upload has an error
        /// </summary>
        Error
    }

    /// <summary>
    /// For internal use only, do not use please
    /// </summary>
    public enum WizardMode { FullWizardMode, LimitedWizardMode, NoWizardMode }

    /// <summary>
    /// Rule for checking a setting value. Being a struct, it is copied on assignment, so changing a
    /// copy leaves the original untouched. A default instance has both lengths at zero and a null
    /// pattern and message.
    /// </summary>
    struct ValidationRule
    {
        /// <summary>
        /// Minimum allowed length for target value
        /// </summary>
        public int MinLength;
        /// <summary>
        /// Maxium allowed length for target value
        /// </summary>
        public int MaxLength;
        /// <summary>
        /// Regular expression to validate target value
        /// </summary>
        public string RegexExp;
        /// <summary>
        /// Message to show when target value fails to match
        /// </summary>
        public string ErrorMessage;
    }
}
