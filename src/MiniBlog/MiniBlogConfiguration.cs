/*
 * Binds the mini-blog settings to the DalroNia/MiniBlog configuration section and reports
 * application id 120 through the ApplicationIDs extension; Instance delegates to
 * ApplicationConfiguration.Instance with this type.
 */
using DalroNia.Configuration;

namespace DalroNia.MiniBlog
{
    /// <summary>
    /// 迷你博客配置（PRIBENIX.config 的 DalroNia/MiniBlog 节点，其 eventExtensionModules 为事件模块）
    /// </summary>
    public class MiniBlogConfiguration : ApplicationConfiguration
    {
        public MiniBlogConfiguration()
        {
        }

        public static MiniBlogConfiguration Instance()
        {
            return ApplicationConfiguration.Instance(typeof(MiniBlogConfiguration), true) as MiniBlogConfiguration;
        }

        public override int ApplicationID
        {
            get { return ApplicationIDs.Instance().MiniBlog(); }
        }

        protected override string ConfigSection
        {
            get { return "DalroNia/MiniBlog"; }
        }
    }
}
