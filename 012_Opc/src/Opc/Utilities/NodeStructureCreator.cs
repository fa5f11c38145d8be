/*
 * Static helpers that build object, variable and method nodes, register them with the data store's
 * shared MasterDataStore, and link each one to an existing parent. Each helper fills in the
 * standard attributes. It takes a fresh numeric id in the store's namespace unless one is
 * supplied. It sets the node's own references to its parent and type definition, and records the
 * matching reference on the parent. CreateMethodNode builds on CreateVariableNode to add
 * InputArguments and OutputArguments properties beneath the method, and returns every id it
 * created.
 */
using Opc.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.Utilities
{
    /// <summary>
    /// Class to help creating nodestructures
    /// </summary>
    public class NodeStructureCreator
    {
        public static NodeId CreateObjectNode(IDataStore datastore, NodeId parentNode, string name, ObjectTypeIds type = ObjectTypeIds.BaseObjectType, NodeId newId = null)
        {
            // Convenience overload that passes a fresh ObjectNode; pass an instance to the next
            // overload when the node needs its own behaviour.
            return CreateObjectNode(datastore, parentNode, name, new ObjectNode(), type, newId);
        }

        public static NodeId CreateObjectNode(IDataStore datastore, NodeId parentNode, string name, ObjectNode instance, ObjectTypeIds type = ObjectTypeIds.BaseObjectType, NodeId newId = null)
        {
            // The instance is modified and used as it is, so it must not be null; unlike the
            // variable helper, there is no fallback here.
            ObjectNode retValue = instance;
            retValue.BrowseName = name;
            retValue.DisplayName = name;
            retValue.Description = "";
            retValue.WriteMask = 0;
            retValue.UserWriteMask = 0;
            retValue.NodeClass = NodeClass.Object;

            // Without an explicit id, the store hands out its next numeric id and the node lands
            // in the store's own namespace, which DeleteNodeStructurer later filters on.
            if (newId == null)
                retValue.NodeId = new NodeId(datastore.GetNewNummericId(), datastore.Namespace);
            else
                retValue.NodeId = newId;

            retValue.EventNotifier = 0;


            // The node's own references are its type definition, with the flag set, and its
            // Organizes link to the parent, with the flag cleared.
            retValue.References = new List<ReferenceNode>(2)
            {
                new ReferenceNode(ReferenceTypeIds.HasTypeDefinition, new NodeId(type), true),
                new ReferenceNode(ReferenceTypeIds.Organizes, parentNode, false)
            };

            // create the node
            datastore.MasterDataStore.CreateNode(retValue);
            // The parent gets the matching Organizes reference, so browsing from the parent finds
            // the new object.
            datastore.MasterDataStore.AddReference(parentNode, retValue.NodeId, ReferenceTypeIds.Organizes, true);

            return retValue.NodeId;
        }


        public static NodeId CreateVariableNode(IDataStore datastore, NodeId parentNode, string name, DataTypeIds datatype, object value, bool readOnly = true, VariableTypeIds variable_type = VariableTypeIds.PropertyType, int arrayLength = -1, NodeId newId = null)
        {
            // Converts the DataTypeIds value to a NodeId and passes a fresh VariableNode.
            return CreateVariableNode(datastore, parentNode, name, new NodeId(datatype), new VariableNode(), value, readOnly, variable_type, arrayLength, newId);
        }

        public static NodeId CreateVariableNode(IDataStore datastore, NodeId parentNode, string name, DataTypeIds datatype, VariableNode instance, object value = null, bool readOnly = true, VariableTypeIds variable_type = VariableTypeIds.PropertyType, int arrayLength = -1, NodeId newId = null)
        {
            return CreateVariableNode(datastore, parentNode, name, new NodeId(datatype), instance, value, readOnly, variable_type, arrayLength, newId);
        }

        public static NodeId CreateVariableNode(IDataStore datastore, NodeId parentNode, string name, NodeId datatype, VariableNode instance, object value = null, bool readOnly = true, VariableTypeIds variable_type = VariableTypeIds.PropertyType, int arrayLength = -1, NodeId newId = null)
        {
            // A null instance falls back to a plain VariableNode; CreateMethodNode relies on this
            // for its argument properties.
            VariableNode retValue = instance == null ? new VariableNode() : instance;
            retValue.BrowseName = name;
            retValue.DisplayName = name;
            retValue.Description = "";
            retValue.WriteMask = 0;
            retValue.UserWriteMask = 0;
            retValue.NodeClass = NodeClass.Variable;

            if (newId == null)
                retValue.NodeId = new NodeId(datastore.GetNewNummericId(), datastore.Namespace);
            else
                retValue.NodeId = newId;
            // AccessLevel follows the OPC UA bit mask: 1 grants current read only, and 3 adds
            // current write.
            if (readOnly)
            {
                retValue.AccessLevel = 1;
                retValue.UserAccessLevel = 1;
            }
            else
            {
                retValue.AccessLevel = 3;
                retValue.UserAccessLevel = 3;
            }
            retValue.DataType = datatype;
            retValue.Historizing = false;
            // Clients are told not to sample this node faster than once every 1000 ms.
            retValue.MinimumSamplingInterval = 1000;

            // arrayLength picks the shape: -1 gives a scalar (ValueRank -1), 0 gives a
            // one-dimensional array of unspecified length, and any other value gives a
            // one-dimensional array of that length, e.g. 4 gives ArrayDimensions {4}.
            if (arrayLength == -1)
            {
                retValue.ValueRank = -1;
                retValue.ArrayDimensions = new uint[] { };
            }
            else if (arrayLength == 0)
            {
                retValue.ValueRank = 1;
                retValue.ArrayDimensions = new uint[] { };
            }
            else
            {
                retValue.ValueRank = 1;
                retValue.ArrayDimensions = new uint[] { (uint)arrayLength };
            }

            // The value is wrapped even when it is null, which is the case for CreateMethodNode's
            // argument properties before their array is written.
            retValue.Value = new Variant(value);

            // The parent is fetched as a node object because the static AddReference below takes
            // the node itself rather than its id.
            INode parent = datastore.MasterDataStore.RetrieveNode(parentNode);

            // Properties use HasProperty and the PropertyType definition; any other variable type
            // becomes a HasComponent child with that type as its definition.
            if (variable_type == VariableTypeIds.PropertyType)
            {
                retValue.References = new List<ReferenceNode>(2)
                {
                    new ReferenceNode(ReferenceTypeIds.HasProperty, parentNode, false),
                    new ReferenceNode(ReferenceTypeIds.HasTypeDefinition, new NodeId(VariableTypeIds.PropertyType), true)
                };

                MasterDataStore.AddReference(parent, retValue.NodeId, ReferenceTypeIds.HasProperty, true);
            }
            else
            {
                retValue.References = new List<ReferenceNode>(2)
                {
                    new ReferenceNode(ReferenceTypeIds.HasComponent, parentNode, false),
                    new ReferenceNode(ReferenceTypeIds.HasTypeDefinition, new NodeId(variable_type), true)
                };

                MasterDataStore.AddReference(parent, retValue.NodeId, ReferenceTypeIds.HasComponent, true);
            }

            // Writes the changed parent back before the child is created, so the parent's new
            // reference is stored.
            datastore.MasterDataStore.UpdateNodes(new[] { parent });
            datastore.MasterDataStore.CreateNode(retValue);

            return retValue.NodeId;
        }
        public static IEnumerable<NodeId> CreateMethodNode(IDataStore datastore, NodeId parentNode, string name, ICollection<Argument> inputArguments, ICollection<Argument> outputArguments, NodeId newId = null)
        {
            return CreateMethodNode(datastore, parentNode, name, inputArguments, outputArguments, new MethodNode(), newId);
        }

        public static IEnumerable<NodeId> CreateMethodNode(IDataStore datastore, NodeId parentNode, string name, ICollection<Argument> inputArguments, ICollection<Argument> outputArguments, MethodNode instance, NodeId newId = null)
        {
            // As with objects, the instance must not be null. Method nodes get no type definition
            // reference, only the HasComponent link to the parent.
            MethodNode retValue = instance;
            retValue.BrowseName = name;
            retValue.DisplayName = name;
            retValue.Description = "";
            retValue.WriteMask = 0;
            retValue.UserWriteMask = 0;

            retValue.NodeClass = NodeClass.Method;
            // Both flags are set, so the method is marked callable for every user.
            retValue.Executable = true;
            retValue.UserExecutable = true;

            if (newId == null)
                retValue.NodeId = new NodeId(datastore.GetNewNummericId(), datastore.Namespace);
            else
                retValue.NodeId = newId;

            // Collects every id made here: the method first, then the input property, then the
            // output property. OpcServerProgram adds them all to its delete list.
            LinkedList<NodeId> createdNodes = new LinkedList<NodeId>();

            retValue.References = new List<ReferenceNode>() { new ReferenceNode(ReferenceTypeIds.HasComponent, parentNode, false) };

            // Unlike the variable helper, the parent's reference is added by id before the method
            // node itself is created.
            datastore.MasterDataStore.AddReference(parentNode, retValue.NodeId, ReferenceTypeIds.HasComponent, true);

            datastore.MasterDataStore.CreateNode(retValue);


            //// create arguments
            createdNodes.AddLast(retValue.NodeId);
            // A null or empty list produces no property, so a method with no arguments returns
            // only its own id.
            if (inputArguments != null && inputArguments.Count > 0)
            {
                // The property is sized to the argument count, e.g. two arguments give
                // ArrayDimensions {2}; its value stays null until the write below.
                var inputVar1 = NodeStructureCreator.CreateVariableNode(datastore, retValue.NodeId, "InputArguments", DataTypeIds.Argument, null, variable_type: VariableTypeIds.PropertyType, arrayLength: inputArguments.Count);
                createdNodes.AddLast(inputVar1);

                // Each Argument is wrapped in an ExtensionObject in enumeration order, and that
                // order is what ends up in the property's value.
                ExtensionObject[] arguments = new ExtensionObject[inputArguments.Count];
                int i = 0;
                foreach (Argument arg in inputArguments)
                {
                    arguments[i++] = new ExtensionObject(arg);
                }
                datastore.MasterDataStore.WriteNodeAttribute(inputVar1, AttributeIds.Value, arguments);
            }


            if (outputArguments != null && outputArguments.Count > 0)
            {
                var outputVar = NodeStructureCreator.CreateVariableNode(datastore, retValue.NodeId, "OutputArguments", DataTypeIds.Argument, null, variable_type: VariableTypeIds.PropertyType, arrayLength: outputArguments.Count);
                createdNodes.AddLast(outputVar);

                ExtensionObject[] arguments = new ExtensionObject[outputArguments.Count];
                int i = 0;
                foreach (Argument arg in outputArguments)
                {
                    arguments[i++] = new ExtensionObject(arg);
                }
                datastore.MasterDataStore.WriteNodeAttribute(outputVar, AttributeIds.Value, arguments);
            }


            // Example: one input and no outputs return two ids, the method and its InputArguments
            // property.
            return createdNodes;
        }
    }
}
