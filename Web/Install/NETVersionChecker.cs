/*
 * Decides whether the running CLR can host a required .NET Framework version by mapping the
 * requested number onto a CLR version and comparing it with Environment.Version.
 */
using System;

namespace DalroNia.Web.Install
{
    /// <summary>
    /// 检测运行环境的.NET Framework版本
    /// </summary>
    public static class NETVersionChecker
    {
        /// <summary>
        /// 要求的.NET Framework版本
        /// </summary>
        public class DOTNETVersionInfo
        {
            public double FrameworkVersion;
            public int ServicePack;
        }

        /// <summary>
        /// 当前运行时是否满足要求的版本（高版本运行时包含低版本及其服务包）
        /// </summary>
        public static bool CheckRequiredDOTNETVersion(DOTNETVersionInfo required)
        {
            Version runtime = Environment.Version;
            int major = (int)required.FrameworkVersion;
            // This takes the first decimal digit, so 3.5 gives major 3 and minor 5.
            int minor = (int)Math.Round((required.FrameworkVersion - major) * 10);
            // Framework 3.x runs on CLR 2.0 and 4.x on CLR 4.0, so a requirement of 3.5 becomes
            // 2.0, and both a 2.0 and a 4.0 runtime pass.
            if (major == 3) { major = 2; minor = 0; }
            else if (major == 4) minor = 0;
            if (runtime.Major != major)
                return runtime.Major > major;
            return runtime.Minor >= minor;
        }
    }
}
