/*
 * Decides whether a type may be used under a context and returns the granted License.
 */
using System;
using System.ComponentModel;

namespace SnapDevelop.LicenseServices
{
    public interface ILicenseChecker
    {
        License CheckLicense(LicenseContext context, Type type, object instance, bool allowExceptions);
    }
}
