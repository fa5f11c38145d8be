/*
 * Describes one named field of a binary message layout and moves values between text, typed .NET
 * values and a byte buffer. Parse turns text into a value of the field's type. SetPrimitiveValue
 * writes such a value at Offset plus a caller-supplied base offset, and GetPrimitiveValue reads it
 * back, each optionally reversing byte order. Sizes come from the primitive type, from CustomType,
 * or from the furthest extent of nested child fields. The Parent chain gives each field a
 * slash-joined name path, which Equals and GetHashCode use as its identity.
 */
using System;
using System.Text;
using System.Globalization;
using System.Runtime.InteropServices;

namespace DRAVAVAN.Protocol
{
	public class Argument : ArgumentContainer
	{
		/// <summary>
		/// Type code such as "u8", "s16", "u32", "float" or "char". Any other code has no primitive
		/// type, so sizing falls back to CustomType or child fields, and reads and writes do
		/// nothing.
		/// </summary>
		public string DataType;
		public DataType CustomType;
		public DataType EnumType;
		/// <summary>
		/// Greater than zero makes the field an array of that many elements. For "char" it is the
		/// fixed byte length of the text field.
		/// </summary>
		public int ArrayLength;
		/// <summary>
		/// Byte position relative to the enclosing element. Reads and writes add the caller's
		/// extra_offset to it.
		/// </summary>
		public int Offset;
		public string Value;
		public string Range;
		/// <summary>
		/// The field or other container that holds this field. Parent walks stop at the first
		/// ancestor that is not an Argument.
		/// </summary>
		public ArgumentContainer Parent;
		public bool Visible;

		/// <summary>
		/// Returns the first ancestor that is not an Argument. If some Parent in the chain is null,
		/// the loop also ends and null is returned.
		/// </summary>
		public ArgumentContainer GetRootParent()
		{
			ArgumentContainer container = this;
			while (container is Argument)
			{
				container = ((Argument)container).Parent;
			}
			return container;
		}

		public Type GetPrimitiveType()
		{
			Type result;
			switch (DataType)
			{
				case "u8":
					{
						result = typeof(byte);
						break;
					}
				case "s8":
					{
						result = typeof(sbyte);
						break;
					}
				case "u16":
					{
						result = typeof(ushort);
						break;
					}
				case "s16":
					{
						result = typeof(short);
						break;
					}
				case "u32":
					{
						result = typeof(uint);
						break;
					}
				case "s32":
					{
						result = typeof(int);
						break;
					}
				case "float":
					{
						result = typeof(float);
						break;
					}
				// Char fields are handled as whole strings, not single characters.
				case "char":
					{
						result = typeof(string);
						break;
					}
				default:
					{
						result = null;
						break;
					}
			}
			return result;
		}

		/// <summary>
		/// Returns null for scalars, text fields and non-primitive types. GetPrimitiveValue uses
		/// that null to choose the scalar path, and otherwise fills the returned array. For
		/// example, "u16" with ArrayLength 4 gives a zeroed ushort[4].
		/// </summary>
		public Array GetEmptyPrimitiveArray()
		{
			Type primitiveType = GetPrimitiveType();
			if (primitiveType == null || ArrayLength <= 0 || primitiveType == typeof(string)) return null;
			return Array.CreateInstance(primitiveType, ArrayLength);
		}

