using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Opc.Serializing.Xml;

namespace SaveNodeStructureToFile
{
    class Program
    {
        /// <summary>
        /// Every AttributeIds value, in enum order. FillNodes reads exactly this array's length of
        /// attributes per node and indexes results by its positions.
        /// </summary>
        static Opc.Types.AttributeIds[] m_allAttributes = (Opc.Types.AttributeIds[])Enum.GetValues(typeof(Opc.Types.AttributeIds));

        static void Main(string[] args)
        {
            //Specify path to OPC UA server:
            string endpointURL = "opc.tcp://localhost:4567";
            //Specify the node that will be the root of the output tree in file:
            string topNodeBrowsePath = "/Objects/Monitor";

            // The output sits next to the executable, and the read-back further down builds the
            // same path again, so both must change together.
            string outFilePath = Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "NodeStructure.xml");

            //Connect to OPC-UA server:
            try
            {
                Console.WriteLine("Connection to server: " + endpointURL + " ...");
                Opc.OpcTcpClient client = new Opc.OpcTcpClient();
                client.Connect(new Uri(endpointURL), Opc.Types.MessageSecurityMode.None);
                client.CreateSession();
                client.ActivateSession(null);
                //Find root node:
                Console.WriteLine("Target node: " + topNodeBrowsePath);
#pragma warning disable CS0618 // Type or member is obsolete
                // A null result means the browse path did not resolve; the tool then stops before
                // anything is written.
                Opc.Types.NodeId topnode = client.TranslateBrowsePathsToNodeIds(topNodeBrowsePath);
#pragma warning restore CS0618 // Type or member is obsolete
                if (topnode == null)
                {
                    Console.WriteLine("Could not find given node: " + topNodeBrowsePath);
                    return;
                }
                Console.WriteLine("Connected!");

                //Search node structure:
                Console.WriteLine("Starting search ...");
                Dictionary<Opc.Types.NodeId, Node> loadedNodes = new Dictionary<Opc.Types.NodeId, Node>();
                // The dictionary is keyed by NodeId, and FillNodes uses it to skip nodes already
                // read, which stops the walk from looping on cyclic references.
                FillNodes(client, new Opc.Types.NodeId[] { topnode }, ref loadedNodes);
                //Save node structure:
                Console.WriteLine("Saving ...");
                // The saved order follows the dictionary's enumeration, not the tree order.
                Node[] saveNodes = new Node[loadedNodes.Count];
                loadedNodes.Values.CopyTo(saveNodes, 0);
                NodeStructures nodeStructs = new NodeStructures() { Nodes = saveNodes };
                nodeStructs.Save(outFilePath);
                Console.WriteLine("Done!");

                //Reading testfile back in again:
                Console.WriteLine("Reading back output file ... ");
                // The loaded result is not compared with what was saved; the step only proves the
                // file deserializes.
                NodeStructures loadedStructure = LoadNodeStructures(Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "NodeStructure.xml"));
                Console.WriteLine("Done!");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                Console.WriteLine("Stacktrace: " + ex.StackTrace);
            }
            Console.WriteLine("Press the ANY key!");
            Console.ReadKey();
        }

        /// <summary>
        /// Walks one level per call: it reads attributes for the new ids in batches, browses each
        /// node, stores it, and then recurses on the forward hierarchical targets. Recursion depth
        /// equals tree depth, and each level only takes ids not yet in storage.
        /// </summary>
        private static void FillNodes(Opc.OpcTcpClient client, Opc.Types.NodeId[] nodeIds, ref Dictionary<Opc.Types.NodeId, Node> storage)
        {
            if (nodeIds == null || nodeIds.Length == 0)
            {
                return;
            }
            //Removed duplicates:
            HashSet<Opc.Types.NodeId> orgSet = new HashSet<Opc.Types.NodeId>();
            foreach (Opc.Types.NodeId nodeId in nodeIds)
            {
                // Skipping ids already stored keeps storage.Add below from throwing on a duplicate
                // key. The HashSet also collapses repeats within one level.
                if (!storage.ContainsKey(nodeId))
                {
                    orgSet.Add(nodeId);
                }
            }
            if (orgSet.Count == 0)
            {
                return;
            }
            //Copy to array:
            Opc.Types.NodeId[] orginalNodeIdIds = new Opc.Types.NodeId[orgSet.Count];
            // From here on, loadedNodes[i] lines up with orginalNodeIdIds[i], and later loops rely
            // on that shared index.
            orgSet.CopyTo(orginalNodeIdIds);

            //Allocate space for result:
            Node[] loadedNodes = new Node[orgSet.Count];
            //Read attributes for the set of nodes, batched with a max. 100 nodes per read:
            for (int j = 0; j < orginalNodeIdIds.Length; j += 100)
            {
                //Get nodeId to read:
                Opc.Types.NodeId[] nodeIdArr = new Opc.Types.NodeId[Math.Min(orgSet.Count - j, 100)];
                // For example, with 250 ids the batches hold 100, 100 and 50 nodes, starting at j
                // = 0, 100 and 200.
                Array.Copy(orginalNodeIdIds, j, nodeIdArr, 0, nodeIdArr.Length);

                //Read the node structure, using standard attributes:
                ValueTuple<object, Opc.Types.StatusCodes>[] tuples = client.Read(nodeIdArr, m_allAttributes);

                //Load values into struct:
                for (int i = j; i < j + nodeIdArr.Length; i++)
                {
                    loadedNodes[i] = new Node();
                    for (int k = 0; k < m_allAttributes.Length; k++)
                    {
                        // Results come back node-major. Node i's attribute k sits at (i - j) *
                        // attributeCount + k within the batch. With 21 attributes, the second
                        // node's first attribute is at index 21.
                        loadedNodes[i].SetAttribute(m_allAttributes[k], tuples[(i - j) * m_allAttributes.Length + k].Item1);
                    }
                }
            }

            // This collects the next level's ids; duplicates across parents merge here.
            HashSet<Opc.Types.NodeId> nextSet = new HashSet<Opc.Types.NodeId>();
            //Find references for every node:
            for (int m = 0; m < orgSet.Count; m++)
            {
                //Find references:
                Opc.Types.ReferenceDescription[] refDescs = client.Browse(loadedNodes[m].NodeId, Opc.Types.ReferenceTypeIds.References, Opc.Types.BrowseDirection.Both);

                //Store lowest level nodes, we know we have all the low level children in structure here:
                if (refDescs == null || refDescs.Length == 0)
                {
                    // A node with no references is still stored below, just with References left
                    // null.
                    continue;
                }

                //Prepare space for storing references:
                Reference[] refs = new Reference[refDescs.Length];
                for (int i = 0; i < refs.Length; i++)
                {
                    //Save reference:
                    refs[i] = new Reference((Opc.Types.NodeId)refDescs[i].NodeId, refDescs[i].ReferenceTypeId, refDescs[i].IsForward);

                    //Finding low level children:
                    if (refDescs[i].IsForward && (refDescs[i].ReferenceTypeId == new Opc.Types.NodeId(Opc.Types.ReferenceTypeIds.Organizes) || refDescs[i].ReferenceTypeId == new Opc.Types.NodeId(Opc.Types.ReferenceTypeIds.HasChild) || refDescs[i].ReferenceTypeId == new Opc.Types.NodeId(Opc.Types.ReferenceTypeIds.HasComponent) || refDescs[i].ReferenceTypeId == new Opc.Types.NodeId(Opc.Types.ReferenceTypeIds.HasModelParent) || refDescs[i].ReferenceTypeId == new Opc.Types.NodeId(Opc.Types.ReferenceTypeIds.HasProperty) || refDescs[i].ReferenceTypeId == new Opc.Types.NodeId(Opc.Types.ReferenceTypeIds.HasSubtype) || refDescs[i].ReferenceTypeId == new Opc.Types.NodeId(Opc.Types.ReferenceTypeIds.HierarchicalReferences))
                        )
                    {
                        //This is a child and it is a low level one, save for next round:
                        nextSet.Add((Opc.Types.NodeId)refDescs[i].NodeId);
                    }
                }

                //Copy references into node struct:
                loadedNodes[m].References = refs;
            }
            //Add all loaded to storage:
            for (int i = 0; i < orginalNodeIdIds.Length; i++)
            {
                // This assumes the NodeId attribute read back equals the requested id. If it came
                // back null, Add would throw.
                storage.Add(loadedNodes[i].NodeId, loadedNodes[i]);
            }

            //Get next round:
            Opc.Types.NodeId[] nextSetArr = new Opc.Types.NodeId[nextSet.Count];
            nextSet.CopyTo(nextSetArr);
            // The recursion ends when every collected target is already in storage, or when no
            // targets were found.
            FillNodes(client, nextSetArr, ref storage);
        }

        private static NodeStructures LoadNodeStructures(string path)
        {
            NodeStructures loadedStructs = null;
            //Load xml:
            try
            {
                loadedStructs = NodeStructures.Load(path);
            }
            catch (Exception ex)
            {
                throw new System.Exception("Couldn't load node structure file: " + path, ex);
            }
            return loadedStructs;
        }
    }
}
