namespace MelveVo.Plugin.Misc.ContentManager
{
    /// <summary>
    /// Represents LicenseStatus type of status
    /// </summary>
    public enum LicenseStatus
    {
        /// <summary>
        /// Unregistered
        /// </summary>
        Unregistered = 0,

        /// <summary>
        /// Registered
        /// </summary>
        Registered = 1,

        /// <summary>
        /// Expired
        /// </summary>
        Expired = 3,

        /// <summary>
        /// BadProof
        /// </summary>
        BadProof = 4,

        /// <summary>
        /// BadSerialNumber
        /// </summary>
        BadSerialNumber = 5,

        /// <summary>
        /// Development
        /// </summary>
        Development = 6,

        /// <summary>
        /// ContactToSupport
        /// </summary>
        ContactToSupport = 7,

        /// <summary>
        /// TrialExpired
        /// </summary>
        TrialExpired = 8,
    }
}