		/// <summary>
		/// Throws NullReferenceException on null input and a FormatException or OverflowException
		/// on bad text. Only a lowercase "0x" prefix selects hex; "0X" falls through to decimal
		/// parsing, which uses the current culture, while float always uses the invariant culture.
		/// </summary>
		public object Parse(string str)
		{
			str = str.Trim();
			switch (DataType)
			{
				case "u8":
					{
						// Hex is read as 32 bits and then cast, so in the default unchecked
						// context "0x1FF" becomes 0xFF. Only u8 accepts "true" and "false".
						if (str.StartsWith("0x"))
						{
							return (byte)Convert.ToUInt32(str, 16);
						}
						else if (str.ToLower() == "true")
						{
							return (byte)1;
						}
						else if (str.ToLower() == "false")
						{
							return (byte)0;
						}
						return byte.Parse(str);
					}
				case "s8":
					{
						if (str.StartsWith("0x"))
						{
							// "0xFF" reads as 255 and casts to -1.
							return (sbyte)Convert.ToUInt32(str, 16);
						}
						return sbyte.Parse(str);
					}
				case "u16":
					{
						if (str.StartsWith("0x"))
						{
							return Convert.ToUInt16(str, 16);
						}
						return ushort.Parse(str);
					}
				case "s16":
					{
						if (str.StartsWith("0x"))
						{
							return Convert.ToInt16(str, 16);
						}
						return short.Parse(str);
					}
				case "u32":
					{
						if (str.StartsWith("0x"))
						{
							return Convert.ToUInt32(str, 16);
						}
						return uint.Parse(str);
					}
				case "s32":
					{
						if (str.StartsWith("0x"))
						{
							return Convert.ToInt32(str, 16);
						}
						return int.Parse(str);
					}
				case "float":
					{
						return float.Parse(str, CultureInfo.InvariantCulture);
					}
				case "char":
					{
						return str;
					}
				default:
					{
						return null;
					}
			}
		}

