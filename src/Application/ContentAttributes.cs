/*
 * Enums for link kinds, advertisement owners and advertisement content kinds.
 */
using System.Drawing;

namespace DalroNia.Application
{
    public enum LinkTypes
    {
        Text = 1,
        Image = 2
    }

    public enum AdvertisingOwnerTypes
    {
        System = 0,
        User = 1,
        Club = 2
    }

    public enum AdvertisingTypes
    {
        Script = 0,
        Image = 1,
        Flash = 2
    }
}
