/*
 * Reads a protocol definition from XML into dictionaries of data types, transmission messages and
 * flash sectors, and converts between raw byte buffers and trees of argument values. Load reads
 * header attributes from either a Protocol1x7x root or a file/data root, then data types, then
 * messages, then flash sectors. Messages and sectors get their Argument trees from ParseArguments,
 * and UnpackCustomDataTypes then copies each referenced data type's fields under the argument that
 * uses it. Sector arrays are split into one sector per element and indexed by sector number.
 * EncodeData, DecodeData and SwapByteString walk the same argument tree, adding each nested
 * argument's offset to its parent's base offset.
 */
using System;
using System.Linq;
using System.Xml;
using System.Collections.Generic;

namespace DRAVAVAN.Protocol
{
    public class Protocol1x7xXmlDefinitions
    {
		/// <summary>
		/// Taken from the ccw attribute of whichever root layout the document uses; stays null when
		/// the attribute is absent.
		/// </summary>
		public string CCW {get; private set;}
		public string FilePath { get; private set; }
		public string Version { get; private set; }
		/// <summary>
		/// Set only from a Protocol1x7x root; documents using the file/data layout leave this null.
		/// </summary>
		public string Endianness { get; private set; }
        public Dictionary<string, TransmissionMessage> Messages { get; private set; }
        public Dictionary<string, DataType> DataTypes { get; private set; }
        public Dictionary<string, FlashSector> FlashSectors { get; private set; }
        /// <summary>
        /// Keyed by sector number; only sectors with Sector_no above zero are entered, so sector 0
        /// is reachable only through the scan in GetFlashSector.
        /// </summary>
        public Dictionary<int, FlashSector> FlashIndex { get; private set; }
        /// <summary>
        /// Stays 0 when there is no Flash element or no sector_size attribute.
        /// </summary>
        public int FlashSectorSize { get; private set; }
        public int FlashBlockSize { get; private set; }

	    public Protocol1x7xXmlDefinitions()
		{
			Messages = new Dictionary<string, TransmissionMessage>();
			DataTypes = new Dictionary<string, DataType>();
			FlashSectors = new Dictionary<string, FlashSector>();
            FlashIndex = new Dictionary<int, FlashSector>();
		}

