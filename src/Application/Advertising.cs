using System;

using DalroNia.Common;

namespace DalroNia.Application
{
    /// <summary>
    /// 广告（系统、用户或群组所有），投放在广告位中
    /// </summary>
    [Serializable]
    public class Advertising : ExtendedAttributes
    {
        /// <summary>
        /// The class is Serializable, so any field added here or in the base class must itself be
        /// serializable.
        /// </summary>
        public int AdvertisingID { get; set; }

        /// <summary>
        /// 所有者类型
        /// </summary>
        public AdvertisingOwnerTypes OwnerType { get; set; }

        /// <summary>
        /// 所有者ID（用户或群组）
        /// </summary>
        public int OwnerID { get; set; }

        public string AdvertisingName { get; set; }

        /// <summary>
        /// 广告代码
        /// </summary>
        public string Script { get; set; }

        public AdvertisingTypes AdvertisingType { get; set; }

        /// <summary>
        /// 显示次数
        /// </summary>
        public int DisplayTimes { get; set; }

        /// <summary>
        /// 点击次数
        /// </summary>
        public int HitTimes { get; set; }

        /// <summary>
        /// 生效时间
        /// </summary>
        public DateTime EffectiveDateFrom { get; set; }

        /// <summary>
        /// 失效时间
        /// </summary>
        public DateTime EffectiveDateTo { get; set; }

        /// <summary>
        /// IsEnabled and the EffectiveDateFrom/To range are separate values. Nothing in this class
        /// ties them together.
        /// </summary>
        public bool IsEnabled { get; set; }

        public DateTime DateCreated { get; set; }

        /// <summary>
        /// 投放的广告位数
        /// </summary>
        public int UseredPositions { get; set; }
    }
}