		/// <summary>
		/// Checks the whole field size before writing, so a field that would run past the buffer
		/// throws without changing any byte. Convert.ChangeType throws OverflowException for
		/// out-of-range input, such as 300 for "u8".
		/// </summary>
		public void SetPrimitiveValue(byte[] data_buffer, int extra_offset, object value, bool do_swap)
		{
			int off = Offset + extra_offset;
			if (GetSize() > (data_buffer.Length - off)) throw new IndexOutOfRangeException("Not enough data for encoding");
			int element_size = GetElementSize();
			switch (DataType)
			{
				case "u8":
					{
						if (ArrayLength > 0)
						{
							// A null array writes nothing and leaves the existing bytes as they
							// were.
							if (value == null) return;
							var array = (Array)value;
							// Writes one element per item of the supplied array, advancing by the
							// element size. The field's ArrayLength does not bound this loop.
							for (int i = 0; i < array.Length; i++)
							{
								byte v = (byte)Convert.ChangeType(array.GetValue(i), typeof(byte));
								data_buffer[off] = v;
								off += element_size;
							}
							return;
						}
						byte vv = (byte)Convert.ChangeType(value, typeof(byte));
						data_buffer[off] = vv;
						return;
					}
				case "s8":
					{
						if (ArrayLength > 0)
						{
							if (value == null) return;
							var array = (Array)value;
							for (int i = 0; i < array.Length; i++)
							{
								sbyte v = (sbyte)Convert.ChangeType(array.GetValue(i), typeof(sbyte));
								data_buffer[off] = (byte)v;
								off += element_size;
							}
							return;
						}
						sbyte vv = (sbyte)Convert.ChangeType(value, typeof(sbyte));
						data_buffer[off] = (byte)vv;
						return;
					}
				case "u16":
					{
						if (ArrayLength > 0)
						{
							if (value == null) return;
							var array = (Array)value;
							for (int i = 0; i < array.Length; i++)
							{
								ushort v = (ushort)Convert.ChangeType(array.GetValue(i), typeof(ushort));
								// Swapping happens before BitConverter.GetBytes, which emits host
								// byte order, so do_swap produces the reverse of host order.
								if (do_swap) Protocol1x7x.Swap16(ref v);
								byte[] b = BitConverter.GetBytes(v);
								Array.Copy(b, 0, data_buffer, off, b.Length);
								off += element_size;
							}
							return;
						}
						ushort vv = (ushort)Convert.ChangeType(value, typeof(ushort));
						if (do_swap) Protocol1x7x.Swap16(ref vv);
						byte[] bb = BitConverter.GetBytes(vv);
						Array.Copy(bb, 0, data_buffer, off, bb.Length);
						break;
					}
				case "s16":
					{
						if (ArrayLength > 0)
						{
							if (value == null) return;
							var array = (Array)value;
							for (int i = 0; i < array.Length; i++)
							{
								short v = (short)Convert.ChangeType(array.GetValue(i), typeof(short));
								if (do_swap) Protocol1x7x.Swap16(ref v);
								byte[] b = BitConverter.GetBytes(v);
								Array.Copy(b, 0, data_buffer, off, b.Length);
								off += element_size;
							}
							return;
						}
						short vv = (short)Convert.ChangeType(value, typeof(short));
						if (do_swap) Protocol1x7x.Swap16(ref vv);
						byte[] bb = BitConverter.GetBytes(vv);
						Array.Copy(bb, 0, data_buffer, off, bb.Length);
						break;
					}
				case "u32":
					{
						if (ArrayLength > 0)
						{
							if (value == null) return;
							var array = (Array)value;
							for (int i = 0; i < array.Length; i++)
							{
								uint v = (uint)Convert.ChangeType(array.GetValue(i), typeof(uint));
								if (do_swap) Protocol1x7x.Swap32(ref v);
								byte[] b = BitConverter.GetBytes(v);
								Array.Copy(b, 0, data_buffer, off, b.Length);
								off += element_size;
							}
							return;
						}
						uint vv = (uint)Convert.ChangeType(value, typeof(uint));
						if (do_swap) Protocol1x7x.Swap32(ref vv);
						byte[] bb = BitConverter.GetBytes(vv);
						Array.Copy(bb, 0, data_buffer, off, bb.Length);
						break;
					}
				case "s32":
					{
						if (ArrayLength > 0)
						{
							if (value == null) return;
							var array = (Array)value;
							for (int i = 0; i < array.Length; i++)
							{
								int v = (int)Convert.ChangeType(array.GetValue(i), typeof(int));
								if (do_swap) Protocol1x7x.Swap32(ref v);
								byte[] b = BitConverter.GetBytes(v);
								Array.Copy(b, 0, data_buffer, off, b.Length);
								off += element_size;
							}
							return;
						}
						int vv = (int)Convert.ChangeType(value, typeof(int));
						if (do_swap) Protocol1x7x.Swap32(ref vv);
						byte[] bb = BitConverter.GetBytes(vv);
						Array.Copy(bb, 0, data_buffer, off, bb.Length);
						break;
					}
				case "float":
					{
						if (ArrayLength > 0)
						{
							if (value == null) return;
							var array = (Array)value;
							for (int i = 0; i < array.Length; i++)
							{
								float v = (float)Convert.ChangeType(array.GetValue(i), typeof(float));
								if (do_swap) Protocol1x7x.SwapFloat(ref v);
								byte[] b = BitConverter.GetBytes(v);
								Array.Copy(b, 0, data_buffer, off, b.Length);
								off += element_size;
							}
							return;
						}
						float vv = (float)Convert.ChangeType(value, typeof(float));
						if (do_swap) Protocol1x7x.SwapFloat(ref vv);
						byte[] bb = BitConverter.GetBytes(vv);
						Array.Copy(bb, 0, data_buffer, off, bb.Length);
						break;
					}
				case "char":
					{
						string v = (string)Convert.ChangeType(value, typeof(string));
						byte[] b = Encoding.UTF8.GetBytes(v);
						// Keeps room for a terminating zero. For example, ArrayLength 8 with the
						// 11-byte text "hello world" copies 7 bytes and then zeroes 1.
						int copied = Math.Min(b.Length, ArrayLength - 1);
						Array.Copy(b, 0, data_buffer, off, copied);
						// Zero-fills the rest of the field after the copied text, so the last
						// byte always ends up zero.
						if ((ArrayLength - copied) > 0)
						{
							Array.Clear(data_buffer, off + copied, ArrayLength - copied);
						}
						break;
					}
			}
		}

