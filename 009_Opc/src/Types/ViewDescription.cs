#pragma warning disable 1591

using System;


namespace Opc.Types
{
    #region ViewDescription Class
#if (!OPCUA_EXCLUDE_ViewDescription)
    /// <summary>
    /// Identifies the view to browse.
    /// </summary>
    public class ViewDescription : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.ViewDescription_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual NodeId ViewId { get; set; }

        /// <remarks />
        public virtual DateTime Timestamp { get; set; }

        /// <remarks />
        public virtual uint ViewVersion { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591
