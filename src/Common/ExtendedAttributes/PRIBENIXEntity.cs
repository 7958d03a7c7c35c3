using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 平台实体基类（带扩展属性）
    /// </summary>
    [Serializable]
    public abstract class PRIBENIXEntity : ExtendedAttributes
    {
    }
}