		/// <summary>
		/// When the field does not fit in the buffer and raising is off, returns zero-valued
		/// results instead. Scalars become 0 of the field's type, arrays come back with all
		/// ArrayLength elements left at zero, and text becomes "".
		/// </summary>
		public object GetPrimitiveValue(byte[] data_buffer, int extra_offset, bool do_swap, bool raise_overflow_exception)
		{
			int off = Offset + extra_offset;
			bool overflow = (GetSize() > (data_buffer.Length - off));
			if (overflow && raise_overflow_exception) throw new IndexOutOfRangeException("Not enough data for decoding");
			Array values = GetEmptyPrimitiveArray();
			int element_size = GetElementSize();
			switch (DataType)
			{
				case "u8":
					{
						if (values != null)
						{
							for (int i = 0; i < ArrayLength; i++)
							{
								// The offset still advances on overflow, so the returned array
								// always has ArrayLength entries.
								if(!overflow) values.SetValue(data_buffer[off], i);
								off += element_size;
							}
							return values;
						}
						if (overflow) return (byte)0;
						return data_buffer[off];
					}
				case "s8":
					{
						if (values != null)
						{
							for (int i = 0; i < ArrayLength; i++)
							{
								if (!overflow) values.SetValue((sbyte)data_buffer[off], i);
								off += element_size;
							}
							return values;
						}
						if (overflow) return (sbyte)0;
						return (sbyte)data_buffer[off];
					}
				case "u16":
					{
						if (values != null)
						{
							for (int i = 0; i < ArrayLength; i++)
							{
								if (!overflow)
								{
									ushort val = BitConverter.ToUInt16(data_buffer, off);
									if (do_swap) Protocol1x7x.Swap16(ref val);
									values.SetValue(val, i);
								}
								off += element_size;
							}
							return values;
						}
						if (overflow) return (ushort)0;
						ushort temp = BitConverter.ToUInt16(data_buffer, off);
						if (do_swap) Protocol1x7x.Swap16(ref temp);
						return temp;
					}
				case "s16":
					{
						if (values != null)
						{
							for (int i = 0; i < ArrayLength; i++)
							{
								if (!overflow)
								{
									short val = BitConverter.ToInt16(data_buffer, off);
									if (do_swap) Protocol1x7x.Swap16(ref val);
									values.SetValue(val, i);
								}
								off += element_size;
							}
							return values;
						}
						if (overflow) return (short)0;
						short temp = BitConverter.ToInt16(data_buffer, off);
						if (do_swap) Protocol1x7x.Swap16(ref temp);
						return temp;
					}
				case "u32":
					{
						if (values != null)
						{
							for (int i = 0; i < ArrayLength; i++)
							{
								if (!overflow)
								{
									uint val = BitConverter.ToUInt32(data_buffer, off);
									if (do_swap) Protocol1x7x.Swap32(ref val);
									values.SetValue(val, i);
								}
								off += element_size;
							}
							return values;
						}
						if (overflow) return (uint)0;
						uint temp = BitConverter.ToUInt32(data_buffer, off);
						if (do_swap) Protocol1x7x.Swap32(ref temp);
						return temp;
					}
				case "s32":
					{
						if (values != null)
						{
							for (int i = 0; i < ArrayLength; i++)
							{
								if (!overflow)
								{
									int val = BitConverter.ToInt32(data_buffer, off);
									if (do_swap) Protocol1x7x.Swap32(ref val);
									values.SetValue(val, i);
								}
								off += element_size;
							}
							return values;
						}
						// Boxed as int, matching the type of the non-overflow result.
						if (overflow) return 0;
						int temp = BitConverter.ToInt32(data_buffer, off);
						if (do_swap) Protocol1x7x.Swap32(ref temp);
						return temp;
					}
				case "float":
					{
						if (values != null)
						{
							for (int i = 0; i < ArrayLength; i++)
							{
								if (!overflow)
								{
									float val = BitConverter.ToSingle(data_buffer, off);
									if (do_swap) Protocol1x7x.SwapFloat(ref val);
									values.SetValue(val, i);
								}
								off += element_size;
							}
							return values;
						}
						if (overflow) return (float)0;
						float temp = BitConverter.ToSingle(data_buffer, off);
						if (do_swap) Protocol1x7x.SwapFloat(ref temp);
						return temp;
					}
				case "char":
					{
						if (overflow) return "";
						// Decodes all ArrayLength bytes and then strips every NUL, including any
						// that appear between characters.
						return Encoding.UTF8.GetString(data_buffer, off, ArrayLength).Replace("\0", "");
					}
				default:
					{
						return null;
					}
			}
		}

