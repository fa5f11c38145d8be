/*
 * Plain value type grouping a bundle's type, version, ccw, date and user.
 */
using System;

namespace ModBusCommunication.BundleFile
{
    public struct BundleHeader
    {
        public ushort bundleType;
        public ushort bundleVersion;
        public ushort ccw;
        public DateTime date;
        public string user;
    };


}
