/*
 * Server outcome of a verification: an error code and its message.
 */
using System;

namespace SnapDevelop.LicenseServices
{
    internal class LicenseSrvResult
    {
        public LicenseServerError ErrorCode { get; set; }
        public String ErrorMessage { get; set; }
    }
}