		/// <summary>
		/// Checks in order: text is 1 byte per element, primitives use Marshal.SizeOf (byte 1,
		/// short 2, int and float 4), then CustomType, then child fields. A field with none of
		/// these has size 0.
		/// </summary>
		public int GetElementSize()
		{
			int size = 0;
			Type primitive_type = GetPrimitiveType();
			if (primitive_type == typeof(string))
			{
				size = 1;
			}
			else if (primitive_type != null)
			{
				size = Marshal.SizeOf(primitive_type);
			}
			else if (CustomType != null)
			{
				size = CustomType.GetSize();
			}
			else if (Arguments != null)
			{
				// Child offsets are relative to this element, so its size is the furthest child
				// end. For example, a child "u32" at 0 and a child u16[3] at 4 give max(0+4, 4+6)
				// = 10.
				foreach (Argument a in Arguments.Values)
				{
					size = Math.Max(a.Offset + a.GetSize(), size);
				}
			}
			return size;
		}

		/// <summary>
		/// For example, "u32" with ArrayLength 5 is 20 bytes, and "char" with ArrayLength 16 is 16
		/// bytes. ArrayLength 0 or less leaves a single element.
		/// </summary>
		public int GetSize()
		{
			int size = GetElementSize();
			if (ArrayLength > 0) size *= ArrayLength;
			return size;
		}

		/// <summary>
		/// Prepends each name while walking up the Parent chain, including the first non-Argument
		/// container. For example, container "Msg", then "Header", then "Id" gives
		/// "Msg/Header/Id/", trimmed to "Msg/Header/Id".
		/// </summary>
		public string GetNamePath()
		{
			string root_name = "";
			ArgumentContainer a = this;
			while (a != null)
			{
				root_name = a.Name + "/" + root_name;
				if (a is Argument)
				{
					a = ((Argument)a).Parent;
				}
				else
				{
					a = null;
				}
			}
			return root_name.TrimEnd(new char[] { '/' });
		}

		/// <summary>
		/// Children are copied recursively with the new node as their Parent, so the copy's name
		/// paths follow the parent passed in. Only the fields assigned here are carried over.
		/// </summary>
		public Argument Copy(ArgumentContainer parent)
		{
			var newArg = new Argument();
			newArg.Name = Name;
			newArg.Offset = Offset;
			newArg.Parent = parent;
			newArg.ArrayLength = ArrayLength;
			newArg.CustomType = CustomType;
			newArg.DataType = DataType;
			newArg.Visible = Visible;
			// Enumerating the container yields its child Arguments, which are re-added under their
			// own names.
			foreach (Argument arg in this)
			{
				newArg.Arguments.Add(arg.Name, arg.Copy(newArg));
			}
			return newArg;
		}

		/// <summary>
		/// Two Arguments are equal when their name paths match, whatever their types, offsets or
		/// values. The exact type check keeps subclasses from comparing equal to base instances.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (obj.GetType() != GetType()) return false;
			var that = (Argument)obj;
			return GetNamePath().Equals(that.GetNamePath());
		}

		/// <summary>
		/// Hashes the same name path that Equals compares, so hash-based collections stay
		/// consistent. The result changes if a Name or Parent in the chain changes.
		/// </summary>
		public override int GetHashCode()
		{
			return GetNamePath().GetHashCode();
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
