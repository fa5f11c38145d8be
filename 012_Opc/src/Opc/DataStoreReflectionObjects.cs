/*
 * Builds a browsable node tree from plain .NET objects by reflection, then serves reads, writes
 * and method calls on those nodes by reaching back into the live objects. AddObject turns an
 * object into an object node and sends each public property to AddProperty and each public method
 * to AddMethod. AddProperty makes a leaf node for a built-in value type, or hands a nested typed
 * value to AddComponent, which repeats the walk below it. Each created node gets a numeric id in
 * m_namespace and is stored through m_masterstore. The reflected node classes keep the
 * PropertyInfo or MethodInfo plus the instance, or a parent node to resolve it from. Requests for
 * any other node are passed to the DataStoreMemory base.
 */
namespace Opc
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Implément automatiquement les noeuds nécessaires à créer mon arbo
    /// </summary>
    public partial class DataStoreReflectionObjects : DataStoreMemory
    { 
        public DataStoreReflectionObjects(string name, ushort namespaceIndex) : base(name, namespaceIndex)
        {
        }

        /// <summary>
        /// Creates the object node for object_type under parentNodeId, then child nodes for its
        /// public properties that have a supported type and for its public methods, and returns the
        /// object node. The type definition and display name come from GetBaseInfo on the runtime
        /// type, and the browse name is the runtime type name. The node id is set before any
        /// children are added because every child uses it as its parent. The parent's forward
        /// Organizes reference is added only after all children exist.
        /// </summary>
        public Opc.Types.ObjectNode AddObject(Opc.Types.NodeId parentNodeId, Types.BaseObjectType object_type)
        {
            Type t = object_type.GetType();
            var typeAttribute = Types.BaseType.GetBaseInfo(t);

            Types.ObjectNode objects = new Types.ObjectNode();

            // The node carries its own HasTypeDefinition reference plus an inverse Organizes
            // reference back to the parent; the matching forward reference on the parent is added
            // at the end.
            objects.References = new List<Types.ReferenceNode>(2){ new Types.ReferenceNode(Types.ReferenceTypeIds.HasTypeDefinition, typeAttribute.TypeDefinition),
                                            new Types.ReferenceNode(Types.ReferenceTypeIds.Organizes, parentNodeId, false) };
            objects.BrowseName = t.Name;
            objects.DisplayName = typeAttribute.DisplayName != null ? typeAttribute.DisplayName : new Types.LocalizedText(t.Name);
            objects.NodeClass = typeAttribute.NodeClass;
            objects.NodeId = new Types.NodeId(GetNewNummericId(), m_namespace);
            m_masterstore.CreateNode(objects);

            
            var allvariables = new List<Types.INode>();
            foreach (var p in t.GetProperties())
            {
                // Properties marked with IgnoreAttribute, including inherited attributes, get no
                // node. AddProperty returns null for a property whose type is neither a BaseType
                // nor mapped to a built-in type, so such properties are skipped without error.
                if (GetOpcAttribute<Types.IgnoreAttribute>(p) != null)
                    continue;
                Types.INode variableNode = null;
                variableNode = AddProperty(objects.NodeId, object_type, p);
                if (variableNode != null)
                    allvariables.Add(variableNode);
            }

            // GetMethods also returns property accessors and the methods inherited from object, so
            // these are filtered out by name, as are methods marked Ignore. No name check is made
            // here, so each overload gets its own method node with the same browse name.
            foreach (var m in t.GetMethods())
            {
                if (GetOpcAttribute<Types.IgnoreAttribute>(m) != null)
                    continue;
                if (m.Name.StartsWith("get_"))
                    continue;
                if (m.Name.StartsWith("set_"))
                    continue;
                if (m.Name == "ToString")
                    continue;
                if (m.Name == "Equals")
                    continue;
                if (m.Name == "GetHashCode")
                    continue;
                if (m.Name == "GetType")
                    continue;
                AddMethod(objects.NodeId, object_type, m);
            }

            m_masterstore.AddReference(parentNodeId, objects.NodeId, Types.ReferenceTypeIds.Organizes, true);

            return objects;
        }

        /// <summary>
        /// Returns the first attribute of type TYPE on the member, searching inherited attributes
        /// too, or default(TYPE), which is null for attribute classes. When the provider is an
        /// array, pointer or by-ref Type, the element type's attributes are read instead; for
        /// example, typeof(Foo[]) reports Foo's attributes.
        /// </summary>
        public static TYPE GetOpcAttribute<TYPE>(ICustomAttributeProvider t)
        {
            if (t is Type && (t as Type).HasElementType)
                t = (t as Type).GetElementType();
            object[] attr = t.GetCustomAttributes(typeof(TYPE), true);
            if (attr != null && attr.Length > 0)
            {
                return (TYPE)attr[0];
            }
            else return default(TYPE);
        }

        /// <summary>
        /// Overload for a top-level component: with no parent node, the component value is read
        /// from p on instance.
        /// </summary>
        public ReflectedVariableNode AddComponent(Opc.Types.NodeId parentNodeId, Types.BaseType instance, PropertyInfo p)
        {
            return AddComponent(parentNodeId, null, instance, p);
        }

        /// <summary>
        /// Creates a variable node for a property whose type derives from BaseType, and recursively
        /// exposes that type's own members below it. The node stores p, the parent node and
        /// instance, so its value is found at read time through ReflectedVariableNode.ValueInternal
        /// rather than captured now. For an array-typed property, the element type supplies the
        /// type attribute, the child properties and the methods.
        /// </summary>
        public ReflectedVariableNode AddComponent(Opc.Types.NodeId parentNodeId, ReflectedVariableNode parentVariableNode, Types.BaseType instance, PropertyInfo p)
        {
            Type t = p.PropertyType;
            if (t.HasElementType)
            {
                t = t.GetElementType();
            }

            var typeAttribute = Types.BaseType.GetBaseInfo(t);

            var variable = new ReflectedVariableNode();
            // Description and display name fall back to an empty text and the property name when
            // the type attribute gives none. The data type is set only when the attribute is a
            // VariableTypeAttribute; otherwise it stays null.
            variable.Description = (typeAttribute != null && typeAttribute.Description != null) ? typeAttribute.Description : new Types.LocalizedText("");
            variable.BrowseName = p.Name;
            variable.DisplayName = (typeAttribute != null && typeAttribute.DisplayName != null) ? typeAttribute.DisplayName : new Types.LocalizedText(p.Name);
            variable.NodeClass = typeAttribute.NodeClass;
            variable.NodeId = new Types.NodeId(GetNewNummericId(), m_namespace);
            variable.DataType = (typeAttribute is Types.VariableTypeAttribute) ? (typeAttribute as Types.VariableTypeAttribute).DataType : null;
            variable.Property = p;
            variable.ParentObject = parentVariableNode;
            variable.ObjectInstance = instance;
            variable.References = new List<Types.ReferenceNode>(2){ new Types.ReferenceNode(Types.ReferenceTypeIds.HasTypeDefinition, typeAttribute.TypeDefinition),
                                            new Types.ReferenceNode(Types.ReferenceTypeIds.HasComponent, parentNodeId, false) };
            m_masterstore.CreateNode(variable);

            // Children are added with a null instance and this node as parent, so each one
            // resolves its object by first reading this component's current value. The name set
            // keeps only the first property of each name, because reflection can list both a
            // hidden base property and the property that hides it under the same name.
            HashSet<string> propertyNames = new HashSet<string>();
            foreach (var p2 in t.GetProperties())
            {
                if (GetOpcAttribute<Types.IgnoreAttribute>(p2) != null)
                    continue;
                if (propertyNames.Contains(p2.Name))
                    continue;
                AddProperty(variable.NodeId, variable, null, p2);
                propertyNames.Add(p2.Name);
            }

            // Methods are exposed only for object types; for other BaseType values, only the
            // properties become children. Overloads after the first of each name are skipped. Each
            // method node gets this node as parent, so it is invoked on the component's current
            // value.
            if (t.IsSubclassOf(typeof(Types.BaseObjectType)))
            {
                HashSet<string> methodNames = new HashSet<string>();
                foreach (var m in t.GetMethods())
                {
                    if (GetOpcAttribute<Types.IgnoreAttribute>(m) != null)
                        continue;
                    if (m.Name.StartsWith("get_"))
                        continue;
                    if (m.Name.StartsWith("set_"))
                        continue;
                    if (m.Name == "ToString")
                        continue;
                    if (m.Name == "Equals")
                        continue;
                    if (m.Name == "GetHashCode")
                        continue;
                    if (m.Name == "GetType")
                        continue;
                    if (methodNames.Contains(m.Name))
                        continue;
                    AddMethod(variable.NodeId, variable, null, m);
                    methodNames.Add(m.Name);
                }
            }
            // The parent's forward HasComponent reference is added only once the whole subtree
            // exists.
            m_masterstore.AddReference(parentNodeId, variable.NodeId, Types.ReferenceTypeIds.HasComponent, true);

            return variable;
        }

        public ReflectedVariableNode AddProperty(Opc.Types.NodeId parent, object instance, PropertyInfo p)
        {
            return AddProperty(parent, null, instance, p);
        }

        /// <summary>
        /// Sends a property to AddComponent when its declared type derives from BaseType; otherwise
        /// creates a leaf property node. Nothing is created, and null is returned, when
        /// GetBuiltinDataType gives Null for the type. An array property such as int[] is mapped
        /// through its element type.
        /// </summary>
        public ReflectedVariableNode AddProperty(Opc.Types.NodeId parentNodeId, ReflectedVariableNode parentVariableNode, object instance, PropertyInfo p)
        {
            if (p.PropertyType.IsSubclassOf(typeof(Types.BaseType)))
                return AddComponent(parentNodeId, parentVariableNode, (Types.BaseType)instance, p);

            var buildInType = GetBuiltinDataType(p.PropertyType);
            if (buildInType == Types.BuiltInType.Null)
                return null;

            var variable = new ReflectedVariableNode();
            // A description is set only from a non-empty ReflectionProperty attribute; otherwise
            // it is left unset.
            var rp = GetOpcAttribute<ReflectionProperty>(p);
            if (rp != null && !string.IsNullOrEmpty(rp.Description))
            {
                variable.Description = rp.Description;
            }
            variable.BrowseName = p.Name;
            variable.DisplayName = p.Name;
            variable.NodeClass = Types.NodeClass.Variable;
            variable.NodeId = new Types.NodeId(GetNewNummericId(), m_namespace);
            // The data type node id is built directly from the BuiltInType value found above.
            variable.DataType = new Types.NodeId(buildInType);
            variable.Property = p;
            variable.ParentObject = parentVariableNode;
            variable.ObjectInstance = instance;
            // Leaf nodes are typed as PropertyType with an inverse HasProperty to the parent,
            // which is paired with the forward reference added below.
            variable.References = new List<Types.ReferenceNode>(2){ new Types.ReferenceNode(Types.ReferenceTypeIds.HasTypeDefinition, new Types.NodeId(Types.VariableTypeIds.PropertyType)),
                                                    new Types.ReferenceNode(Types.ReferenceTypeIds.HasProperty, parentNodeId, false)};
            m_masterstore.CreateNode(variable);

            m_masterstore.AddReference(parentNodeId, variable.NodeId, Types.ReferenceTypeIds.HasProperty, true);
            return variable;
        }

        public Types.MethodNode AddMethod(Opc.Types.NodeId parentNodeId, object instance, MethodInfo method)
        {
            return AddMethod(parentNodeId, null, instance, method);
        }

        /// <summary>
        /// Creates a method node bound to method, plus InputArguments and OutputArguments property
        /// nodes describing its signature when needed. The argument nodes are created first because
        /// the method node's reference list must already point to them when the method node is
        /// stored. ObjectInstance and ParentObject are kept so Call can later invoke the method on
        /// the right object.
        /// </summary>
        public Types.MethodNode AddMethod(Opc.Types.NodeId parentNodeId, ReflectedVariableNode parentVariableNode, object instance, MethodInfo method)
        {
            var methodNode = new ReflectedMethodNode();

            // A ReflectionMethod description is applied only when non-empty. Every method node is
            // marked executable, both in general and for the user.
            var rm = GetOpcAttribute<ReflectionMethod>(method);
            methodNode.BrowseName = method.Name;
            methodNode.DisplayName = method.Name;
            methodNode.Executable = true;
            methodNode.UserExecutable = true;
            methodNode.NodeClass = Types.NodeClass.Method;
            methodNode.NodeId = new Types.NodeId(GetNewNummericId(), m_namespace);
            methodNode.Method = method;
            methodNode.ObjectInstance = instance;
            methodNode.ParentObject = parentVariableNode;

            if (rm != null && !string.IsNullOrEmpty(rm.Description))
            {
                methodNode.Description = rm.Description;
            }
            var references = new List<Types.ReferenceNode>() { new Types.ReferenceNode(Types.ReferenceTypeIds.HasComponent, parentNodeId, false) };

            // The InputArguments node exists only when the method takes at least one parameter; a
            // parameterless method gets no input node.
            var parameterInfo = method.GetParameters();
            if (parameterInfo != null && parameterInfo.Length > 0)
            {
                var variable = new Types.VariableNode();
                variable.BrowseName = "InputArguments";
                variable.DataType = new Types.NodeId(Types.DataTypeIds.Argument);
                variable.DisplayName = variable.BrowseName.Name;
                variable.NodeClass = Types.NodeClass.Variable;
                Types.NodeId variableId = new Types.NodeId(GetNewNummericId(), m_namespace);
                variable.NodeId = variableId;
                // ValueRank is 1, a one-dimensional array, as for the output argument node below.
                variable.ValueRank = 1;
                // One Argument is built per parameter, in declaration order. The data type comes
                // from GetBuiltinDataType, so an unsupported parameter type yields a Null data
                // type rather than an error. Array parameters get ValueRank 0 and scalars get -1;
                // for example, an int[] parameter takes its data type from its element type and
                // has rank 0.
                var arguments = new Opc.Types.Argument[parameterInfo.Length];
                for (int i = 0; i < arguments.Length; i++)
                {
                    arguments[i] = new Types.Argument();
                    arguments[i].Name = parameterInfo[i].Name;
                    arguments[i].DataType = new Types.NodeId(GetBuiltinDataType(parameterInfo[i].ParameterType));
                    if (parameterInfo[i].ParameterType.IsArray)
                        arguments[i].ValueRank = 0;
                    else
                        arguments[i].ValueRank = -1;
                }
                try
                {
                    // The cast to object makes the whole Argument array one Variant value.
                    variable.Value = new Types.Variant((object)arguments);
                }
                catch (Exception e)
                {
                    throw new Exception("Couldn't create ExtensionObject", e);
                }
                // Each argument node links back to the method with an inverse HasProperty, and the
                // forward HasProperty is added to the method's own list right after.
                variable.References = new List<Types.ReferenceNode>(2){ new Types.ReferenceNode(Types.ReferenceTypeIds.HasTypeDefinition, new Types.NodeId(Types.VariableTypeIds.PropertyType)), 
                                                new Types.ReferenceNode(Types.ReferenceTypeIds.HasProperty, methodNode.NodeId, false) };
                m_masterstore.CreateNode(variable);
                references.Add(new Types.ReferenceNode(Types.ReferenceTypeIds.HasProperty, variableId));
            }

            // OutputArguments is created only for a non-void return type, and it holds exactly one
            // Argument built from the return parameter, with the same rank rule as the inputs.
            var resultArgument = method.ReturnParameter;
            if (resultArgument.ParameterType != typeof(void))
            {
                var argVar = new Types.VariableNode();
                argVar.BrowseName = "OutputArguments";
                argVar.DisplayName = argVar.BrowseName.Name;
                argVar.DataType = new Types.NodeId(Types.DataTypeIds.Argument);
                argVar.NodeClass = Types.NodeClass.Variable;
                Types.NodeId variableId = new Types.NodeId(GetNewNummericId(), m_namespace);
                argVar.NodeId = variableId;
                argVar.ValueRank = 1;
                var argument = new Types.Argument();
                argument.Name = resultArgument.Name;
                argument.DataType = new Types.NodeId(GetBuiltinDataType(resultArgument.ParameterType));
                if (resultArgument.ParameterType.IsArray)
                    argument.ValueRank = 0;
                else
                    argument.ValueRank = -1;
                try
                {
                    argVar.Value = new Types.Variant(new Types.Argument[] { argument });
                }
                catch (Exception e)
                {
                    throw new Exception("Couldn't create ExtensionObject", e);
                }
                argVar.References = new List<Types.ReferenceNode>(2){ new Types.ReferenceNode(Types.ReferenceTypeIds.HasTypeDefinition, new Types.NodeId(Types.VariableTypeIds.PropertyType)), 
                                                new Types.ReferenceNode(Types.ReferenceTypeIds.HasProperty, methodNode.NodeId, false) };
                m_masterstore.CreateNode(argVar);
                references.Add(new Types.ReferenceNode(Types.ReferenceTypeIds.HasProperty, variableId));
                
            }
            // The method node is stored only now, once its references include any argument nodes.
            // The parent's forward HasComponent reference is added last.
            methodNode.References = references;
            m_masterstore.CreateNode(methodNode);

            m_masterstore.AddReference(parentNodeId, methodNode.NodeId, Types.ReferenceTypeIds.HasComponent, true);
            return methodNode;
        }
        
        /// <summary>
        /// Maps a CLR type to a BuiltInType by matching the type's Name against the enum's member
        /// names, after unwrapping an array element type. float is checked first because its CLR
        /// name is Single, not Float. A type whose name is not an enum member, or any exception,
        /// gives BuiltInType.Null, which callers treat as unsupported.
        /// </summary>
        public static Types.BuiltInType GetBuiltinDataType(Type t)
        {
            try
            {
                if (t.HasElementType)
                    t = t.GetElementType();

                if (t == typeof(float))
                    return Types.BuiltInType.Float;
                
                // The match is exact and case-sensitive, so a type is accepted only when the enum
                // has a member spelled exactly like Type.Name.
                if (!Enum.IsDefined(typeof(Types.BuiltInType), t.Name))
                    return Types.BuiltInType.Null;
                return (Types.BuiltInType)Enum.Parse(typeof(Types.BuiltInType), t.Name);
            }
            catch
            {
                return Types.BuiltInType.Null;
            } 
        }

        #region Calling

        /// <summary>
        /// Invokes a reflected method on the object its node refers to and returns the result as a
        /// single Variant. Nodes that are not ReflectedMethodNode go to the base store.
        /// </summary>
        public override Types.Variant[] Call(Types.NodeId objectNodeIdentifier, Types.NodeId methodNodeIdentifier, Types.Variant[] arguments)
        {
            Types.INode mnode = RetrieveNode(methodNodeIdentifier);

            if (!(mnode is ReflectedMethodNode))
                return base.Call(objectNodeIdentifier, methodNodeIdentifier, arguments);

            ReflectedMethodNode node = mnode as ReflectedMethodNode;

            // For a method under a component, ObjectInstance is the component's current value, so
            // this also throws when that value is null at call time.
            if (node.Method == null || node.ObjectInstance == null)
                throw new Types.OpcException("The method node has no function or instance", Types.StatusCodes.BadNotImplemented);

            // A null argument array is treated as no arguments. Each Variant is unwrapped to a
            // plain object, and Invoke then needs these to match the parameter types in count and
            // order.
            object[] args = new object[arguments == null ? 0 : arguments.Length];
            for (int i = 0; i < args.Length; i++)
            {
                args[i] = arguments[i].ConvertToObject();
            }

            object result = null;
            try
            {
                result = node.Method.Invoke(node.ObjectInstance, args);
            }
            catch (Exception e)
            {
                // MethodInfo.Invoke wraps exceptions thrown by the target in
                // TargetInvocationException. An OpcException found as the inner exception is
                // therefore rethrown to keep its status code; anything else becomes
                // BadNotImplemented carrying the message.
                if (e is Types.OpcException)
                    throw (e as Types.OpcException);
                if (e.InnerException != null && e.InnerException is Types.OpcException)
                    throw (e.InnerException as Types.OpcException);
                else
                    throw new Types.OpcException("Error during function call: " + e.Message, Types.StatusCodes.BadNotImplemented);
            }
            // A void method, or one returning null, yields a null result array rather than an
            // empty one.
            if (result == null)
                return null;
            Types.Variant[] results = new Opc.Types.Variant[1];
            try
            {
                results[0] = new Types.Variant(result);
            }
            catch (Exception e)
            {
                throw new Types.OpcException("Couldn't not wrap result into variant: " + e.Message, Types.StatusCodes.BadNotImplemented);
            }
            return results;
        }

        #endregion

        #region Reading and Writing

        /// <summary>
        /// Splits the requested values into reflected nodes and other nodes, reads the reflected
        /// ones live through their property getters, and passes the rest to the base store with
        /// maxageInMilliseconds. The age limit is not applied to reflected values.
        /// </summary>
        public override void ReadNodeValues(ICollection<DataValueEx> values, int maxageInMilliseconds)
        {
            LinkedList<DataValueEx> mine = new LinkedList<DataValueEx>();
            LinkedList<DataValueEx> others = new LinkedList<DataValueEx>();
            using (TimedLock.Lock(m_lockObject))
            {
                // Returning inside the using block still releases the lock. Ids not found in
                // m_cachedNodes go into neither list and are left untouched by this method.
                if (m_cachedNodes == null || values == null || values.Count == 0) return;
                foreach (var value in values)
                {
                    Types.INode node;
                    if (m_cachedNodes.TryGetValue(value.NodeId, out node))
                    {
                        if (node is ReflectedVariableNode)
                            mine.AddLast(value);
                        else
                            others.AddLast(value);
                    }
                }
            }

            // Node lookup runs after the lock is released, and the results are keyed by node id so
            // each requested value can find its node.
            var nodes = RetrieveNodes(mine);
            if (nodes != null)
            {
                var nodedict = new Dictionary<Types.NodeId, Types.INode>();
                foreach (var node in nodes)
                {
                    if (node != null)
                        nodedict.Add(node.NodeId, node);
                }

                foreach (var value in mine)
                {
                    // Each reflected value is first stamped with the current UTC time and Good,
                    // then downgraded if lookup or the read fails.
                    value.SourceTimestamp = DateTime.UtcNow;
                    value.StatusCode = Types.StatusCodes.Good;
                    Types.INode node;
                    if (!nodedict.TryGetValue(value.NodeId, out node))
                    {
                        value.StatusCode = Types.StatusCodes.BadNodeIdUnknown;
                        continue;
                    }

                    Types.VariableNode variable = node as Types.VariableNode;
                    if (variable == null)
                    {
                        value.StatusCode = Types.StatusCodes.BadNotReadable;
                        continue;
                    }
                    // Reading Value runs the property getter chain. An OpcException thrown there
                    // supplies its own status, and any other exception gives
                    // BadCommunicationError.
                    try
                    {
                        value.Value = variable.Value;
                    }
                    catch (Types.OpcException e)
                    {
                        value.StatusCode = e.Status;
                    }
                    catch (Exception)
                    {
                        value.StatusCode = Types.StatusCodes.BadCommunicationError;
                    }
                }
            }
            else
                foreach (var value in mine)
                {
                    // When lookup returns no list at all, every reflected value gets
                    // BadNodeIdInvalid.
                    value.StatusCode = Types.StatusCodes.BadNodeIdInvalid;
                    value.SourceTimestamp = DateTime.UtcNow;
                }

            if (others.Count > 0)
                base.ReadNodeValues(others, maxageInMilliseconds);
        }

        /// <summary>
        /// Uses the same split as ReadNodeValues, but each reflected value is pushed into its
        /// object through the property setter chain, and the remaining values go to the base store.
        /// </summary>
        public override void WriteNodeValues(ICollection<DataValueEx> values)
        {
            LinkedList<DataValueEx> mine = new LinkedList<DataValueEx>();
            LinkedList<DataValueEx> others = new LinkedList<DataValueEx>();
            using (TimedLock.Lock(m_lockObject))
            {
                if (m_cachedNodes == null || values == null || values.Count == 0) return;
                foreach (var value in values)
                {
                    Types.INode node;
                    if (m_cachedNodes.TryGetValue(value.NodeId, out node))
                    {
                        if (node is ReflectedVariableNode)
                            mine.AddLast(value);
                        else
                            others.AddLast(value);
                    }
                }
            }


            var nodes = RetrieveNodes(mine);
            if (nodes == null)
            {
                foreach (var value in mine)
                {
                    value.StatusCode = Types.StatusCodes.BadNodeIdInvalid;
                    value.SourceTimestamp = DateTime.UtcNow;
                }
                return;
            }

            var nodedict = new Dictionary<Types.NodeId, Types.INode>();
            foreach (var node in nodes)
            {
                if (node != null)
                    nodedict.Add(node.NodeId, node);
            }
            
            // As with reads, values are stamped Good and the current UTC time before the checks,
            // then downgraded on failure.
            foreach (var value in mine)
            {
                value.StatusCode = Types.StatusCodes.Good;
                value.SourceTimestamp = DateTime.UtcNow;
                if (!nodedict.ContainsKey(value.NodeId))
                {
                    value.StatusCode = Types.StatusCodes.BadNodeIdUnknown;
                    continue;
                }

                Types.VariableNode variable = nodedict[value.NodeId] as Types.VariableNode;
                if (variable == null)
                {
                    value.StatusCode = Types.StatusCodes.BadNotReadable; //Not a variable
                    continue;
                }
                // A setter failure is reported per value: the OpcException's own status, or
                // BadInternalError otherwise. The loop then carries on with the next value.
                try
                {
                    variable.Value = value.Value;
                }
                catch (Types.OpcException e)
                {
                    value.StatusCode = e.Status;
                    continue;
                }
                catch (Exception)
                {
                    value.StatusCode = Types.StatusCodes.BadInternalError;
                    continue;
                }
            }

            if (others.Count > 0)
                base.WriteNodeValues(others);
        }

        #endregion

        /// <summary>
        /// Node, der übers .NET-reflection seinen Wert ausliest
        /// </summary>
        public class ReflectedVariableNode : Types.VariableNode
        {
            /// <summary>
            /// Nested nodes form a chain through this property up to a top-level node, which uses
            /// ObjectInstance.
            /// </summary>
            public ReflectedVariableNode ParentObject { get; set; }
            /// <summary>
            /// A reference on a property 
            /// </summary>
            public PropertyInfo Property { get; set; }

            /// <summary>
            /// The object this instance lives in. 
            /// If ParentObject isn't null, this member is ignored.
            /// If this is null, Property must be static.
            /// </summary>
            public object ObjectInstance { get; set; }

            private Types.DataValue m_lastReadValue = null;
            public Types.DataValue LastReadValue
            {
                get { return m_lastReadValue; }
                set { m_lastReadValue = value; }
            }

            /// <summary>
            /// Resolves the value by walking up the parent chain, with each level reading its
            /// property from the object returned by the level above. For example, with
            /// ObjectInstance o at the top, a Motor node and a Speed node below it, reading Speed
            /// evaluates o.Motor and then Motor.Speed. If any level yields null, the getter returns
            /// null and the setter does nothing.
            /// </summary>
            public object ValueInternal
            {
                get
                {
                    if (ParentObject != null)
                    {
                        var pvalue = ParentObject.ValueInternal;
                        if (pvalue == null)
                            return null;
                        return this.Property.GetValue(pvalue, null);
                    }
                    return this.Property.GetValue(ObjectInstance, null);
                    
                }
                set
                {
                    if (ParentObject != null)
                    {
                        var pvalue = ParentObject.ValueInternal;
                        if (pvalue == null)
                            return;
                        this.Property.SetValue(pvalue, value, null);
                    }
                    else
                        this.Property.SetValue(ObjectInstance, value, null);
                    
                }
            }


            /// <summary>
            /// Exposes the reflected value as a Variant. Null becomes an empty Variant, values
            /// derived from BaseType are wrapped in an ExtensionObject encoded by GenericEncode,
            /// and everything else is wrapped directly. Setting unwraps the Variant and writes it
            /// through ValueInternal.
            /// </summary>
            public override Types.Variant Value
            {
                get
                {
                    var rvalue = ValueInternal;
                    if (rvalue == null)
                        return new Types.Variant((object)null);
                    if (rvalue.GetType().IsSubclassOf(typeof(Types.BaseType)))
                    {

                        return new Types.Variant(GetExtensionObject(rvalue as Types.BaseType));
                    }

                    return new Types.Variant(rvalue);
                }
                set
                {
                    var rvalue = value != null ? value.ConvertToObject() : null;
                    ValueInternal = rvalue;
                }
            }



            /// <summary>
            /// Wraps a BaseType value in an ExtensionObject whose type id is the target of the
            /// first matching reference on this node, or null if no reference matches. Encoding is
            /// deferred to GenericEncode, which the ExtensionObject receives as a delegate.
            /// </summary>
            Types.ExtensionObject GetExtensionObject(Types.BaseType obj)
            {
                if (obj == null)
                    return null;

                Types.ExpandedNodeId typeDefinition = null;
                foreach (var reference in this.References)
                {
                    if (reference.ReferenceTypeId.Numeric == 40)
                    {
                        typeDefinition = reference.TargetId;
                        break;
                    }

                }

                return new Types.ExtensionObject(obj, typeDefinition, GenericEncode);
            }


            /// <summary>
            /// Encodes against the runtime type of obj, so obj must be non-null here.
            /// </summary>
            private void GenericEncode(object obj, System.IO.Stream stream)
            {
                GenericEncode(obj, obj.GetType(), stream);
            }

            /// <summary>
            /// Writes obj to the stream depth-first. A built-in type, or an array of one, is
            /// written with Serialize.Encode or EncodeArray, using the BuiltInType value cast to
            /// Types.NodeIds. Any other type is written as the concatenation of all its public
            /// properties, each encoded recursively against its declared type. The byte layout
            /// therefore follows the order GetProperties returns, with no Ignore filtering.
            /// </summary>
            private void GenericEncode(object obj, Type t, System.IO.Stream stream)
            {
                Types.BuiltInType? builtin = GetBuiltinDataType(t);
                if (builtin != Types.BuiltInType.Null)
                {
                    if (!t.IsArray)
                        Serializing.Serialize.Encode((Types.NodeIds)builtin, obj, stream);
                    else
                        Serializing.Serialize.EncodeArray((Types.NodeIds)builtin, obj as Array, stream);
                    return;
                }

                // Arrays of non-built-in elements cannot be written. A null complex value is
                // replaced by a new instance, which needs a public parameterless constructor, so
                // its default property values are written in place of the missing data.
                if (t.IsArray)
                    throw new NotSupportedException();
                if (obj == null)
                    obj = Activator.CreateInstance(t);

                var props = t.GetProperties();
                for (int i = 0; i < props.Length; i++)
                {
                    var prop = props[i];
                    GenericEncode(prop.GetValue(obj, null), prop.PropertyType, stream);
                }

                
            }

        }

        /// <summary>
        /// Method node bound to a MethodInfo; Call invokes Method on ObjectInstance.
        /// </summary>
        public class ReflectedMethodNode : Types.MethodNode
        {
            public MethodInfo Method { get; set; }

            public ReflectedVariableNode ParentObject { get; set; }

            private object m_objectInstance = null;
            /// <summary>
            /// The object this instance lives in. 
            /// If ParentObject isn't null, this member is ignored.
            /// If this is null, Property must be static.
            /// </summary>
            public object ObjectInstance
            {
                // When a parent component is set, the target is that component's current value,
                // read on each access, so calls follow whatever object the property holds at that
                // moment. The stored instance is used only when there is no parent.
                get
                {
                    if (ParentObject != null)
                    {
                        return ParentObject.ValueInternal;
                    }
                    return m_objectInstance;
                }
                set
                {
                    m_objectInstance = value;
                }
            }
        }

        /// <summary>
        /// Attribute that gives a reflected property a description.
        /// </summary>
        [AttributeUsage(AttributeTargets.Property)]
        public class ReflectionProperty : System.Attribute, IOpcAttribute
        {
            /// <summary>
            /// Read by AddProperty; a null or empty description leaves the node's description
            /// unset.
            /// </summary>
            public string Description { get; set; }
        }

        [AttributeUsage(AttributeTargets.Method)]
        public class ReflectionMethod : System.Attribute, IOpcAttribute
        {
            /// <summary>
            /// Read by AddMethod in the same way, for method nodes.
            /// </summary>
            public string Description { get; set; }
        }
    }
}
