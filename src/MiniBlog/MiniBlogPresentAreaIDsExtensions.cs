/*
 * Extends PresentAreaIDs with a MiniBlogDomain method returning a fixed constant.
 */
using DalroNia.Configuration;

namespace DalroNia.MiniBlog
{
    public static class PresentAreaIDsExtensions
    {
        public static int MiniBlogDomain(this PresentAreaIDs presentAreaIDs)
        {
            return 14;
        }
    }
}
