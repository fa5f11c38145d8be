#pragma warning disable 1591
using System;

namespace Opc.Types
{
    #region BuildInfo Class
#if (!OPCUA_EXCLUDE_BuildInfo)
    /// <summary>
    /// Build information for a server.
    /// </summary>
    public class BuildInfo : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.BuildInfo_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual string ProductName { get; set; }

        /// <remarks />
        public virtual string ProductUri { get; set; }

        /// <remarks />
        public virtual string ManufacturerName { get; set; }

        /// <remarks />
        public virtual string SoftwareVersion { get; set; }

        /// <remarks />
        public virtual string BuildNumber { get; set; }

        /// <remarks />
        public virtual DateTime BuildDate { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591
