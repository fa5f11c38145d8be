/*
 * Extends DataValue with the node id and attribute it belongs to, and bases hashing and equality
 * on its text form.
 */
namespace Opc
{
    using System;
    using Opc.Types;

    public class DataValueEx : DataValue
    {
        public Opc.Types.NodeId NodeId;
        public AttributeIds Attribute;

        public DataValueEx(Opc.Types.NodeId id, AttributeIds attribute, Variant value, Opc.Types.StatusCodes error, DateTime sourceTime)
        {
            NodeId = id;
            Attribute = attribute;
            Value = value;
            StatusCode = error;
            SourceTimestamp = sourceTime;
        }

        public override string ToString()
        {
            // Status code and source timestamp are left out, so values differing only in those
            // compare equal.
            return NodeId.ToString() + ";" + Attribute + ";" + (Value == null ? "null" : Value.ToString((IFormatProvider)null));
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Any object whose ToString gives the same text counts as equal, even one of another
            // type.
            return obj != null && string.Equals(ToString(), obj.ToString());
        }
    }
}
