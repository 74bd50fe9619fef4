namespace SnapDevelop.LicenseServices
{
    public interface IEnvironment
    {
        /// <summary>
        /// The folder that keeps AccountsOptions.json.
        /// </summary>
        string UserDataDirectory { get; }
    }
}
