namespace ZALLETIA.Products.Platform
{
    /// <summary>
    /// The state of a <see cref="ProductLicence"/>. NoLicense is the state of a licence whose file
    /// was never found.
    /// </summary>
    public enum ProductLicenceState
    {
        NoLicense = 0,
        FileNotFound,
        FileNotLoaded,
        LicenceInvalid,
        LicenceExpired,
        LicenceValid,
        TrialDayLimit,
        TrialSoftwareLimit,

        // Earlier names: an invalid or tampered licence is LicenceInvalid, one that could not be read is FileNotLoaded.
        plsInvalid = LicenceInvalid,
        plsTampered = LicenceInvalid,
        plsConfuddled = FileNotLoaded
    }
}