        /// <summary>
        /// Adds to the existing dictionaries without clearing them, so loading a second document
        /// with the same names throws on the duplicate key; LoadFile clears first.
        /// </summary>
        public void Load(XmlDocument xml)
        {
			// Two root layouts are accepted; in the other branch a file root with a data child is
			// required, or the indexer chain dereferences null.
			if (xml["Protocol1x7x"] != null)
			{
				if (xml["Protocol1x7x"].Attributes["ccw"] != null)
				{
					CCW = xml["Protocol1x7x"].Attributes["ccw"].Value;
				}

				if (xml["Protocol1x7x"].Attributes["xml_version"] != null)
				{
					Version = xml["Protocol1x7x"].Attributes["xml_version"].Value;
				}

				if (xml["Protocol1x7x"].Attributes["endianness"] != null)
				{
					Endianness = xml["Protocol1x7x"].Attributes["endianness"].Value;
				}
			}
			else
			{
				if (xml["file"]["data"].Attributes["ccw"] != null)
				{
					CCW = xml["file"]["data"].Attributes["ccw"].Value;
				}

				if (xml["file"].Attributes["version"] != null)
				{
					Version = xml["file"].Attributes["version"].Value;
				}
			}

            // "//Flash" takes the first Flash element anywhere in the document; a non-numeric size
            // attribute makes int.Parse throw FormatException.
            XmlNode flash = xml.SelectSingleNode("//Flash");
            if (flash != null && flash.Attributes != null && flash.Attributes["sector_size"] != null)
                FlashSectorSize = int.Parse(flash.Attributes["sector_size"].Value);
			if (flash != null && flash.Attributes != null && flash.Attributes["block_size"] != null)
                FlashBlockSize = int.Parse(flash.Attributes["block_size"].Value);

            // Data types are loaded before messages and sectors because ParseArguments resolves
            // custom and enum types by looking them up in DataTypes.
            foreach (XmlNode dataType in xml.SelectNodes("//DataType")) //load data types
            {
                DataType type = new DataType();
			    if(dataType.Attributes["name"] != null)
                    type.Name = dataType.Attributes["name"].Value;
				if(dataType.Attributes["type"] != null)
                    type.Type = dataType.Attributes["type"].Value;

                // Types are resolved only from entries already added, so a data type can refer
                // only to data types that appear earlier in document order.
                type.Arguments = ParseArguments(dataType, type);
                // A duplicate type name throws ArgumentException from Add, and a type without a
                // name attribute has a null key and throws ArgumentNullException.
                DataTypes.Add(type.Name, type);
            }

            foreach (XmlNode message in xml.SelectNodes("//TransmissionMessage")) //load message definitions
            {
                TransmissionMessage msg = new TransmissionMessage();
				if (message.Attributes["name"] != null)
                    msg.Name = message.Attributes["name"].Value;
				if (message.Attributes["value"] != null)
                    msg.Value = int.Parse(message.Attributes["value"].Value);
				if (message.Attributes["response"] != null)
                    msg.IsResponse = bool.Parse(message.Attributes["response"].Value);
                
                // Only the first Data child is parsed; without one, Arguments stays the empty
                // dictionary made by the base constructor.
                if (message["Data"] != null)
                    msg.Arguments = ParseArguments(message["Data"], msg);
             
                msg.RelatedMessageValues = ParseRelatedMessageValues(message);
				// Runs after the argument tree is complete so custom-typed arguments receive their
				// own copies of the data type's fields.
				UnpackCustomDataTypes(msg);
                try
                {
					Messages.Add(msg.Name, msg);
                }
                catch (Exception)
                {
                    // The failed Add is rethrown as a general Exception naming the message.
                    throw new Exception("TransmissionMessage with name " + msg.Name + " has already been added");
                }
            }

            //load flash sector definitions
            foreach (XmlNode sector in xml.SelectNodes("//Flash/Sector"))
            {
                FlashSector sec = new FlashSector();
				// -1 marks a single sector; UnpackSectorArray passes any value up to 0 through
				// unchanged.
				sec.ArrayLength = -1;

				if (sector.Attributes["name"] != null)
					sec.Name = sector.Attributes["name"].Value;
				if (sector.Attributes["sector_no"] != null)
					sec.Sector_no = int.Parse(sector.Attributes["sector_no"].Value);
				if (sector.Attributes["sector_span"] != null)
					sec.Sector_span = int.Parse(sector.Attributes["sector_span"].Value);
				if (sector.Attributes["type_id"] != null)
					sec.TypeId = int.Parse(sector.Attributes["type_id"].Value);
				if (sector.Attributes["array_length"] != null)
					sec.ArrayLength = int.Parse(sector.Attributes["array_length"].Value);
                if (sector.Attributes["index"] != null)
                {
                    sec.Index = int.Parse(sector.Attributes["index"].Value);
                    // The index is appended to the name, so name "cal" with index 2 is stored as
                    // "cal2".
                    sec.Name += sec.Index.ToString();
                }
                if (sector["Data"] != null)
                    sec.Arguments = ParseArguments(sector["Data"], sec);
                UnpackCustomDataTypes(sec);

				// Example: sector_no 10, sector_span 2, array_length 3 yields "cal0" at 10, "cal1"
				// at 12 and "cal2" at 14. Two sectors with the same number above zero make
				// FlashIndex.Add throw.
				foreach (var flash_sec in UnpackSectorArray(sec))
				{
					FlashSectors.Add(flash_sec.Name, flash_sec);
					if (flash_sec.Sector_no > 0)
						FlashIndex.Add(flash_sec.Sector_no, flash_sec);
				}
            }
        }

