using System;

namespace Opc.Types
{
    /// <summary>
    /// A class that represents a ByteString.
    /// </summary>
    public sealed class ByteString
    {
        #region Private Members
        private byte[] m_str;
        #endregion
        
        #region Public Properties
        /// <summary>
		/// The actual data encapsulated.
        /// </summary>
        public byte[] String
        {
			get { return m_str; }
			// The setter replaces the buffer reference without copying it. Changing the buffer
			// while the instance is used as a dictionary key makes the key unreachable.
			set { m_str = value; }
        }
        
		/// <summary>
        /// The number of bytes in the data.
        /// </summary>
        public int Length
        {
            get
            {
                // A null buffer reports a length of zero, so callers can read Length without
                // checking for null first.
                if (m_str != null) return m_str.Length;
                return 0;
            }
        }        
        #endregion

        #region Public Operators
        /// <summary>
        /// Converts a ByteString to a array of bytes.
        /// </summary>
        public static implicit operator byte[](ByteString str)
        {
            // A null ByteString converts to a null array instead of throwing.
            if (str == null)
            {
                return null;
            }

            return str.String;
        }

        /// <summary>
        /// Converts a byte string as a ByteString.
        /// </summary>
        public static implicit operator ByteString(byte[] str)
        {
            // A null array converts to a null ByteString, not to a wrapper around null, so null
            // survives a round trip through both conversions.
            if (str == null)
			{
				return null;
			}

            ByteString value = new ByteString();

			// The array is stored by reference and not copied, so later changes to the caller's
			// array show up in this value and change its hash.
			value.String = str;

            return value;
        }
        #endregion
        
        #region Overridden Methods
		/// <summary>
		/// Returns true if the object is equal to the specified value.
		/// </summary>
        public override bool Equals(Object obj)
        {        
            if (obj == null || !(obj is ByteString))
            {
                return false;
            }

            ByteString str2 = (ByteString)obj;
                                     
			// Comparing lengths first is cheap, and it keeps the byte loop below from indexing
			// past the end of the shorter buffer.
			if (str2.Length != this.Length)
            {
                return false;
            }
			
			// Two null buffers count as equal. A null buffer against an empty array is not equal,
			// even though both report a Length of zero.
			if (m_str == null && str2.m_str == null)
			{
				return true;
			}

            if (m_str == null || str2.m_str == null)
            {
                return false;
            }

			// Bytes are compared one by one, so two instances holding different arrays with the
			// same content are equal.
			for (int ii = 0; ii < this.String.Length; ii++)
            {
                if (m_str[ii] != str2.m_str[ii])
                {
                    return false;
                }
            }

            return true;
        }
                     
        /// <summary>
        /// Returns the hash code for the object.
        /// </summary>
        public override int GetHashCode()
        {
            // A null buffer hashes to 0. An empty array hashes to 17, which is consistent with
            // Equals treating null and empty as unequal.
            if (String == null)
            {
                return 0;
            }

            // The hash must agree with Equals, so it is computed from the content. For example,
            // the bytes {1, 2} hash to (17*31+1)*31+2 = 16370. A large buffer can overflow int,
            // which wraps around in unchecked context.
            int hash = 17;

            for (int ii = 0; ii < String.Length; ii++)
            {
                hash = hash * 31 + String[ii];
            }

            return hash;
        }                    
        #endregion
    }
}
