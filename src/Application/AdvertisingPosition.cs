using System;

namespace DalroNia.Application
{
    /// <summary>
    /// 广告位
    /// </summary>
    [Serializable]
    public class AdvertisingPosition
    {
        /// <summary>
        /// 广告位编码
        /// </summary>
        public string PositionCode { get; set; }

        /// <summary>
        /// 所有者类型
        /// </summary>
        public AdvertisingOwnerTypes OwnerType { get; set; }

        /// <summary>
        /// Maximum and UseredAdvertisings are plain stored counts. Nothing in this class keeps the
        /// used count within Maximum.
        /// </summary>
        public int Width { get; set; }

        public int Height { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// 最多投放的广告数
        /// </summary>
        public int Maximum { get; set; }

        /// <summary>
        /// 已投放的广告数
        /// </summary>
        public int UseredAdvertisings { get; set; }

        /// <summary>
        /// 是否允许投放系统广告
        /// </summary>
        public bool AllowSystem { get; set; }

        /// <summary>
        /// 广告位示意图
        /// </summary>
        public string ImageUrl { get; set; }
    }
}
