using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Opc.Types
{
    /// <summary>
    /// Specifies an optional propertyin a object.
    /// </summary>
    public class OptionalAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OptionalAttribute"/> class.        
        /// </summary>
        public OptionalAttribute()
        {
        }
    }
    
    /// <summary>
    /// Marks a property in an object as ignored.
    /// </summary>
    public class IgnoreAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IgnoreAttribute"/> class.        
        /// </summary>
        public IgnoreAttribute()
        {
        }
    }

    /// <summary>
    /// The base class for all attributes for an OPC type.
    /// </summary>
    public abstract class BaseAttributes : Attribute
    {
        /// <summary>
        /// Gets or sets the type definition.
        /// </summary>
        /// <value>
        /// The type definition.
        /// </value>
        public NodeId TypeDefinition { get; set; }

        /// <summary>
        /// Gets or sets the node class.
        /// </summary>
        /// <value>
        /// The node class.
        /// </value>
        public NodeClass NodeClass { get; set; }

        /// <summary>
        /// Gets or sets the display name of the attribute.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        public LocalizedText DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the description of the attribute.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public LocalizedText Description { get; set; }
                
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseAttributes"/> class.
        /// </summary>
        /// <param name="typeDefinitionId">The type definition identifier.</param>
        /// <param name="nodeclass">The nodeclass.</param>
        public BaseAttributes(string typeDefinitionId, NodeClass nodeclass) 
        { 
            // Throws if NodeId.Parse rejects the string, so every ObjectType and VariableType
            // attribute needs an id string that parses.
            this.TypeDefinition = NodeId.Parse(typeDefinitionId);
            this.NodeClass = nodeclass;
        }
    }

    /// <summary>
    /// Marks a class as an OPC variable type.
    /// </summary>
    public class VariableTypeAttribute : BaseAttributes
    {     
        /// <summary>
        /// Gets or sets the default value.
        /// </summary>
        /// <value>
        /// The default value.
        /// </value>
        public Variant DefaultValue { get; set; }

        /// <summary>
        /// Gets or sets the data type.
        /// </summary>
        /// <value>
        /// The data type.
        /// </value>
        public NodeId DataType { get; set; }
                
        /// <summary>
        /// Initializes a new instance of the <see cref="VariableTypeAttribute"/> class.
        /// </summary>
        /// <param name="typeDefinitionId">The type definition identifier.</param>
        /// <param name="dataTypeId">The data type id.</param>
        public VariableTypeAttribute(string typeDefinitionId, string dataTypeId = "") 
            : base(typeDefinitionId, Opc.Types.NodeClass.Variable) 
        { 
            // The default "" is passed to NodeId.Parse as it is. Whatever Parse returns for it
            // becomes DataType.
            this.DataType = NodeId.Parse(dataTypeId);
        }
    }

    /// <summary>
    /// Marks a class as an OPC Object type.
    /// </summary>
    public class ObjectTypeAttribute : BaseAttributes
    {
        /// <summary>
        /// Gets or sets the event notifier.
        /// </summary>
        /// <value>
        /// The event notifier.
        /// </value>
        public EventNotifiers EventNotifier { get; set; }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectTypeAttribute"/> class.
        /// </summary>
        /// <param name="typeDefinitionId">The type definition identifier.</param>
        public ObjectTypeAttribute(string typeDefinitionId) 
            : base(typeDefinitionId, Opc.Types.NodeClass.Object) 
        { }
    }    
    
    /// <summary>
    /// A type that represents the combination of a CLR type and an OPC type which is defined
    /// by an OPC node and a set of attributes.
    /// </summary>
    public abstract class BaseType
    {   
        /// <summary>
        /// Gets the base info.
        /// </summary>
        /// <param name="t">The type.</param>
        /// <returns>The OPC type information.</returns>
        public static BaseAttributes GetBaseInfo(Type t)
        {
            // Takes the first attribute derived from BaseAttributes, whatever its kind, and fills
            // its blanks from base classes.
            return GetBaseInfo<BaseAttributes>(t);
        }

        /// <summary>
        /// Gets the custom attributes.
        /// </summary>
        /// <param name="t">The type.</param>
        /// <returns>The attributes defined for the type.</returns>
        static object[] GetCustomAttributesByInheritence(Type t)
        {
            // Collects the attributes of t and of each base type, most-derived first, stopping
            // before object. The order matters because GetBaseInfo treats earlier attributes as
            // winning.
            List<Attribute> customAttributes = new List<Attribute>();

            while (t != null && t != typeof(object))
            {
                foreach (Attribute attribute in t.GetCustomAttributes(false))
                {
                    // Every item here is an Attribute, so this test always passes.
                    if (attribute is Attribute)
                    {
                        customAttributes.Add(attribute);
                    }
                }

                t = t.BaseType;
            }

            return customAttributes.ToArray();
        }
        
        /// <summary>
        /// Gets the base info.
        /// </summary>
        /// <typeparam name="ATTRIBUTESTYPE">The type of the attributes.</typeparam>
        /// <param name="t">The type.</param>
        /// <returns>The OPC type information.</returns>
        public static ATTRIBUTESTYPE GetBaseInfo<ATTRIBUTESTYPE>(Type t)
        where ATTRIBUTESTYPE : BaseAttributes
        {
            // Null stays the result only when neither t nor any of its base types has a
            // BaseAttributes attribute.
            ATTRIBUTESTYPE attributes = null;

            // get the atributes defined explicitly.
            object[] customAttributes = t.GetCustomAttributes(false);

            // First pass: only attributes declared directly on t. A match of the requested kind
            // here takes priority.
            if (customAttributes != null && customAttributes.Length > 0)
            {
                foreach (object customAttribute in customAttributes)
                {
                    if (customAttribute is ATTRIBUTESTYPE)
                    {
                        attributes = (ATTRIBUTESTYPE)customAttribute;
                        break;
                    }
                }
            }

            // get the attributes by inheritace.

            customAttributes = GetCustomAttributesByInheritence(t);

            // Second pass walks t and then its bases in order. The first BaseAttributes found
            // becomes the result only if the first pass found none, and each later one only fills
            // in values still unset.
            if (customAttributes != null && customAttributes.Length > 0)
            {
                foreach (object customAttribute in customAttributes)
                {
                    // first encounter of an attribute.
                    if (customAttribute is BaseAttributes && attributes == null)
                    {
                        // This cast throws InvalidCastException when the first inherited
                        // BaseAttributes is not of the requested kind, for example a variable
                        // attribute requested on an object type.
                        attributes = (ATTRIBUTESTYPE)customAttribute;
                        continue;
                    }

                    if (customAttribute is BaseAttributes)
                    {
                        BaseAttributes firstAttribute = (BaseAttributes)customAttribute;

                        // get default node class.
                        if (attributes.NodeClass == NodeClass.Unspecified)
                        {
                            // Only NodeClass.Unspecified is overwritten. Every constructor sets
                            // Variable or Object, so this applies only when the value was changed
                            // after construction.
                            attributes.NodeClass = firstAttribute.NodeClass;
                        }

                        // get default type definition.
                        if (attributes.TypeDefinition == null)
                        {
                            // An inherited type definition is copied only where the nearer
                            // attribute has none.
                            attributes.TypeDefinition = firstAttribute.TypeDefinition;
                        }

                        // get addtional attributes for variables.
                        if (attributes is VariableTypeAttribute && customAttribute is VariableTypeAttribute)
                        {
                            // The attribute is already a VariableTypeAttribute, so ChangeType
                            // returns the same instance and the edits change the result itself.
                            VariableTypeAttribute variableType = (VariableTypeAttribute)Convert.ChangeType(attributes, typeof(VariableTypeAttribute));

                            if (variableType.DataType == null)
                            {
                                variableType.DataType = ((VariableTypeAttribute)firstAttribute).DataType;
                            }

                            if (variableType.DefaultValue == null)
                            {
                                variableType.DefaultValue = ((VariableTypeAttribute)firstAttribute).DefaultValue;
                            }

                            // Skips the object branch below, which a variable attribute can never
                            // match.
                            continue;
                        }

                        // get addtional attributes for objects.
                        if (attributes is ObjectTypeAttribute && customAttribute is ObjectTypeAttribute)
                        {
                            ObjectTypeAttribute objectType = (ObjectTypeAttribute)Convert.ChangeType(attributes, typeof(ObjectTypeAttribute));

                            // EventNotifiers.None counts as not set, so a nearer None value is
                            // replaced by the base type's notifier.
                            if (objectType.EventNotifier == EventNotifiers.None)
                            {
                                objectType.EventNotifier = ((ObjectTypeAttribute)firstAttribute).EventNotifier;
                            }
                        }
                    }
                }                
            }

            // return the updated attributes.
            return attributes;
        }
    }
}
