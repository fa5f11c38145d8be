using System;
using System.ServiceModel;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Opc.Types
{
    /// <summary>
    /// Specifies an operation input or output argument in a method.
    /// </summary>
    public partial class Argument : IOpcObject
    {
        #region Constructors
        /// <summary>
        /// An initializing constructor.
        /// </summary>
        public Argument() { }

        /// <summary>
        /// An initializing constructor for a scalar value.
        /// </summary>
        /// <param name="name">The argument name.</param>
        /// <param name="type">The argument type.</param>
        public Argument(string name, DataTypeIds type)
        {
            // ValueRank -1 marks a scalar, and no ArrayDimensions are set.
            this.Name = name;
            this.ValueRank = -1;
            this.DataType = new NodeId(type);
        }

        /// <summary>
        /// An initializing constructor for a scalar or array value.
        /// </summary>
        /// <param name="name">The argument name.</param>
        /// <param name="type">The argument type.</param>
        /// <param name="isArray">if set to <c>true</c> the argument is an array of the specified type.</param>
        public Argument(string name, DataTypeIds type, bool isArray)
        {
            this.Name = name;
            // true gives rank 1, a one-dimensional array with no length limit. false gives -1, a
            // scalar.
            this.ValueRank = isArray?1:-1;
            this.DataType = new NodeId(type);
        }

        /// <summary>
        /// An initializing constructor for with an array dimension.
        /// </summary>
        /// <param name="name">The argument name.</param>
        /// <param name="type">The argument type.</param>
        /// <param name="arrayLength">Length of the array.</param>
        public Argument(string name, DataTypeIds type, uint arrayLength)
        {
            this.Name = name;
            // A fixed-length array has rank 1 with a single dimension. A length of 0 means that
            // dimension has no length limit.
            this.ValueRank = 1;
            this.ArrayDimensions = new uint[] { arrayLength };
            this.DataType = new NodeId(type);
        }
        #endregion

        #region IOpcObject members
        /// <summary>
        /// Gets the id for the binary encoding.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public NodeIds BinaryEncodingId
        {
            // Names the encoding id that this object is written under in binary form.
            get { return NodeIds.Argument_Encoding_DefaultBinary; }
        }
        #endregion

        /// <summary>
        /// The human-readable name of the argument.
        /// </summary>
        /// <value>The argument's name.</value>
        public virtual string Name { get; set; }

        /// <summary>
        /// The OPC UA data type of the argument.
        /// </summary>
        /// <value>The argument's data type.</value>
        public virtual NodeId DataType { get; set; }
       
        /// <summary>
        /// Indicates whether a scalar or an array is expected.
        ///  >= 0 - array;
        ///  -1 - a scalar;
        ///  -2 - can be an array or a scalar;
        ///  -3 - a scalar, array, or even multidimensional array.     
        /// </summary>
        /// <value>
        /// The rank of the value.
        /// </value>
        public virtual int ValueRank { get; set; }

        /// <summary>
        /// Provides you with the length of each array dimension. 
        /// Value 0 means that the array is unconstrained or unknown in that dimension. 
        /// If no constraints are available, no array dimensions can be indicated in this property.
        /// </summary>
        /// <value>
        /// The values for each array dimension.
        /// </value>
        public virtual uint[] ArrayDimensions { get; set; }
        
        /// <summary>
        /// The localized text to display when the argument is described.
        /// </summary>
        /// <value>The argument's description.</value>
        public virtual LocalizedText Description { get; set; }
    }

    /// <summary>
    /// Provides definitions for each value in an enumeration.
    /// </summary>
    public partial class EnumValueInfo : IOpcObject
    {
        #region Constructors
        /// <summary>
        /// An initializing constructor.
        /// </summary>
        public EnumValueInfo() { }

        /// <summary>
        /// An initializing constructor.
        /// </summary>
        /// <param name="value">The enum value.</param>
        /// <param name="display">The display name.</param>
        public EnumValueInfo(int value, string display)
        {
            this.Value = value;
            // Uses LocalizedText's explicit conversion from string.
            this.DisplayName = (LocalizedText)display;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the display name as a string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Uses the explicit conversion back to string. What this returns for a null
            // DisplayName depends on that conversion.
            return (string)DisplayName;
        }
        #endregion
        #region IOpcObject members
        /// <summary>
        /// Gets the id for the binary encoding.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public NodeIds BinaryEncodingId
        {
            // Binary encoding id for this structure.
            get { return NodeIds.EnumValueInfo_Encoding_DefaultBinary; }
        }
        #endregion

        /// <summary>
        /// The numeric value.
        /// </summary>
        public virtual long Value { get; set; }

        /// <summary>
        /// The display name.
        /// </summary>
        public virtual LocalizedText DisplayName { get; set; }      

        /// <summary>
        /// The description.
        /// </summary>
        public virtual LocalizedText Description { get; set; }
    }

    /// <summary>
    /// Contains a detailed diagnostic information.
    /// </summary>
    public partial class DiagnosticInfo : ICloneable, IOpcObject
    {
        #region ICloneable Members
        /// <summary>
        /// Creates a clone of the structure.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // A shallow copy: the clone and the original share the same InnerDiagnosticInfo and
            // AdditionalInfo objects.
            return this.MemberwiseClone();
        }
        #endregion

        #region IOpcObject members
        /// <summary>
        /// Gets the id for the binary encoding.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public NodeIds BinaryEncodingId
        {
            // Unlike the other types, this returns the DiagnosticInfo id itself, not an encoding
            // id.
            get { return NodeIds.DiagnosticInfo; }
        }
        #endregion

        /// <summary>
        /// Determines whether the symbolic id is specified.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the symbolic id is specified; otherwise, <c>false</c>.
        /// </value>
        public virtual bool SymbolicIdSpecified { get; set; }

        /// <summary>
        /// Determines whether the namespace URI is specified.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the namespace URI is specified; otherwise, <c>false</c>.
        /// </value>
        public virtual bool NamespaceUriSpecified { get; set; }

        /// <summary>
        /// Determines whether the localized text is specified.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the localized text is specified; otherwise, <c>false</c>.
        /// </value>
        public virtual bool LocalizedTextSpecified { get; set; }

        /// <summary>
        /// Determines whether the locale is specified.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the locale is specified; otherwise, <c>false</c>.
        /// </value>
        public virtual bool LocaleSpecified { get; set; }

        /// <summary>
        /// Determines whether the addition info is specified.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the addition info is specified; otherwise, <c>false</c>.
        /// </value>
        public virtual bool AdditionalInfoSpecified { get; set; }

        /// <summary>
        /// Determines whether the inner status code is specified.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the inner status code is specified; otherwise, <c>false</c>.
        /// </value>
        public virtual bool InnerStatusCodeSpecified { get; set; }

        /// <summary>
        /// Determines whether the inner diagnostic info is specified.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the inner diagnostic info is specified; otherwise, <c>false</c>.
        /// </value>
        public virtual bool InnerDiagnosticInfoSpecified { get; set; }

        /// <summary>
        /// Determines whether the first reserved flag is set.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the first reserved flag is set; otherwise, <c>false</c>.
        /// </value>
        public virtual bool Reserved1 { get; set; }

        /// <summary>
        /// The symbolic identifier.
        /// </summary>
        public virtual int SymbolicId { get; set; }

        /// <summary>
        /// The namespace URI.
        /// </summary>
        public virtual int NamespaceUri { get; set; }

        /// <summary>
        /// The locale identifier.
        /// </summary>
        public virtual int Locale { get; set; }

        /// <summary>
        /// Gets or sets the localized text.
        /// </summary>
        public virtual int LocalizedText { get; set; }

        /// <summary>
        /// The addition info.
        /// </summary>
        public virtual string AdditionalInfo { get; set; }

        /// <summary>
        /// The inner status code.
        /// </summary>
        public virtual StatusCodes InnerStatusCode { get; set; }

        /// <summary>
        /// The inner diagnostic info.
        /// </summary>
        public virtual DiagnosticInfo InnerDiagnosticInfo { get; set; }
    }
}
