/*
 * Result of a verification call: a local error code plus a server result.
 */
namespace SnapDevelop.LicenseServices
{
    internal class LicenseResult
    {
        public LicenseResult()
        {
            SrvError = new LicenseSrvResult();
        }

        public LicenseLocalError Error { get; set; }
        public LicenseSrvResult SrvError { get; set; }
    }
}
