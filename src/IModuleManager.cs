/*
 * Hands out the host's module entries that pass the given predicate.
 */
using System;
using System.Collections.Generic;

namespace SnapDevelop.LicenseServices
{
    public interface IModuleManager
    {
        IEnumerable<ModuleData> GetModuleDatas(Func<ModuleData, bool> predicate);
    }
}
