// 部分文件 using 了 DalroNia.Framework 与 DalroNia.ApplicationSupport 两个命名空间，其中没有类型；在此声明它们
namespace DalroNia.Framework
{
}

namespace DalroNia.ApplicationSupport
{
}
