/*
 * Describes a license failure as either a local error or a server error, plus a message.
 */
using System;

namespace SnapDevelop.LicenseServices
{
    public class LicenseError
    {
        public Boolean IsLocalError { get; set; }
        public LicenseLocalError LocalError { get; set; }
        public LicenseServerError ServerError { get; set; }
        public String ErrorMessage { get; set; }
    }
}
