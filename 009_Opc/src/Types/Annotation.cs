#pragma warning disable 1591

using System;


namespace Opc.Types
{
    #region Annotation Class
#if (!OPCUA_EXCLUDE_Annotation)
    /// <summary>
    /// The attribute of an event which contains the annotations.
    /// </summary>
    public class Annotation : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.Annotation_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual string Message { get; set; }

        /// <remarks />
        public virtual string UserName { get; set; }

        /// <remarks />
        public virtual DateTime AnnotationTime { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591
