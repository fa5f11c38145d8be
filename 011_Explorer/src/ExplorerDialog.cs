/*
 * A Windows Forms browser for an OPC UA server. The connect button opens an unsecured TCP session
 * to a fixed local address and lists the discovered applications as tree roots. Tree nodes are
 * filled lazily on expand: each one first gets an empty placeholder child, which is later swapped
 * for endpoints, then root folder children, then hierarchical references. Selecting a browsed node
 * reads all its attributes into a DisplayNodeAttributes shown in the property grid and lists its
 * forward references. Editing a grid property writes that single attribute back. Every handler
 * uses the shared m_client, which exists only after the connect button has run.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;

using Opc.Types;
using Opc;

namespace Explorer
{
	/// <summary>
	/// Main window; the tree, property grid and reference list are all driven by handlers wired up
	/// in InitializeComponent.
	/// </summary>
	public class ExplorerDialog : System.Windows.Forms.Form
	{
		#region Class Definitions
		// Decorate the string-based type converter
		[TypeConverterAttribute(typeof(DisplayVariantConverter))]
		public class DisplayVariant
		{
			/// <summary>
			/// A null value counts as not an array.
			/// </summary>
			public bool IsArray
			{
				get { return m_value == null ? false : m_value.GetType().IsArray; }
			}

			public string Type
			{
				// Gives the runtime type's short name, for example "Int32", and an empty string
				// for null.
				get { return m_value == null ? "" : m_value.GetType().Name; }
			}

			// to keep the variable hidden
			[Browsable(false)]
			public object Value
			{
				get { return m_value; }
			}


			/// <summary>
			/// Accepts any object, null included; the grid then shows "Null" through ToString.
			/// </summary>
			public DisplayVariant(object value)
			{
				m_value = value;
			}


			// override ToString method for fun and profit
			public override string ToString()
			{
				if (m_value == null) return "Null";

				// Arrays are shown element by element; the trailing ", " is trimmed only when
				// there was at least one element. For example, int[] {1, null-free, 3} style input
				// {1, 2, 3} gives "{1, 2, 3}", and an empty array gives "{}".
				if (IsArray)
				{
					string output = "{";
					Array arr = (Array)m_value;

					for (int ii = 0; ii < arr.Length; ii++)
					{
						object elem = arr.GetValue(ii);
						// A null element is written as "Null", so {1, null} on an object array
						// becomes "{1, Null}".
						output += (elem == null) ? "Null, " : $"{elem}, ";
					}

					if (arr.Length > 0) output = output.Substring(0, output.Length - 2);
					output += "}";

					return output;
				}

				return m_value.ToString();
			}


			private object m_value;
		}


		// string-based type converter class
		public class DisplayVariantConverter : ExpandableObjectConverter
		{
			/// <summary>
			/// Adds DisplayVariant as a convertible target on top of what ExpandableObjectConverter
			/// already allows.
			/// </summary>
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				if (destinationType == typeof(DisplayVariant))
				{
					return true;
				}
				return base.CanConvertTo(context, destinationType);
			}


			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				// This is the text the property grid shows in the Value cell.
				if (destinationType == typeof(string) && value is DisplayVariant)
				{
					return ((DisplayVariant)value).ToString();
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}


			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if (sourceType == typeof(string))
				{
					return true;
				}
				return base.CanConvertFrom(context, sourceType);
			}


			/// <summary>
			/// Parses the text typed into the grid according to the DataType of the
			/// DisplayNodeAttributes being edited. That object is taken from context.Instance, so
			/// this only works when the grid's selected object is a DisplayNodeAttributes. Any
			/// exception inside the try becomes an ArgumentException, which the grid reports. That
			/// covers a null context or node, a null DataType (reading .Value on an empty nullable
			/// throws), and a format or range error such as "300" for Byte.
			/// </summary>
			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				if (value is string)
				{
					try
					{
						DisplayNodeAttributes node = context.Instance as DisplayNodeAttributes;
						string txt = (string)value;

						switch (node.DataType.Value)
						{
							case Opc.Types.DataTypeIds.Boolean:
								{
									// Only the text "true", in any letter case, gives true;
									// anything else, such as "yes" or "1", gives false.
									if (txt.ToLower() == "true")
									{
										return new DisplayVariant(true);
									}
									return new DisplayVariant(false);
								}
							case Opc.Types.DataTypeIds.String:
								{
									return new DisplayVariant(txt);
								}
							case Opc.Types.DataTypeIds.UInt16:
								{
									return new DisplayVariant(UInt16.Parse(txt));
								}
							case Opc.Types.DataTypeIds.UInt32:
								{
									return new DisplayVariant(UInt32.Parse(txt));
								}
							case Opc.Types.DataTypeIds.UInt64:
								{
									return new DisplayVariant(UInt64.Parse(txt));
								}
							case Opc.Types.DataTypeIds.Int16:
								{
									return new DisplayVariant(Int16.Parse(txt));
								}
							case Opc.Types.DataTypeIds.Int32:
								{
									return new DisplayVariant(Int32.Parse(txt));
								}
							case Opc.Types.DataTypeIds.Int64:
								{
									return new DisplayVariant(Int64.Parse(txt));
								}
							case Opc.Types.DataTypeIds.Float:
								{
									// The numeric Parse calls use the current thread culture, not
									// the culture argument, so the decimal separator follows the
									// user's settings.
									return new DisplayVariant(float.Parse(txt));
								}
							case Opc.Types.DataTypeIds.Double:
								{
									return new DisplayVariant(double.Parse(txt));
								}
							case Opc.Types.DataTypeIds.Byte:
								{
									return new DisplayVariant(byte.Parse(txt));
								}
							case Opc.Types.DataTypeIds.SByte:
								{
									return new DisplayVariant(sbyte.Parse(txt));
								}
						}

						// For data types not listed above, the existing value is returned
						// unchanged, so the edit has no effect.
						return node.Value;
					}
					catch
					{
						throw new System.ArgumentException("Can not convert '" + (string)value + "' to type DisplayVariant");
					}
				}
				return base.ConvertFrom(context, culture, value);
			}
		}

		/// <summary>
		/// Each attribute is nullable so that attributes a node class does not have can stay empty.
		/// The property names must match AttributeIds member names, because
		/// m_nodeAttributesList_PropertyValueChanged maps the grid label back to an attribute with
		/// Enum.Parse. Categories group the properties in the grid.
		/// </summary>
		[TypeConverterAttribute(typeof(ExpandableObjectConverter))]
		public class DisplayNodeAttributes
		{
			[CategoryAttribute("Basic")]
			public string NodeId { get; set; }

			[CategoryAttribute("Basic")]
			public Opc.Types.NodeClass? NodeClass { get; set; }

			[CategoryAttribute("Basic")]
			public string BrowseName { get; set; }


			[CategoryAttribute("Basic")]
			public string DisplayName { get; set; }


			[CategoryAttribute("Basic")]
			public string Description { get; set; }


			[CategoryAttribute("Basic")]
			public uint? WriteMask { get; set; }

			[CategoryAttribute("Basic")]
			public uint? UserWriteMask { get; set; }


			[CategoryAttribute("Reference")]
			public bool? IsAbstract { get; set; }


			[CategoryAttribute("Reference")]
			public bool? Symmetric { get; set; }


			[CategoryAttribute("Reference")]
			public string InverseName { get; set; }


			[CategoryAttribute("View")]
			public bool? ContainsNoLoops { get; set; }


			[CategoryAttribute("Object")]
			public Opc.Types.EventNotifiers? EventNotifier { get; set; }

			[CategoryAttribute("Variable")]
			public DisplayVariant Value { get; set; }


			[CategoryAttribute("Variable")]
			public DataTypeIds? DataType { get; set; }


			[CategoryAttribute("Variable")]
			public int? ValueRank { get; set; }


			[CategoryAttribute("Variable")]
			public uint[] ArrayDimensions { get; set; }


			[CategoryAttribute("Variable")]
			public AccessLevels? AccessLevel { get; set; }


			[CategoryAttribute("Variable")]
			public AccessLevels? UserAccessLevel { get; set; }


			[CategoryAttribute("Variable")]
			public double? MinimumSamplingInterval { get; set; }


			[CategoryAttribute("Variable")]
			public bool? Historizing { get; set; }


			[CategoryAttribute("Method")]
			public bool? Executable { get; set; }


			[CategoryAttribute("Method")]
			public bool? UserExecutable { get; set; }
		}
		#endregion

		private System.Windows.Forms.TreeView m_tree;
		private System.Windows.Forms.Button m_connectButton;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.PropertyGrid m_nodeAttributesList;
		private System.Windows.Forms.ListView m_referenceList;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ImageList m_treeImages;
		/// <summary>
		/// Null until m_connectButton_Click runs ConnectToOpcServer; tree expansion, selection and
		/// writes all use it afterwards.
		/// </summary>
		private OpcTcpClient m_client;

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Releases the image list and any other components registered in the container.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExplorerDialog));
            this.m_tree = new System.Windows.Forms.TreeView();
            this.m_connectButton = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_nodeAttributesList = new System.Windows.Forms.PropertyGrid();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.m_referenceList = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.m_treeImages = new System.Windows.Forms.ImageList(this.components);
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_tree
            // 
            this.m_tree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_tree.ImageIndex = 0;
            this.m_tree.ImageList = this.m_treeImages;
            this.m_tree.Location = new System.Drawing.Point(12, 12);
            this.m_tree.Name = "m_tree";
            this.m_tree.SelectedImageIndex = 0;
            this.m_tree.Size = new System.Drawing.Size(622, 525);
            this.m_tree.TabIndex = 0;
            this.m_tree.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.m_tree_BeforeExpand);
            this.m_tree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_tree_AfterSelect);
            // 
            // m_connectButton
            // 
            this.m_connectButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_connectButton.Location = new System.Drawing.Point(739, 543);
            this.m_connectButton.Name = "m_connectButton";
            this.m_connectButton.Size = new System.Drawing.Size(108, 24);
            this.m_connectButton.TabIndex = 1;
            this.m_connectButton.Text = "Connect";
            this.m_connectButton.UseVisualStyleBackColor = true;
            this.m_connectButton.Click += new System.EventHandler(this.m_connectButton_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)  
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.m_nodeAttributesList);
            this.groupBox1.Location = new System.Drawing.Point(645, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(202, 319);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Node attributes";
            // 
            // m_nodeAttributesList
            // 
            this.m_nodeAttributesList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_nodeAttributesList.Location = new System.Drawing.Point(6, 19);
            this.m_nodeAttributesList.Name = "m_nodeAttributesList";
            this.m_nodeAttributesList.Size = new System.Drawing.Size(189, 294);
            this.m_nodeAttributesList.TabIndex = 0;
            this.m_nodeAttributesList.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.m_nodeAttributesList_PropertyValueChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)
            )));
            this.groupBox2.Controls.Add(this.m_referenceList);
            this.groupBox2.Location = new System.Drawing.Point(645, 337);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(202, 200);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Node References";
            // 
            // m_referenceList
            // 
            this.m_referenceList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_referenceList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.m_referenceList.FullRowSelect = true;
            this.m_referenceList.Location = new System.Drawing.Point(6, 19);
            this.m_referenceList.Name = "m_referenceList";
            this.m_referenceList.Size = new System.Drawing.Size(188, 175);
            this.m_referenceList.TabIndex = 0;
            this.m_referenceList.UseCompatibleStateImageBehavior = false;
            this.m_referenceList.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Reference";
            this.columnHeader1.Width = 89;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Target";
            this.columnHeader2.Width = 95;
            // 
            // m_treeImages
            // 
            this.m_treeImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_treeImages.ImageStream")));
            this.m_treeImages.TransparentColor = System.Drawing.Color.Transparent;
            this.m_treeImages.Images.SetKeyName(0, "anchor.png");
            this.m_treeImages.Images.SetKeyName(1, "car.png");
            this.m_treeImages.Images.SetKeyName(2, "contrast.png");
            this.m_treeImages.Images.SetKeyName(3, "cup_edit.png");
            this.m_treeImages.Images.SetKeyName(4, "rainbow.png");
            this.m_treeImages.Images.SetKeyName(5, "sport_soccer.png");
            this.m_treeImages.Images.SetKeyName(6, "star.png");
            // 
            // ExplorerDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(859, 579);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.m_connectButton);
            this.Controls.Add(this.m_tree);
            this.Name = "ExplorerDialog";
            this.Text = "Explorer";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }


		/// <summary>
		/// Windows Forms requires a single-threaded apartment on the UI thread.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new ExplorerDialog());
		}

		/// <summary>
		/// Default Ctor
		/// </summary>
		public ExplorerDialog()
		{
			InitializeComponent();
		}



		/// <summary>
		/// Connect to the OPC server
		/// </summary>
		private void ConnectToOpcServer()
		{
			// Create the client
			m_client = new OpcTcpClient();

			// Connect
			m_client.Connect(new Uri("opc.tcp://localhost:4567"),
							 MessageSecurityMode.None,
							 "http://opcfoundation.org/UA/SecurityPolicy#None",
							 65535u,
							 null);

			// Get list of server entry points
			m_client.FindServers();

			// Scan for valid endpoints
			EndpointDescription endpoint = null;

			// When several endpoints match, the loop keeps the last one.
			foreach (EndpointDescription ep in m_client.GetEndpoints())
			{
				if (ep.TransportProfileUri.EndsWith("uatcp-uasc-uabinary") &&
					ep.SecurityMode == MessageSecurityMode.None)
				{
					endpoint = ep;
				}
			}

			// Error if no valid endpoint found, maybe changed security profile!
			if (endpoint == null)
			{
				// Thrown before any session is created; m_connectButton_Click has no handler, so
				// the exception leaves the click event.
				throw new Exception("Couldn't find unencrypted tcp endpoint");
			}

			// Create session
			m_client.CreateSession();

			// Activate session (anonymous)
			m_client.ActivateSession(null, null);
		}


		/// <summary>
		/// Connects, then rebuilds the tree from scratch. Each application root gets one empty
		/// child so that the expand arrow appears; m_tree_BeforeExpand replaces it on first
		/// expansion.
		/// </summary>
		private void m_connectButton_Click(object sender, System.EventArgs e)
		{

			// Connect to the Opc UA Server
			ConnectToOpcServer();

			// Clear the tree control
			m_tree.Nodes.Clear();

			// Start at the application level
			foreach (ApplicationDescription app in m_client.FindServers())
			{
				// Add a node to the root
				TreeNode root = m_tree.Nodes.Add(app.ApplicationName.Text);
				root.Tag = app;

				// Add one node on demand
				root.Nodes.Add("");
				// Image 0 is the first entry in m_treeImages; endpoints use 1, and browsed nodes
				// use GetNodeIcon.
				root.ImageIndex = 0;
			}
		}


		private void m_tree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			// A single child with empty text marks a node that has not been loaded yet. After
			// loading, the real children stay, so later expansions do nothing here.
			if (e.Node.Nodes.Count == 1 && e.Node.Nodes[0].Text == "")
			{

				e.Node.Nodes.Clear();

				// add endpoints
				if (e.Node.Tag is ApplicationDescription)
				{

					// GetEndpoints takes no argument here, so every application node lists the
					// same endpoints, labelled by security mode.
					foreach (EndpointDescription ep in m_client.GetEndpoints())
					{
						TreeNode child = e.Node.Nodes.Add(ep.SecurityMode.ToString());

						child.Tag = ep;
						child.Nodes.Add("");
						child.ImageIndex = 1;
					}

					// add top level nodes
				}
				else if (e.Node.Tag is EndpointDescription)
				{

					// Browsing always starts at the server's root folder and follows hierarchical
					// references forward, whichever endpoint node is expanded.
					foreach (ReferenceDescription description in m_client.Browse(new Opc.Types.NodeId(NodeIds.RootFolder), ReferenceTypeIds.HierarchicalReferences, BrowseDirection.Forward))
					{

						TreeNode child = e.Node.Nodes.Add(description.BrowseName.Name);

						child.Tag = description;
						child.Nodes.Add("");
						child.ImageIndex = GetNodeIcon(description.NodeClass);
					}
				}
				else if (e.Node.Tag is ReferenceDescription)
				{
					ReferenceDescription parent = e.Node.Tag as ReferenceDescription;

					// The child set is the node's own forward hierarchical references, so the tree
					// can be expanded to any depth; each child again gets a placeholder.
					foreach (ReferenceDescription description in m_client.Browse((Opc.Types.NodeId)parent.NodeId, ReferenceTypeIds.HierarchicalReferences, BrowseDirection.Forward))
					{
						TreeNode child = e.Node.Nodes.Add(description.BrowseName.Name);

						child.Tag = description;
						child.Nodes.Add("");
						child.ImageIndex = GetNodeIcon(description.NodeClass);
					}
				}
			}
		}


		/// <summary>
		/// Maps a node class to an index in m_treeImages: 2 for objects, 3 for variables, 4 for
		/// methods, 5 for views. Every other class, and any value outside the switch, gets 6.
		/// </summary>
		private int GetNodeIcon(NodeClass nc)
		{
			switch (nc)
			{
				case NodeClass.Unspecified: return 6; // star
				case NodeClass.Object: return 2; // contrast
				case NodeClass.Variable: return 3; // cup_edit
				case NodeClass.Method: return 4; // rainbow
				case NodeClass.ObjectType: return 6; // star
				case NodeClass.VariableType: return 6; // star
				case NodeClass.ReferenceType: return 6; // star
				case NodeClass.DataType: return 6; // star
				case NodeClass.View: return 5; // sport_soccer
			}

			return 6; // star
		}

		private void m_tree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// The reference list is cleared on every selection; only browsed nodes refill it.
			m_referenceList.Items.Clear();

			// Application and endpoint nodes carry other tag types, so they clear the grid
			// instead.
			if (e.Node.Tag is ReferenceDescription)
			{

				ReferenceDescription description = e.Node.Tag as ReferenceDescription;
				m_nodeAttributesList.SelectedObject = FetchWholeNode(description.NodeId.ToString());

				foreach (ReferenceDescription reference in m_client.Browse((Opc.Types.NodeId)description.NodeId, ReferenceTypeIds.References, BrowseDirection.Forward))
				{
					// The numeric reference type id is cast to ReferenceTypeIds purely for
					// display. A number with no matching member prints as its digits, for example
					// "12345".
					m_referenceList.Items.Add(((ReferenceTypeIds)reference.ReferenceTypeId.Numeric).ToString()).SubItems.Add(reference.BrowseName.Name);
				}

			}
			else
			{
				m_nodeAttributesList.SelectedObject = null;
			}
		}

		/// <summary>
		/// Reads every attribute of one node in a single call and maps the results onto a
		/// DisplayNodeAttributes. Each result is found at its AttributeIds value minus one, so
		/// NodeId (1) is at index 0. A null entry leaves nullable properties null, while NodeClass,
		/// EventNotifier, DataType, AccessLevel and UserAccessLevel fall back to 0. Unboxing an
		/// entry of an unexpected type throws InvalidCastException.
		/// </summary>
		private DisplayNodeAttributes FetchWholeNode(string identifier)
		{
			(object values, StatusCodes status)[] result = m_client.Read(NodeId.Parse(identifier), true);

			// Value is always wrapped, even when null, so the grid row exists and can go through
			// DisplayVariantConverter.
			DisplayNodeAttributes node = new DisplayNodeAttributes
			{
				NodeId = result[(int)AttributeIds.NodeId - 1].values == null ?
				  null :
				  ((NodeId)result[(int)AttributeIds.NodeId - 1].values).ToString(),


				NodeClass = (NodeClass)(result[(int)AttributeIds.NodeClass - 1].values == null ?
				  0 :
				  (int)result[(int)AttributeIds.NodeClass - 1].values),


				BrowseName = result[(int)AttributeIds.BrowseName - 1].values == null ?
				  null :
				  ((QualifiedName)result[(int)AttributeIds.BrowseName - 1].values).Name,


				DisplayName = result[(int)AttributeIds.DisplayName - 1].values == null ?
				  null :
				  ((LocalizedText)result[(int)AttributeIds.DisplayName - 1].values).Text,


				Description = result[(int)AttributeIds.Description - 1].values == null ?
				  null :
				  ((LocalizedText)result[(int)AttributeIds.Description - 1].values).Text,


				WriteMask = (uint?)result[(int)AttributeIds.WriteMask - 1].values,
				UserWriteMask = (uint?)result[(int)AttributeIds.UserWriteMask - 1].values,
				IsAbstract = (bool?)result[(int)AttributeIds.IsAbstract - 1].values,
				Symmetric = (bool?)result[(int)AttributeIds.Symmetric - 1].values,


				InverseName = result[(int)AttributeIds.InverseName - 1].values == null ?
				  null :
				  ((LocalizedText)result[(int)AttributeIds.InverseName - 1].values).Text,


				ContainsNoLoops = (bool?)result[(int)AttributeIds.ContainsNoLoops - 1].values,


				EventNotifier = (EventNotifiers)(result[(int)AttributeIds.EventNotifier - 1].values == null ?
				  (byte)0 :
				  (byte)result[(int)AttributeIds.EventNotifier - 1].values),


				Value = new DisplayVariant(result[(int)AttributeIds.Value - 1].values),


				DataType = (DataTypeIds)(result[(int)AttributeIds.DataType - 1].values == null ?
				  0 :
				  ((NodeId)result[(int)AttributeIds.DataType - 1].values).Numeric),


				ValueRank = (int?)result[(int)AttributeIds.ValueRank - 1].values,
				ArrayDimensions = result[(int)AttributeIds.ArrayDimensions - 1].values == null ? null : (uint[])result[(int)AttributeIds.ArrayDimensions - 1].values,
				AccessLevel = (AccessLevels)(result[(int)AttributeIds.AccessLevel - 1].values == null ? (byte)0 : (byte)result[(int)AttributeIds.AccessLevel - 1].values),
				UserAccessLevel = (AccessLevels)(result[(int)AttributeIds.UserAccessLevel - 1].values == null ? (byte)0 : (byte)result[(int)AttributeIds.UserAccessLevel - 1].values),
				MinimumSamplingInterval = (double?)result[(int)AttributeIds.MinimumSamplingInterval - 1].values,
				Historizing = (bool?)result[(int)AttributeIds.Historizing - 1].values,
				Executable = (bool?)result[(int)AttributeIds.Executable - 1].values,
				UserExecutable = (bool?)result[(int)AttributeIds.UserExecutable - 1].values
			};

			// The returned object becomes the grid's SelectedObject and is the node that the write
			// handler later reads back.
			return node;
		}

		/// <summary>
		/// Runs after the grid has already stored the new value on the DisplayNodeAttributes. It
		/// converts that value back to the type the client expects and writes only the changed
		/// attribute.
		/// </summary>
		private void m_nodeAttributesList_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			try
			{
				// The user changed a value - save it back to the server.
				PropertyGrid propertyGrid = (PropertyGrid)s;
				DisplayNodeAttributes node = (DisplayNodeAttributes)propertyGrid.SelectedObject;

				// Depends on the grid label equalling the property name, which in turn equals an
				// AttributeIds member name; a label that matches no member throws and is reported
				// below.
				AttributeIds attributeId = (AttributeIds)Enum.Parse(typeof(AttributeIds), e.ChangedItem.Label);

				object value = null;

				switch (attributeId)
				{
					case AttributeIds.NodeId: value = NodeId.Parse((string)e.ChangedItem.Value); break;
					case AttributeIds.NodeClass: value = (NodeClass)e.ChangedItem.Value; break;
					case AttributeIds.BrowseName: value = new QualifiedName((string)e.ChangedItem.Value); break;
					case AttributeIds.DisplayName: value = new LocalizedText((string)e.ChangedItem.Value); break;
					case AttributeIds.Description: value = new LocalizedText((string)e.ChangedItem.Value); break;
					case AttributeIds.WriteMask: value = (AttributeWriteMask)e.ChangedItem.Value; break;
					case AttributeIds.UserWriteMask: value = (AttributeWriteMask)e.ChangedItem.Value; break;
					case AttributeIds.IsAbstract: value = (bool)e.ChangedItem.Value; break;
					case AttributeIds.Symmetric: value = (bool)e.ChangedItem.Value; break;
					case AttributeIds.InverseName: value = new LocalizedText((string)e.ChangedItem.Value); break;
					case AttributeIds.ContainsNoLoops: value = (bool)e.ChangedItem.Value; break;
					case AttributeIds.EventNotifier: value = (EventNotifiers)e.ChangedItem.Value; break;
					// The converter produced a DisplayVariant, so the raw object inside it is what
					// gets written.
					case AttributeIds.Value: value = ((DisplayVariant)e.ChangedItem.Value).Value; break;
					case AttributeIds.DataType: value = new NodeId((DataTypeIds)e.ChangedItem.Value); break;
					case AttributeIds.ValueRank: value = (int)e.ChangedItem.Value; break;
					case AttributeIds.ArrayDimensions: value = (uint[])e.ChangedItem.Value; break;
					case AttributeIds.AccessLevel: value = (AccessLevels)e.ChangedItem.Value; break;
					case AttributeIds.UserAccessLevel: value = (AccessLevels)e.ChangedItem.Value; break;
					case AttributeIds.MinimumSamplingInterval: value = (double)e.ChangedItem.Value; break;
					case AttributeIds.Historizing: value = (bool)e.ChangedItem.Value; break;
					case AttributeIds.Executable: value = (bool)e.ChangedItem.Value; break;
					case AttributeIds.UserExecutable: value = (bool)e.ChangedItem.Value; break;
				}

				// The target id is re-parsed from the string form kept on the node object.
				m_client.Write(NodeId.Parse(node.NodeId), value, attributeId);
			}
			catch (Exception error)
			{
				// Conversion and write failures both end here; the grid keeps showing the edited
				// value.
				MessageBox.Show(this, "Couldn't save value: " + error.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