        /// <summary>
        /// Parses the string and delegates; existing definitions are kept, unlike LoadFile.
        /// </summary>
        public void Load(string xml_content)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml_content);
            Load(doc);
        }

        /// <summary>
        /// Clears all four dictionaries first so the file replaces earlier definitions; FilePath is
        /// set only after the XML parsed, but a failure inside Load leaves the dictionaries partly
        /// filled.
        /// </summary>
        public void LoadFile(string path)
        {
            Messages.Clear();
            DataTypes.Clear();
            FlashSectors.Clear();
            FlashIndex.Clear();
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
            FilePath = path;
			Load(doc);
        }

        /// <summary>
        /// Writes a value tree into data at the given base offset and returns at once for a null or
        /// empty container. Nested containers are encoded at base plus the argument's offset, and
        /// byte strings copy their Length bytes to the same position. Any other non-primitive value
        /// throws.
        /// </summary>
        public static void EncodeData(ArgumentValueContainer values, ref byte[] data, int offset, bool do_swap = true)
        {
            if (values == null || values.ArgumentValues == null || values.ArgumentValues.Count == 0)
                return;


            foreach (var arg in values)
            {
                if (arg.Parent.GetPrimitiveType() != null)
                {
                    // The base offset is passed unchanged together with the argument definition,
                    // which supplies where inside the container the value belongs.
                    arg.Parent.SetPrimitiveValue(data, offset, arg.Value, do_swap);
                }
                else if (arg.Value is ArgumentValueContainer)
                {
                    EncodeData((ArgumentValueContainer) arg.Value, ref data, arg.Parent.Offset + offset, do_swap);
                }
                else if (arg.Value as Opc.Types.ByteString != null)
                {
                    System.Array.Copy(((Opc.Types.ByteString)arg.Value).String, 0, data, offset + arg.Parent.Offset, ((Opc.Types.ByteString)arg.Value).Length);
                }
                else
                {
                    throw new Exception("This value type is not supported in EncodeArguments");
                }
            }
        }

        /// <summary>
        /// Swaps bytes in place by walking the argument tree: each primitive is swapped as
        /// ArrayLength elements of GetElementSize bytes, or one element when ArrayLength is 0 or
        /// below. Example: a struct at offset 4 holding an int at offset 2 is swapped at base + 6.
        /// </summary>
        public static void SwapByteString(ArgumentContainer arguments, ref byte[] data, int offset)
        {
			foreach (var arg in arguments.Arguments.Values)
            {
				if (arg.GetPrimitiveType() != null)
				{
					Protocol1x7x.Swap(ref data, arg.Offset + offset, arg.GetElementSize(), arg.ArrayLength > 0 ? arg.ArrayLength : 1);
				}
				else
				{
					SwapByteString(arg, ref data, arg.Offset + offset);
				}
            }
        }

        /// <summary>
        /// Builds a value tree that mirrors the argument tree, keyed by argument name, with each
        /// value pointing back to its definition and stamped with source. Nested containers are
        /// decoded recursively at base plus their own offset; duplicate names cannot occur because
        /// the keys come from a dictionary.
        /// </summary>
        public static void DecodeData(ArgumentContainer arguments, byte[] data, int offset, DateTime source, out ArgumentValueContainer values, bool do_swap = true, bool raise_overflow_exception = true)
        {
            values = new ArgumentValueContainer();
            foreach (var arg in arguments.Arguments.Values)
			{
				var tmp = new ArgumentValue();
				tmp.Parent = arg;
				tmp.Source = source;

				if (arg.GetPrimitiveType() != null)
				{
					tmp.Value = arg.GetPrimitiveValue(data, offset, do_swap, raise_overflow_exception);
				}
                else
				{
					ArgumentValueContainer container;
					DecodeData(arg, data, arg.Offset + offset, source, out container, do_swap, raise_overflow_exception);
					tmp.Value = container;
                }
            
                values.ArgumentValues.Add(arg.Name, tmp);
            }
        }

        /// <summary>
        /// Tries the exact index first, then scans every sector in dictionary order and returns the
        /// first whose range [Sector_no, Sector_no + Sector_span) or array range [Sector_no,
        /// Sector_no + ArrayLength) holds the number. Example: Sector_no 20 with span 4 matches 20
        /// to 23. Returns null when nothing matches.
        /// </summary>
        public FlashSector GetFlashSector(int sector_no)
        {
            FlashSector sector = FlashIndex.ContainsKey(sector_no) ? FlashIndex[sector_no] : null;
            if(sector == null)
            {
                foreach(FlashSector section in FlashSectors.Values)
                {
                    //look for first sector whose span or array range contains that number
                    if((sector_no >= section.Sector_no) && (sector_no < (section.Sector_no + section.Sector_span)) || 
                       (section.ArrayLength > 0 && sector_no >= section.Sector_no && sector_no < (section.Sector_no + section.ArrayLength)) )
                    {
                        sector = section; 
                        break;
                    }
                }
            }
            return sector;
        }

		/// <summary>
		/// Reads direct RelatedMessage children as integers, in document order.
		/// </summary>
		private int[] ParseRelatedMessageValues(XmlNode parent)
		{
			XmlNodeList related_messages = parent.SelectNodes("RelatedMessage");

			if (related_messages == null || related_messages.Count == 0)
			{
				// Null rather than an empty array, so RelatedMessageValues is null for messages
				// without related entries.
				return null;
			}

			var related_message_values = new int[related_messages.Count];

			int i = 0;
			foreach (XmlNode related_message in related_messages)
			{
				related_message_values[i++] = int.Parse(related_message.InnerText);
			}

			return related_message_values;
		}

        /// <summary>
        /// Builds arguments in document order using a running offset. An explicit offset attribute
        /// resets it, and each argument then advances it by its size. Example: sizes 4, 2, 2 with
        /// offset="10" on the third give offsets 0, 4, 10, and a fourth argument starts at 12.
        /// Duplicate names make Add throw.
        /// </summary>
        private Dictionary<string, Argument> ParseArguments(XmlNode parent, ArgumentContainer parent_container)
        {
            Dictionary<string, Argument> arguments = new Dictionary<string, Argument>();
            int offset = 0, i = 0;

            // Matches direct Argument children only; deeper levels are handled by the recursive
            // call below.
            foreach (XmlNode node in parent.SelectNodes("Argument")) //parse arguments in same way as data types
            {
                Argument arg = new Argument();
                if (node.Attributes["offset"] != null)
                    offset = int.Parse(node.Attributes["offset"].Value);
                arg.Offset = offset;
                arg.Parent = parent_container;
				// -1 means scalar; SwapByteString treats any value up to 0 as one element.
				arg.ArrayLength = -1;
				arg.Visible = true;

				if (node.Attributes["visible"] != null)
					arg.Visible = bool.Parse(node.Attributes["visible"].Value);

                // Unnamed arguments are named after the parent plus their position, for example
                // "status0", "status1".
                if (node.Attributes["name"] != null)
                    arg.Name = node.Attributes["name"].Value;
                else
                    arg.Name = parent_container.Name + i;

                if (node.Attributes["data_type"] != null)
                    arg.DataType = node.Attributes["data_type"].Value;

                if (node.Attributes["range"] != null)
                    arg.Range = node.Attributes["range"].Value;

                if (node.Attributes["value"] != null)
                    arg.Value = node.Attributes["value"].Value;

				if (node.Attributes["array_length"] != null)
					arg.ArrayLength = int.Parse(node.Attributes["array_length"].Value);

                //get subtypes
                arg.Arguments = ParseArguments(node, arg);

                //if is composite => find type
                if (arg.GetPrimitiveType() == null && !string.IsNullOrEmpty(arg.DataType))
                {
                    // An unknown data type name is left unresolved rather than raising an error.
                    if (DataTypes.ContainsKey(arg.DataType))
                        arg.CustomType = DataTypes[arg.DataType];
                }
				// A range without ':' is treated as the name of a data type that supplies
				// enumeration entries; a range containing ':' stays only as the text.
				if (!String.IsNullOrEmpty(arg.Range) && arg.Range.IndexOf(':') < 0)
				{
					if (DataTypes.ContainsKey(arg.Range))
						arg.EnumType = DataTypes[arg.Range];
				}
                arguments.Add(arg.Name, arg);

                offset += arg.GetSize();
                i++;
            }

			return arguments;
        }

		/// <summary>
		/// Returns the sector itself when it is not an array. Otherwise it makes one new sector per
		/// element, named with the element number appended, stepped by Sector_span in sector number
		/// and carrying copied arguments reparented to the new sector. A sector that already took
		/// an index suffix gets a second one, so "cal" with index 1 becomes "cal10", "cal11".
		/// </summary>
		private ICollection<FlashSector> UnpackSectorArray(FlashSector sector)
		{
			if (sector.ArrayLength <= 0)
			{
				return new FlashSector[] { sector };
			}

			var sectors = new FlashSector[sector.ArrayLength];

			for (int i = 0; i < sector.ArrayLength; i++)
			{
				sectors[i] = new FlashSector();
				sectors[i].ArrayLength = 1;
				sectors[i].Name = sector.Name + i.ToString();
				sectors[i].Sector_no = sector.Sector_no + i * sector.Sector_span;
				sectors[i].Sector_span = sector.Sector_span;
				sectors[i].TypeId = sector.TypeId;
				sectors[i].Index = i;

				foreach (var element in sector)
				{
					sectors[i].Arguments.Add(element.Name, element.Copy(sectors[i]));
				}
			}

			return sectors;
		}

        /// <summary>
        /// Expands every argument that has a CustomType by adding a copy of each of the type's
        /// fields as its children, reparented to that argument, then recurses so nested custom
        /// types and plain nested arguments are expanded too. A field whose name clashes with an
        /// existing child throws on Add, so each container must be unpacked only once.
        /// </summary>
        private void UnpackCustomDataTypes(ArgumentContainer container)
		{
			foreach (var arg in container)
            {
                if (arg.CustomType != null)
                {
                    //add all to me
                    foreach (var data_arg in arg.CustomType)
                    {
                        Argument tmp = new Argument();
					    tmp.ArrayLength = data_arg.ArrayLength;
					    tmp.CustomType = data_arg.CustomType;
					    tmp.DataType = data_arg.DataType;
					    tmp.Name = data_arg.Name;
					    tmp.Offset = data_arg.Offset;
					    tmp.Visible = data_arg.Visible;
					    tmp.Range = data_arg.Range;
					    tmp.Value = data_arg.Value;
					    tmp.EnumType = data_arg.EnumType;
					    // Reparenting to the using argument lets the lookup in
					    // ArgumentValueContainer walk from a field up to the message or sector.
					    tmp.Parent = arg;
					    foreach (var child in data_arg)
					    {
						    tmp.Arguments.Add(child.Name, child.Copy(tmp));
					    }
					    arg.Arguments.Add(tmp.Name, tmp);
                    }

                    //unpack same for all sub children
					UnpackCustomDataTypes(arg);
                }
				else if (arg.Arguments.Count > 0)
                {
                    //different containers can be mixed, thus requiring unpacking
					UnpackCustomDataTypes(arg);
                }
            }
        }

        /// <summary>
        /// Returns every message whose Value equals the function code, or an empty list; values
        /// above 255 can never match a byte.
        /// </summary>
        public IList<TransmissionMessage> GetMessage(byte function)
        {
            List<TransmissionMessage> result = new List<TransmissionMessage>();
            foreach (TransmissionMessage msg in Messages.Values)
            {
                if (msg.Value == function)
                    result.Add(msg);
            }
            return result;
        }
    }

	public class ArgumentValue
	{
		/// <summary>
		/// Either a primitive, an array, a byte string or a nested ArgumentValueContainer for
		/// composite arguments.
		/// </summary>
		public object Value;
		public Argument Parent;
		/// <summary>
		/// The timestamp passed to DecodeData; it is left at its default by GetValueContainer.
		/// </summary>
		public DateTime Source;

		public override string ToString()
		{
			if (Value == null)
				return "Null";
			return Value.ToString();
		}
	}
    
    //arguments, data types, sectors and messages are argument containers, a general container class
    public abstract class ArgumentContainer : IEnumerable<Argument>
    {
        /// <summary>
        /// Besides identifying the container, the base Equals and GetHashCode depend on this
        /// through ToString.
        /// </summary>
        public string Name;
        public Dictionary<string, Argument> Arguments { get; set; }


        public ArgumentContainer()
        {
            this.Arguments = new Dictionary<string, Argument>();
        }
        
        //implement enumerator to be iterable
        public IEnumerator<Argument> GetEnumerator()
        {
            return this.Arguments.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.Arguments.Values.GetEnumerator();
        }

        /// <summary>
        /// Returns null for an unknown name rather than throwing.
        /// </summary>
        public Argument this[string name]
        {
            get
            {
                Argument result = null;
                if(Arguments.TryGetValue(name, out result))
                    return result;
                return null;
            }
        }

        /// <summary>
        /// Takes the largest end offset instead of a sum, so gaps and overlaps are measured by
        /// layout; arguments at 0 (size 4) and 2 (size 2) give 4.
        /// </summary>
        public int GetArgumentsSize()
        {
            int size = 0;
            foreach (var arg in this)
            {  size = Math.Max(arg.Offset + arg.GetSize(), size);   }
            return size;
        }


        /// <summary>
        /// Builds a default value tree: primitive arrays come from GetEmptyPrimitiveArray, strings
        /// become "", other primitives become zero converted to their type, and composites recurse.
        /// </summary>
        public ArgumentValueContainer GetValueContainer()
        {
            ArgumentValueContainer container = new ArgumentValueContainer();
            foreach (var arg in this)
            {
                ArgumentValue value = new ArgumentValue();
                value.Parent = arg;

                Type t = arg.GetPrimitiveType();
                if (t != null)
                {
                    // returns the corresponding empty array based on its primitive type and entered array length
                    Array arr = arg.GetEmptyPrimitiveArray();

                    if (arr == null)
                    {
                        // returns an empty string
                        if (t == typeof(string))
                        {
                            value.Value = "";
                        }

                        // returns a 0
                        else
                        {
                            value.Value = Convert.ChangeType(0, t);
                        }
                    }

                    // return the corresponding empty array based on its primitive type
                    else
                    {
                        value.Value = arr;
                    }
                }

                else
                    value.Value = arg.GetValueContainer();

                container.ArgumentValues.Add(arg.Name, value);
            }
            return container;
        }

		#region getter functions


        /// <summary>
        /// Two containers are equal when their class name and Name match, whatever their arguments;
        /// the derived classes below compare Name only.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is ArgumentContainer))
                return false;
            return string.Equals(this.ToString(), ((ArgumentContainer)obj).ToString());
        }

        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }

        public override string ToString()
        {
			return this.GetType().Name + ": " + this.Name;
        }

        public int CountAllSubArguments()
        {
            return CountAllArguments(this);
        }

        public IList<Argument> GetAllSubArguments()
        {
            return GetAllSubArguments(this);
        }

		/// <summary>
		/// Collects leaf arguments only: an argument with children contributes its descendants, not
		/// itself, and a non-argument container without children yields an empty list.
		/// </summary>
		public IList<Argument> GetAllSubArguments(ArgumentContainer container)
		{
			if (container.Arguments.Count > 0)
			{
				var ret = new List<Argument>();
				foreach (var v in container.Arguments.Values)
				{
					ret.AddRange(GetAllSubArguments(v));
				}
				return ret;
			}
			else if (container is Argument)
			{
				return new Argument[] { (Argument)container };
			}

			return new Argument[0];
		}

        /// <summary>
        /// Counts leaves with the same rule as GetAllSubArguments.
        /// </summary>
        private static int CountAllArguments(ArgumentContainer container)
        {
            if (container.Arguments.Count > 0)
            {
                int ret = 0;
                foreach (var v in container.Arguments.Values)
                {
                    ret += CountAllArguments(v);
                }
                return ret;
            }
			else if (container is Argument)
			{
				return 1;
			}


            return 0;
        }
		#endregion
    }

    public class ArgumentValueContainer : IEnumerable<ArgumentValue>
    {
		/// <summary>
		/// Keyed by argument name, as filled by DecodeData and GetValueContainer.
		/// </summary>
		public Dictionary<string, ArgumentValue> ArgumentValues { get; set; }

		public ArgumentValueContainer()
		{
			this.ArgumentValues = new Dictionary<string, ArgumentValue>();
		}

		#region IEnumerable<ArgumentValue> Members

		public IEnumerator<ArgumentValue> GetEnumerator()
		{
			return this.ArgumentValues.Values.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.ArgumentValues.Values.GetEnumerator();
		}

		#endregion


        public ArgumentValue this[string name]
        {
            get
            {
                if (this.ArgumentValues == null)
                    return null;

                ArgumentValue result = null;
                if (ArgumentValues.TryGetValue(name, out result))
                    return result;
                return null;
            }
        }

        /// <summary>
        /// Resolves a nested argument to its value: it walks up from the argument's parent to the
        /// container that owns this level, keeping the ancestor just below it, then recurses into
        /// that ancestor's value. Example: message M holds A, which holds B, which holds C; this[C]
        /// on M's values finds A, then B, then looks up "C" by name.
        /// </summary>
        public ArgumentValue this[Argument arg]
        {
            get
            {
                // Top-level arguments, or an empty container, fall back to a plain name lookup.
                if (arg.Parent == null || !(arg.Parent is Argument) || this.ArgumentValues == null || this.ArgumentValues.Count == 0)
                    return this[arg.Name];

                ArgumentContainer parent_container, current_arg;

                var enumerator = this.ArgumentValues.GetEnumerator();
                enumerator.MoveNext();
                // The owning container is taken from the first entry, on the assumption that all
                // entries share one parent.
                parent_container = enumerator.Current.Value.Parent.Parent;

                // walk up the parents until the parent container is reached or until there is no parent left
                current_arg = arg.Parent;
                ArgumentContainer last_container = null;

                // The comparison goes through object.Equals, so containers match by the Equals
                // overrides (name based) rather than by reference.
                while (!object.Equals(parent_container, current_arg) && current_arg != null)
                {
                    if (current_arg is Argument)
                    {
                        last_container = current_arg;
                        current_arg = ((Argument)current_arg).Parent;
                    }
                    else
                    {
                        current_arg = null;
                    }
                }

                // The chain ended at a non-argument container that is not the owner, so the
                // argument is not under this value tree.
                if (current_arg == null)
                {
                    return null;
                }

                // The argument's parent is itself the owner, so the argument is a direct entry
                // here.
                if (last_container == null)
                {
                    return this[arg.Name];
                }

                // get child

                var parent = this[last_container.Name];

                if (!(parent.Value is ArgumentValueContainer))
                {
                    return null;
                }

                return ((ArgumentValueContainer)parent.Value)[arg];
            }
        }
    }

    public class FlashSector : ArgumentContainer
    {
        public int Sector_no;
        /// <summary>
        /// -1 unless set from an index attribute or by array unpacking, which numbers elements from
        /// 0.
        /// </summary>
        public int Index = -1;
        public int Sector_span;
		public int ArrayLength; //means that full thing is array of these elements

        public int TypeId;

        /// <summary>
        /// Sectors compare by Name only, matching the key used in FlashSectors.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is FlashSector))
                return false;
            return string.Equals(this.Name, ((FlashSector)obj).Name);
        }

        public override int GetHashCode()
        {
            return this.Name.GetHashCode();
        }

		public override string ToString()
		{
			return this.Name;
		}
    }

    public class DataType : ArgumentContainer
    {
        public string Type;

        /// <summary>
        /// Sums argument sizes and ignores offsets, unlike GetArgumentsSize: arguments at 0 and 8,
        /// each of size 2, give 4 here but 10 there.
        /// </summary>
        public int GetSize()
        {
            int size = 0;
            if(this.Arguments != null)
                    foreach (var arg in this.Arguments.Values)
                    { size += arg.GetSize(); }
            return size;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is DataType))
                return false;
            return string.Equals(this.Name, ((DataType)obj).Name);
        }

        public override int GetHashCode()
        {
            return this.Name.GetHashCode();
        }

		public override string ToString()
		{
			return this.Name;
		}
    }

    public class TransmissionMessage : ArgumentContainer
    {
        /// <summary>
        /// The function code matched by GetMessage.
        /// </summary>
        public int Value;
		public bool IsResponse;
		/// <summary>
		/// Null when the definition had no RelatedMessage children.
		/// </summary>
		public int[] RelatedMessageValues;

        public override bool Equals(object obj)
        {
            if (!(obj is TransmissionMessage))
                return false;
            return string.Equals(this.Name, ((TransmissionMessage)obj).Name);
        }

        public override int GetHashCode()
        {
            return this.Name.GetHashCode();
        }

		public override string ToString()
		{
			return this.Name;
		}
    }

    public class Enum
    {
        public string Name;
        public int Value;


        /// <summary>
        /// Equality and hashing use Name only; Value is not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is Enum))
                return false;
            return string.Equals(this.Name, ((Enum)obj).Name);
        }

        public override int GetHashCode()
        {
            return this.Name.GetHashCode();
        }

		public override string ToString()
		{
			return this.Name;
		}
    }
}
