using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Utilities
{
    /// <summary>
    /// A list of properties that a PropertyGrid shows as the members of one object. A property
    /// whose value is another container expands into rows of its own.
    /// </summary>
    public class DynamicPropertyGridContainer : ICustomTypeDescriptor, IEnumerable<CustomProperty>
    {
        private List<CustomProperty> m_properties = new List<CustomProperty>();
        public void Add(CustomProperty property)
        {
            m_properties.Add(property);
        }
        public IEnumerator<CustomProperty> GetEnumerator()
        {
            return m_properties.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_properties.GetEnumerator();
        }
        public PropertyDescriptorCollection GetProperties()
        {
            return new PropertyDescriptorCollection(m_properties.ToArray());
        }
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GetProperties();
        }
        // The rest describes the container as a plain object.
        public AttributeCollection GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
        public string GetClassName() { return TypeDescriptor.GetClassName(this, true); }
        public string GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
        public TypeConverter GetConverter() { return TypeDescriptor.GetConverter(this, true); }
        public EventDescriptor GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
        public PropertyDescriptor GetDefaultProperty() { return null; }
        public object GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
        public EventDescriptorCollection GetEvents() { return TypeDescriptor.GetEvents(this, true); }
        public EventDescriptorCollection GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
        public object GetPropertyOwner(PropertyDescriptor pd) { return this; }
        public override string ToString()
        {
            return "";
        }
    }
    /// <summary>
    /// One row of a DynamicPropertyGridContainer. The value is held here; Tag carries whatever
    /// the caller needs to find the value's source again.
    /// </summary>
    public class CustomProperty : PropertyDescriptor
    {
        private Type m_type;
        private bool m_read_only;
        private string m_category;
        private string m_description;
        public object Value { get; set; }
        public object Tag { get; set; }
        public Type Type { get { return m_type; } }
        public CustomProperty(string name, object value, Type type, bool read_only, string category, string description, Attribute[] attributes, object tag)
            : base(name, attributes)
        {
            Value = value;
            m_type = type;
            m_read_only = read_only;
            m_category = category;
            m_description = description;
            Tag = tag;
        }
        public override string Category { get { return m_category; } }
        public override string Description { get { return m_description; } }
        public override Type ComponentType { get { return typeof(DynamicPropertyGridContainer); } }
        public override bool IsReadOnly { get { return m_read_only; } }
        public override Type PropertyType { get { return m_type; } }
        public override TypeConverter Converter
        {
            get
            {
                // Nested containers open as a subtree in the grid.
                if (m_type == typeof(DynamicPropertyGridContainer))
                {
                    return new ExpandableObjectConverter();
                }
                return base.Converter;
            }
        }
        public override bool CanResetValue(object component) { return false; }
        public override object GetValue(object component) { return Value; }
        public override void ResetValue(object component) { }
        public override void SetValue(object component, object value)
        {
            Value = value;
            OnValueChanged(component, EventArgs.Empty);
        }
        public override bool ShouldSerializeValue(object component) { return false; }
    }
}
