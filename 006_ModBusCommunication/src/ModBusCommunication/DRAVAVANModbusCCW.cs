using System;
using System.Collections.Generic;
using System.Xml;

namespace ModBusCommunication
{
    /// <summary>
    /// What a register-definition file says about itself: the attributes of its root "Monitor"
    /// element (type, version, ccw, TrueBigEndian).
    /// </summary>
    public class ModbusCCWInfo
    {
        public string Type { get; set; }
        public string Version { get; set; }
        public string CCW { get; set; }
        public bool TrueBigEndian { get; set; }
    }

    /// <summary>
    /// A child of "Monitor" holding registers; factory="true" or a section appended from a
    /// factory file marks it as factory settings.
    /// </summary>
    public class ModbusSection : IModbusRegisterContainer
    {
        public string Name { get; set; }
        public List<ModBusRegister> SubRegisters { get; set; }
        public int NumberOfRegisters { get; set; }
        public bool IsFactory { get; set; }
    }

    /// <summary>
    /// Register definition of one monitor type and CCW, read from RegDef_DRAVAVAN&lt;type&gt;c&lt;ccw&gt;x.xml:
    /// root "Monitor"; each child is a section, except "Methods" (registers written with their
    /// value attribute) and "Enums" (enum id elements holding Item value/name pairs). An element with
    /// a StartReg attribute is a register; one under a "PageN" element gets page N, one under a
    /// register is a sub-register (bitmask) of it.
    /// </summary>
    public class DRAVAVANModbusCCW
    {
        private List<ModBusRegister> m_registers = new List<ModBusRegister>();
        private Dictionary<string, ModBusRegister> m_methods = new Dictionary<string, ModBusRegister>();
        private Dictionary<string, Dictionary<int, string>> m_enums = new Dictionary<string, Dictionary<int, string>>();
        private Dictionary<string, ModbusSection> m_sections = new Dictionary<string, ModbusSection>();
        private ModbusCCWInfo m_info = new ModbusCCWInfo();

        public ICollection<ModBusRegister> Registers { get { return m_registers; } }
        public Dictionary<string, ModBusRegister> Methods { get { return m_methods; } }
        public Dictionary<string, Dictionary<int, string>> Enums { get { return m_enums; } }
        public Dictionary<string, ModbusSection> Sections { get { return m_sections; } }
        public ModbusCCWInfo CCWInfo { get { return m_info; } }

        /// <summary>
        /// Loads filename; register_type, when given, is the ModBusRegister subclass to build.
        /// </summary>
        public DRAVAVANModbusCCW(string filename, Type register_type)
        {
            m_register_type = register_type ?? typeof(ModBusRegister);
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(filename);
            XmlElement root = doc.DocumentElement;
            if (root == null || root.Name != "Monitor")
                throw new Exception("This is not valid DRAVAVAN CCW Xml");
            m_info.Type = root.GetAttribute("type");
            m_info.Version = root.GetAttribute("version");
            m_info.CCW = root.GetAttribute("ccw");
            m_info.TrueBigEndian = root.GetAttribute("TrueBigEndian") == "true";

            ICollection<ModBusRegister> registers, methods;
            LoadAndAppendRegistersFromCCW(doc, false, out registers, out methods);
        }

        private Type m_register_type;

        /// <summary>
        /// Adds the registers, methods, enums and sections of doc; registers and methods receive
        /// what was added, so UnloadRegisters can take exactly these away again.
        /// </summary>
        public void LoadAndAppendRegistersFromCCW(XmlDocument doc, bool append, out ICollection<ModBusRegister> registers, out ICollection<ModBusRegister> methods)
        {
            registers = new List<ModBusRegister>();
            methods = new List<ModBusRegister>();
            foreach (XmlNode child in doc.DocumentElement.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element)
                    continue;
                if (child.Name == "Enums")
                {
                    foreach (XmlNode e in child.ChildNodes)
                    {
                        if (e.NodeType != XmlNodeType.Element)
                            continue;
                        Dictionary<int, string> values = new Dictionary<int, string>();
                        foreach (XmlNode item in e.ChildNodes)
                            if (item.NodeType == XmlNodeType.Element)
                                values[int.Parse(item.Attributes["value"].Value)] = item.Attributes["name"].Value;
                        m_enums[e.Name] = values;
                    }
                }
                else if (child.Name == "Methods")
                {
                    foreach (XmlNode m in child.ChildNodes)
                    {
                        if (m.NodeType != XmlNodeType.Element)
                            continue;
                        ModBusRegister reg = ModBusRegister.Parse(m, m_register_type);
                        m_methods[reg.Name] = reg;
                        methods.Add(reg);
                    }
                }
                else
                {
                    ModbusSection section;
                    if (!m_sections.TryGetValue(child.Name, out section))
                    {
                        section = new ModbusSection() { Name = child.Name, SubRegisters = new List<ModBusRegister>() };
                        m_sections.Add(child.Name, section);
                    }
                    section.IsFactory |= append || ((XmlElement)child).GetAttribute("factory") == "true";
                    LoadRegisters(child, section, null, 0, registers);
                }
            }
        }

        private void LoadRegisters(XmlNode node, ModbusSection section, ModBusRegister parent, int page, ICollection<ModBusRegister> added)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element)
                    continue;
                if (child.Attributes["StartReg"] == null)
                {
                    int child_page = page;
                    if (child.Name.StartsWith("Page"))
                        int.TryParse(child.Name.Substring(4), out child_page);
                    LoadRegisters(child, section, parent, child_page, added);
                    continue;
                }
                ModBusRegister reg = ModBusRegister.Parse(child, m_register_type);
                reg.PageNumber = page;
                reg.Parent = parent;
                reg.Index = m_registers.Count;
                if (parent != null)
                {
                    if (parent.SubRegisters == null)
                        parent.SubRegisters = new List<ModBusRegister>();
                    parent.SubRegisters.Add(reg);
                }
                m_registers.Add(reg);
                section.SubRegisters.Add(reg);
                section.NumberOfRegisters += parent == null ? reg.NumberOfRegisters : 0;
                added.Add(reg);
                LoadRegisters(child, section, reg, page, added);
            }
        }

        /// <summary>
        /// Takes registers and methods added by LoadAndAppendRegistersFromCCW away again; a section
        /// left empty goes too. Either collection may be null.
        /// </summary>
        public void UnloadRegisters(ICollection<ModBusRegister> registers, ICollection<ModBusRegister> methods)
        {
            if (registers != null)
            {
                foreach (ModBusRegister reg in registers)
                {
                    m_registers.Remove(reg);
                    ModbusSection section;
                    if (m_sections.TryGetValue(reg.Section, out section))
                    {
                        section.SubRegisters.Remove(reg);
                        if (section.SubRegisters.Count == 0)
                            m_sections.Remove(reg.Section);
                    }
                }
            }
            if (methods != null)
            {
                foreach (ModBusRegister reg in methods)
                    m_methods.Remove(reg.Name);
            }
        }
    }
}
