/*
 * A Windows Forms browser lets a user walk from the local machine, or from network domains and
 * their workstations, down to OPC servers and their address space. It also shows a tree of
 * configured client, group and value nodes with their details. Main initializes the OPC client
 * through TM_OPCOutProc and runs the form, and on load CreateMainTree builds the Local and Remote
 * roots. Tree nodes are filled lazily: each expandable node first gets an empty placeholder child,
 * and tvServers_BeforeExpand picks a fill method from the node's depth and the text of its
 * ancestors. Expanding a server node reconnects the one shared client to that server's URL and
 * replaces the shared session and execution options that later browsing uses.
 */
using System;
using IPETRONIK.IPEmotion.Acquisition.MalApi;
using IPETRONIK.Shared.Types;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using Mal = IPETRONIK.IPEmotion.Acquisition.MalApi;
using System.Runtime.InteropServices;
using Calrito.OPCToolbox;
using Calrito.OPCToolbox.Client;
namespace TM_OPC
{
    public class TM_OPCForm : System.Windows.Forms.Form
    {
		#region Declarations

		/// <summary>
		/// Win32 status codes compared with the NetServerEnum return value; ERROR_MORE_DATA still
		/// comes with a usable partial buffer.
		/// </summary>
		private const uint ERROR_SUCCESS	= 0;
		private const uint ERROR_MORE_DATA	= 234;

		/// <summary>
		/// Lists computers or domains known to the network browser; at level 101 the returned
		/// buffer is an array of SERVER_INFO_101 records that must be released with
		/// NetApiBufferFree.
		/// </summary>
		[DllImport("netapi32.dll")]
        static extern int NetServerEnum(
            [MarshalAs(UnmanagedType.LPWStr)]string servername,     // var
            int level,      // to 101
            out IntPtr bufptr,   // to SERVER_INFO_101*
            int prefmaxlen,     // -1
            ref int entriesread,    // from API
            ref int totalentries,   // from API
            SV_101_TYPES servertype,    // user value
            [MarshalAs(UnmanagedType.LPWStr)]string domain,     // var
            ref int resume_handle   // to 0
            );
        [DllImport("netapi32.dll")]
        static extern int NetApiBufferFree(
            IntPtr buffer       // from NetServerEnum
            );

        /// <summary>
        /// Values the native sv101_platform_id field can hold.
        /// </summary>
        private enum PLATFORM_ID : int
		{
            PLATFORM_ID_DOS = 300,
            PLATFORM_ID_OS2 = 400,
            PLATFORM_ID_NT  = 500,
            PLATFORM_ID_OSF = 600,
            PLATFORM_ID_VMS = 700
		}

        /// <summary>
        /// Bit flags for the servertype filter of NetServerEnum; in this form SV_TYPE_WORKSTATION
        /// lists the computers of a domain and SV_TYPE_DOMAIN_ENUM lists the domains themselves.
        /// </summary>
        private enum SV_101_TYPES : uint
		{
            SV_TYPE_WORKSTATION             = 0x00000001,
            SV_TYPE_SERVER                  = 0x00000002,
            SV_TYPE_SQLSERVER               = 0x00000004,
            SV_TYPE_DOMAIN_CTRL             = 0x00000008,
            SV_TYPE_DOMAIN_BAKCTRL          = 0x00000010,
            SV_TYPE_TIME_SOURCE             = 0x00000020,
            SV_TYPE_AFP                     = 0x00000040,
            SV_TYPE_NOVELL                  = 0x00000080,
            SV_TYPE_DOMAIN_MEMBER           = 0x00000100,
            SV_TYPE_PRINTQ_SERVER           = 0x00000200,
            SV_TYPE_DIALIN_SERVER           = 0x00000400,
            SV_TYPE_XENIX_SERVER            = 0x00000800,
            SV_TYPE_SERVER_UNIX             = SV_TYPE_XENIX_SERVER,
            SV_TYPE_NT                      = 0x00001000,
            SV_TYPE_WFW                     = 0x00002000,
            SV_TYPE_SERVER_MFPN             = 0x00004000,
            SV_TYPE_SERVER_NT               = 0x00008000,
            SV_TYPE_POTENTIAL_BROWSER       = 0x00010000,
            SV_TYPE_BACKUP_BROWSER          = 0x00020000,
            SV_TYPE_MASTER_BROWSER          = 0x00040000,
            SV_TYPE_DOMAIN_MASTER           = 0x00080000,
            SV_TYPE_SERVER_OSF              = 0x00100000,
            SV_TYPE_SERVER_VMS              = 0x00200000,
            SV_TYPE_WINDOWS                 = 0x00400000,
            SV_TYPE_DFS                     = 0x00800000,
            SV_TYPE_CLUSTER_NT              = 0x01000000,
            SV_TYPE_TERMINALSERVER          = 0x02000000,
            SV_TYPE_CLUSTER_VS_NT           = 0x04000000,
            SV_TYPE_DCE                     = 0x10000000,        //Distributed Computing Environment (DCE)
            SV_TYPE_ALTERNATE_XPORT         = 0x20000000,        //Return list for alternate transport
            SV_TYPE_LOCAL_LIST_ONLY         = 0x40000000,        //Return local list only
            SV_TYPE_DOMAIN_ENUM             = 0x80000000,
            SV_TYPE_ALL                     = 0xFFFFFFFF
		}

        /// <summary>
        /// Sequential layout mirrors the native record, so Marshal.PtrToStructure can read it and
        /// Marshal.SizeOf gives the stride between array entries. The LPWStr fields become managed
        /// strings during that read, so they stay usable after the native buffer is freed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
            private struct SERVER_INFO_101 {
            // From lmserver.h
            [MarshalAs(UnmanagedType.U4)]
            public uint sv101_platform_id;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string sv101_name;
            [MarshalAs(UnmanagedType.U4)]
            public uint sv101_version_major;
            [MarshalAs(UnmanagedType.U4)]
            public uint sv101_version_minor;
            [MarshalAs(UnmanagedType.U4)]
            public uint sv101_type;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string sv101_comment;
        };
		/// <summary>
		/// Supplies the OPC client through its OpcClient property; set once by the constructor.
		/// </summary>
		private TM_OPCOutProc				m_outProc           = null;
		/// <summary>
		/// The single client connection; CreateServerTree terminates and reinitializes it for each
		/// server node that is expanded.
		/// </summary>
		private TM_OPCClient				m_opcClient         = null;
        /// <summary>
        /// Starts as a fresh instance so host browsing works before any server is connected;
        /// afterwards it is replaced with the options of the currently connected client.
        /// </summary>
        private ExecutionOptions			m_executionOptions  =new ExecutionOptions();
		/// <summary>
		/// Shared property-read options; WhatPropertyData is reset to NONE before each use.
		/// </summary>
		private DaGetPropertiesOptions		m_propertyGetOptions=new DaGetPropertiesOptions();
		/// <summary>
		/// Session of the server last connected by CreateServerTree; handed to the root
		/// address-space element there.
		/// </summary>
		private TMOPCDASession				m_session           = null;
        private System.ComponentModel.IContainer components;
        private TreeView tvServers;
		private System.Windows.Forms.TreeView tvSystems;
		private System.Windows.Forms.TreeView tvValues;
		private System.Windows.Forms.TextBox textInfo;
		private System.Windows.Forms.ImageList imageList1;
		#endregion
		public TM_OPCForm( TM_OPCOutProc anOutProc )
		{
            // Required for Designer support
			InitializeComponent();

			try
			{
				// Any exception here, such as from a null anOutProc, is shown in a message box,
				// and the form still opens with m_opcClient left null.
				m_outProc = anOutProc;
				m_opcClient = m_outProc.OpcClient;
			}
			catch (Exception error)
			{
				MessageBox.Show(error.ToString());
			}
		}

        // NetServerEnum Function
        // Syntax:
        // NET_API_STATUS WINAPI NetServerEnum(
        //      LPCWSTR servername,     // var
        //      DWORD level,            // to 101
        //      LPBYTE *bufptr,         // to SERVER_INFO_101*
        //      DWORD prefmaxlen,       // -1
        //      LPDWORD entriesread,    // from API
        //      LPDWORD totalentries,   // from API
        //      DWORD servertype,       // user value
        //      LPCWSTR domain,         // var
        //      LPDWORD resume_handle   // to 0
        // );

        // NetApiBufferFree Function
        // Syntax:
        // NET_API_STATUS WINAPI NetApiBufferFree(
        //      LPVOID Buffer           // from NetServerEnum
        // );

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose, not on the finalizer
			// path.
			if ( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TM_OPCForm));
			this.tvServers = new TreeView();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.tvSystems = new TreeView();
			this.tvValues = new System.Windows.Forms.TreeView();
			this.textInfo = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// tvServers
			// 
			this.tvServers.ImageIndex = 0;
			this.tvServers.ImageList = this.imageList1;
			this.tvServers.Location = new System.Drawing.Point(12, 16);
			this.tvServers.Name = "tvServers";
			this.tvServers.SelectedImageIndex = 0;
			this.tvServers.Size = new System.Drawing.Size(283, 202);
			this.tvServers.TabIndex = 0;
			this.tvServers.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvServers_BeforeExpand);
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "");
			this.imageList1.Images.SetKeyName(1, "");
			this.imageList1.Images.SetKeyName(2, "");
			this.imageList1.Images.SetKeyName(3, "");
			this.imageList1.Images.SetKeyName(4, "");
			this.imageList1.Images.SetKeyName(5, "");
			this.imageList1.Images.SetKeyName(6, "");
			this.imageList1.Images.SetKeyName(7, "");
			// 
			// tvSystems
			// 
			this.tvSystems.ImageIndex = 0;
			this.tvSystems.ImageList = this.imageList1;
			this.tvSystems.Location = new System.Drawing.Point(473, 16);
			this.tvSystems.Name = "tvSystems";
			this.tvSystems.SelectedImageIndex = 0;
			this.tvSystems.Size = new System.Drawing.Size(323, 202);
			this.tvSystems.TabIndex = 3;
			this.tvSystems.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvSystems_AfterSelect);
			// 
			// tvValues
			// 
			this.tvValues.ImageIndex = 0;
			this.tvValues.ImageList = this.imageList1;
			this.tvValues.Location = new System.Drawing.Point(12, 224);
			this.tvValues.Name = "tvValues";
			this.tvValues.SelectedImageIndex = 0;
			this.tvValues.Size = new System.Drawing.Size(352, 80);
			this.tvValues.TabIndex = 4;
			// 
			// textInfo
			// 
			this.textInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.textInfo.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.textInfo.Location = new System.Drawing.Point(0, 374);
			this.textInfo.Multiline = true;
			this.textInfo.Name = "textInfo";
			this.textInfo.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textInfo.Size = new System.Drawing.Size(872, 136);
			this.textInfo.TabIndex = 5;
			// 
			// TM_OPCForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(872, 510);
			this.Controls.Add(this.textInfo);
			this.Controls.Add(this.tvValues);
			this.Controls.Add(this.tvSystems);
			this.Controls.Add(this.tvServers);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "TM_OPCForm";
			this.Text = "OPCEnumerate";
			this.Load += new System.EventHandler(this.OpcForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region EventHandler
		/// <summary>
		/// Main-EventHandler
		/// </summary>
		private static void Main()
		{
			TM_OPCOutProc proc = new TM_OPCOutProc();
			try
			{
				proc.CreateOpcClient();
				TM_OPCClient client = proc.OpcClient;
				// The client must initialize successfully before the form opens; if it fails, the
				// program ends without showing a window.
				if(ResultCode.FAILED(client.Initialize()))
				{
					client=null;
					return;
				}
				// Application.Run blocks until the form closes, so Terminate runs only after the
				// user has finished browsing.
				Application.Run(new TM_OPCForm( proc ));
				client.Terminate();
				client=null;
			}
			catch(Exception error)
			{
				MessageBox.Show(error.ToString());
			}

		}

		/// <summary>
		/// Load-EventHandler,  called on initialisation of form
		/// </summary>
		private void OpcForm_Load(object sender, System.EventArgs e)
		{
			// Load fires before the form is first shown, so the window appears only after the
			// domain enumeration in CreateMainTree has returned.
			CreateMainTree();
		}

		/// <summary>
		/// BeforeExpand-EventHandler,  called on known node expand
		/// </summary>
		private void tvServers_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			// The tests below are not exclusive and look only at the node's position. Local lists
			// local servers, and a child of Local is a server to connect. A child of Remote is a
			// domain to enumerate, and a grandchild of Remote is a workstation whose servers are
			// listed. Deeper nodes are address-space entries. Apart from domain nodes, every
			// expand browses again.
			tvServers.Cursor = Cursors.WaitCursor;

			// branches local host
			if (e.Node.Text.Equals("Local"))

			{
				// Fills Local with the OPC servers found on this machine; each one gets its URL in
				// Tag and a placeholder child.
				CreateBrowseTree("localhost",EnumOPCSpecification.DA30,e.Node);
			}

			if(e.Node.Parent != null)
			{
				if(e.Node.Parent.Text.Equals("Local"))

				{
					// A server directly under Local: connect to its URL and show its top-level
					// address space.
					CreateServerTree(e.Node);
				}
			}
			
			if(e.Node.Parent != null)
			{
				// branches enum remote ServerTypes
				if(e.Node.Parent.Text.Equals("Remote"))
				{
					// branches the particular ServerTypes
					// branches remote hosts
					if(e.Node.Nodes[0].ImageIndex == 1)
					{
						// Here only the placeholder added by CreateMainTree carries image 1. Once
						// workstations with image 0 replace it, the test fails, so a domain is
						// enumerated only on its first expand.
						e.Node.Nodes.Clear();
						// The lowercased domain node text serves as the domain filter, so the
						// result holds that domain's computers.
						ArrayList serverList = GetServerList(
							SV_101_TYPES.SV_TYPE_WORKSTATION,
							e.Node.Text.ToLower());

						for(int i = 0; i < serverList.Count; i++)
						{
							TreeNode node = new TreeNode(((SERVER_INFO_101)serverList[i]).sv101_name.ToLower(),0, 0);
							e.Node.Nodes.Add(node);
							// Placeholder with image 1 makes the workstation expandable; its
							// expand is handled by the grandparent-is-Remote test below.
							node.Nodes.Add(new TreeNode("",1,1));
						}
					}
				}

				if(e.Node.Parent.Parent != null)
				{
					// branches local host
					if(e.Node.Parent.Parent.Text.Trim().Equals("Local"))

					{
						// A branch or leaf directly under a local server: browse one more level
						// below each of its children.
						CreateServerTreeBranches(e.Node);
					}

					// branches remote hosts
					if(e.Node.Parent.Parent.Text.Trim().Equals("Remote"))

					{
						// A workstation under a domain: list its OPC servers, using the
						// workstation name as host name.
						CreateBrowseTree(e.Node.Text.ToLower(),EnumOPCSpecification.DA30,e.Node);
					}

					if(e.Node.Parent.Parent.Parent != null)
					{
						// Remote > domain > host > server triggers CreateServerTree, while Local >
						// server > folder > subfolder triggers CreateServerTreeBranches. Deeper
						// remote nodes also take the else branch because their great-grandparent
						// is no longer Remote.
						if(e.Node.Parent.Parent.Parent.Text.Trim().Equals("Remote"))
							CreateServerTree(e.Node);
						else
							CreateServerTreeBranches(e.Node);
					
					}
				}
			}
			tvServers.Cursor = Cursors.Default;
		}

		/// <summary>
		/// AfterSelect-EventHandler,  called on tree-node selection
		/// </summary>
		private void tvSystems_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// Each node built by CreateSystemTree holds its IMalNode in Tag. TypeName picks the
			// detail writer, and any other type leaves the info box unchanged.
			IMalNode malNode = (Mal.IMalNode)e.Node.Tag;
			if (malNode.TypeName == "TM OPC Client")
			{
				textInfo.Clear();
				AddClientDataToInfoBox(malNode);
			}
			else if (malNode.TypeName == "TM OPC Group")
			{
				textInfo.Clear();
				AddGroupDataToInfoBox(malNode);
			}
			else if (malNode.TypeName == "TM OPC Value")
			{
				textInfo.Clear();
				AddValueDataToInfoBox(malNode);
			}
		}
		#endregion

		#region Message Handling

		/// <summary>
		/// Add client data to info box for client selection
		/// </summary>
		private void AddClientDataToInfoBox(IMalNode lNode)
		{
			// An exception, for example from a missing parameter, stops the output at that point
			// and is shown in a message box.
			try
			{
				textInfo.AppendText("Server Name    : " + lNode.GetParameter("opcServerName").ToString() + Environment.NewLine);
				object o = lNode.GetParameter("ipAddress");
				string sIpAddress = "IP Address     : ";
				// An ipAddress parameter whose text is "0" is shown as localhost; any other value
				// is printed as it is.
				if(o.ToString() == "0") sIpAddress += "localhost";
					else sIpAddress += o.ToString();
				textInfo.AppendText(sIpAddress + Environment.NewLine);
			}
			catch (Exception error)
			{
				MessageBox.Show(error.ToString());
			}
		}

		/// <summary>
		/// Add group data to info box for group selection
		/// </summary>
		private void AddGroupDataToInfoBox(IMalNode lNode)
		{
			try
			{
				// Group output starts with its parent client's lines, so selecting a group shows
				// server name and address before the group name.
				AddClientDataToInfoBox(lNode.ParentMalNode);
				textInfo.AppendText("---------------------------------------------" + Environment.NewLine);
				textInfo.AppendText("Group          : " + lNode.Name + Environment.NewLine);
			}
			catch (Exception error)
			{
				MessageBox.Show(error.ToString());
			}
		}

		/// <summary>
		/// Add value data to info box for value selection
		/// </summary>
		private void AddValueDataToInfoBox(IMalNode lNode)
		{
			try
			{
				// The group writer catches its own errors, so a failure in the client or group
				// part shows a message box and the value lines still follow. For a value the box
				// reads Server Name, IP Address, dashes, Group, dashes, Value, Data Type and Data
				// Direction.
				AddGroupDataToInfoBox(lNode.ParentMalNode);
				textInfo.AppendText("---------------------------------------------" + Environment.NewLine);
				textInfo.AppendText("Value          : " + lNode.Name + Environment.NewLine);
				// The value node must also be an IMalChannel to report type and direction;
				// otherwise the cast throws after the value name has been written.
				Mal.IMalChannel malChannel = (Mal.IMalChannel)lNode;
				textInfo.AppendText("Data Type      : ");
				switch(malChannel.DataType)
				{
					case DataType.BIT:
						textInfo.AppendText("BIT");
						break;
					case DataType.UINT8:
						textInfo.AppendText("8-Bit integer unsigned");
						break;
					case DataType.INT8:
						textInfo.AppendText("8-Bit integer signed");
						break;
					case DataType.UINT16:
						textInfo.AppendText("16-Bit integer unsigned");
						break;
					case DataType.INT16:
						textInfo.AppendText("16-Bit integer signed");
						break;
					case DataType.UINT32:
						textInfo.AppendText("32-Bit integer unsigned");
						break;
					case DataType.INT32:
						textInfo.AppendText("32-Bit integer signed");
						break;
					case DataType.FLOAT32:
						textInfo.AppendText("32-Bit floating point");
						break;
					case DataType.FLOAT64:
						textInfo.AppendText("64-Bit floating point");
						break;
					case DataType.STRING:
						textInfo.AppendText("Text channel");
						break;
					// Any data type not listed above is reported as "Not supported".
					default:
						textInfo.AppendText("Not supported");
						break;
				}
				textInfo.AppendText(Environment.NewLine);
				textInfo.AppendText("Data Direction : ");
				switch(malChannel.DataDirection)
				{
					case DataDirection.INPUT:
						textInfo.AppendText("Input");
						break;
					case DataDirection.OUTPUT:
						textInfo.AppendText("Output");
						break;
					case DataDirection.INPUT_OUTPUT:
						textInfo.AppendText("Input/Output");
						break;
					default:
						textInfo.AppendText("Undefined");
						break;
				}
				textInfo.AppendText(Environment.NewLine);
			}
			catch (Exception error)
			{
				MessageBox.Show(error.ToString());
			}
		}

		/// <summary>
		/// Get the list of network servers of the given server type in a domain
		/// </summary>
		private static ArrayList GetServerList(SV_101_TYPES ServerType, string domain)
		{
			// A resume handle of 0 starts the enumeration at the beginning; the API updates it
			// between passes.
			int entriesRead = 0, totalEntries = 0, resumeHandle = 0;
			ArrayList serverInfo = new ArrayList();

			// Each pass asks for the rest of the list (prefmaxlen -1) from the resume handle. The loop
			// repeats only while fewer entries were read than exist and at least one was read.
			do 
			{
				// Assume local computer
				IntPtr pBuf;
				// Level 101 selects SERVER_INFO_101 records, and a null domain means the primary
				// domain.
				int retval = NetServerEnum(
							null,
							101,
							out pBuf,
							-1,
							ref entriesRead,
							ref totalEntries,
							ServerType,
							domain,
							ref resumeHandle);
				// Entries are also read on ERROR_MORE_DATA, which returns a partial list.
				if (retval == ERROR_SUCCESS || retval == ERROR_MORE_DATA || entriesRead > 0)
				{
					// Loop through the entries.

					long iptr = pBuf.ToInt64();
					for (int i = 0 ; i < entriesRead ; i++)
					{
						// Records lie back to back in the buffer; with entriesRead 3 they are read
						// at pBuf, pBuf plus one record size, and pBuf plus two record sizes.
						SERVER_INFO_101 si = (SERVER_INFO_101) Marshal.PtrToStructure(new IntPtr(iptr),typeof(SERVER_INFO_101));
						iptr += Marshal.SizeOf(si);
						serverInfo.Add(si);
					}
				}
				// Finish 
				NetApiBufferFree(pBuf);
			} while(entriesRead < totalEntries && entriesRead != 0);

			// Elements are boxed SERVER_INFO_101 values that callers cast back to read sv101_name.
			return serverInfo;
		}

		/// <summary>
		/// Create a new node and subnodes of server type for remote workstation
		/// </summary>
		private void CreateServerTreeBranches(TreeNode i_oNode)
		{
            // Browses one level ahead below each child of i_oNode, so each child shows an expand
            // marker when it has content. Each child's old children are removed first, and
            // children whose Tag is not an address-space element, such as property nodes, end up
            // empty. An exception stops the loop, and children handled before it keep their new
            // content.
            try
            {
                foreach (TreeNode node in i_oNode.Nodes)
                {
                    m_propertyGetOptions.WhatPropertyData = EnumPropertyData.NONE;
                    DaAddressSpaceElement[] asElements = null;
                    node.Nodes.Clear();
                    if (node.Tag is DaAddressSpaceElement)
                    {
                        DaAddressSpaceElement element = node.Tag as DaAddressSpaceElement;
                        DaAddressSpaceElementBrowseOptions browseOptions = new DaAddressSpaceElementBrowseOptions();
                        // add Folders
                        browseOptions.ElementTypeFilter = EnumAddressSpaceElementType.BRANCH;
                        // Branches are browsed and added before leaves, so folders appear above
                        // items.
                        if (ResultCode.SUCCEEDED(element.Browse(browseOptions, ref asElements, m_executionOptions)))
                        {
                            if (asElements != null)
                            {
                                for (int i = 0; i < asElements.Length; i++)
                                {
                                    TreeNode treenode = new TreeNode(asElements[i].Name, 4, 4);
                                    treenode.Tag = asElements[i];
                                    node.Nodes.Add(treenode);
                                }
                            }
                        }
                        asElements = null;
                        // add ItemIDs
                        browseOptions.ElementTypeFilter = EnumAddressSpaceElementType.LEAF;
                        if (ResultCode.SUCCEEDED(element.Browse(browseOptions, ref asElements, m_executionOptions)))
                        {
                            if (asElements != null)
                            {
                                for (int i = 0; i < asElements.Length; i++)
                                {
                                    TreeNode treenode = new TreeNode(asElements[i].Name, 7, 7);
                                    treenode.Tag = asElements[i];
                                    node.Nodes.Add(treenode);
                                }
                            }
                        }
                    }
                    // Collapse keeps the freshly filled child closed, so only the node being
                    // expanded opens.
                    node.Collapse();
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.ToString());
            }
        }

		/// <summary>
		/// create a new node tree with OPC-ClientNode 
		/// </summary>
		public void CreateSystemTree(CTMOPCClientConfiguration i_Configuration )
		{
            //PrivateProfile Root-Knoten (TM Profile);
            List<IMalNode> profileNodes = i_Configuration.MalNode.ChildMalNodeList;
            // Builds three levels: each child of the configuration root becomes a client node
            // named by its opcServerName parameter, its children become groups, and their children
            // become values. Each node keeps its IMalNode in Tag for tvSystems_AfterSelect.
            // tvSystems is not cleared first, so each call appends more client nodes.
            List<IMalNode> clientNodes = null;
            List<IMalNode> groupNodes = null;
           
            for (int i = 0; i < profileNodes.Count; i++)
            {
                 //OPC Client Nodes
                TreeNode clientNode = new TreeNode(profileNodes[i].GetParameter("opcServerName").ToString(), 5, 5);
                clientNode.Tag = profileNodes[i];
                tvSystems.Nodes.Add(clientNode);
                clientNodes = profileNodes[i].ChildMalNodeList;
                for (int j = 0; j < clientNodes.Count; j++)
                {
                    // OPC Group Nodes
                    TreeNode groupNode = new TreeNode(clientNodes[j].Name, 5, 5);
                    groupNode.Tag = clientNodes[j];
                    clientNode.Nodes.Add(groupNode);
                    groupNodes = clientNodes[j].ChildMalNodeList;
                    for (int k = 0; k < groupNodes.Count; k++)
                    {
                         //OPC Value Node
                        TreeNode valueNode = new TreeNode(groupNodes[k].Name, 7, 7);
                        valueNode.Tag = groupNodes[k];
                        groupNode.Nodes.Add(valueNode);
                    }
                }
            }
		}

		/// <summary>
		/// create a new node tree with Root and Localhost
		/// </summary>
		private void CreateMainTree()
		{
			// Local Host
			TreeNode nodeLocal = new TreeNode ("Local",1,1);
			// The empty child with image 1 only makes Local expandable; the first expand replaces
			// it with the local server list.
			tvServers.Nodes.Add (nodeLocal);
			nodeLocal.Nodes.Add (new TreeNode ("",1,1));
            // remote hosts
			TreeNode remote = new TreeNode ("Remote",6,6);
			tvServers.Nodes.Add (remote);
			// With SV_TYPE_DOMAIN_ENUM, NetServerEnum returns domain names, so each entry becomes
			// a domain node under Remote.
			ArrayList servers =GetServerList(SV_101_TYPES.SV_TYPE_DOMAIN_ENUM, null);
			for(int i = 0; i < servers.Count; i++)
			{
				TreeNode node = new TreeNode (((SERVER_INFO_101)servers[i]).sv101_name.ToString(),3,3);
				remote.Nodes.Add(node);
				// Image 1 on this placeholder is what tvServers_BeforeExpand checks before it
				// enumerates a domain's workstations.
				node.Nodes.Add (new TreeNode ("",1,1));
			}
		}

		/// <summary>
		/// create a new node tree with browsed OPC-Servers
		/// </summary>
		private void CreateServerTree(TreeNode i_oNode)
		{
			// The shared client is shut down and reopened for the URL that CreateBrowseTree stored
			// in the node's Tag. A nonzero result returns before the clear, so the node keeps its
			// placeholder child.
			m_opcClient.Terminate();
			if(m_opcClient.InitializeDaObjects(i_oNode.Tag.ToString()) != 0 ) return;

			// Later browsing, including CreateBrowseTree on other hosts, uses these options from
			// the newly connected client.
			m_executionOptions=m_opcClient.GetExecutionOptions();
			m_session = m_opcClient.GetSession();

			// A BRANCH element with empty names, bound to the new session, is the starting point
			// for browsing the server's top level.
			DaAddressSpaceElement addressSpaceElement=new DaAddressSpaceElement(EnumAddressSpaceElementType.BRANCH,String.Empty,
																	String.Empty,String.Empty,0,
																	null);
			addressSpaceElement.Session=m_session;
			DaAddressSpaceElement[] addressSpaceElements=null;
			DaAddressSpaceElementBrowseOptions browseOptions=new DaAddressSpaceElementBrowseOptions();

			// add Branches
			browseOptions.ElementTypeFilter=EnumAddressSpaceElementType.BRANCH;
			// The placeholder is removed only after the connection succeeded.
			i_oNode.Nodes.Clear();
			if(ResultCode.SUCCEEDED(addressSpaceElement.Browse(browseOptions,
												ref addressSpaceElements,
												m_executionOptions)))
			{
				if(addressSpaceElements!=null)
				{
					for(int i=0;i<addressSpaceElements.Length;i++)
					{
						TreeNode node=new TreeNode(addressSpaceElements[i].Name, 4, 4);
						node.Tag=addressSpaceElements[i];
						i_oNode.Nodes.Add(node);
					}
				}
			}

			// add normal Leaves
			addressSpaceElements=null;
			browseOptions.ElementTypeFilter=EnumAddressSpaceElementType.LEAF;
			if(ResultCode.SUCCEEDED(addressSpaceElement.Browse(browseOptions,
												ref addressSpaceElements,
												m_executionOptions)))
			{
				if(addressSpaceElements!=null)
				{
					for(int i=0;i<addressSpaceElements.Length;i++)
					{
						TreeNode node=new TreeNode(addressSpaceElements[i].Name, 7, 7);
						node.Tag=addressSpaceElements[i];
						i_oNode.Nodes.Add(node);
					}
				}
			}

			// add status ItemIDs
			DaProperty [] properties=null;
			m_propertyGetOptions.WhatPropertyData=EnumPropertyData.NONE;
			// Properties of the top-level element are read without values; entries whose Id is 100
			// or more are listed as nodes without a Tag, and the rest are skipped.
			if(ResultCode.SUCCEEDED(addressSpaceElement.GetDaProperties(m_propertyGetOptions,
											out properties,
											m_executionOptions)))
			{
				if(properties!=null)
				{
					for(int i=0;i<properties.Length;i++)
					{
						TreeNode node=new TreeNode(properties[i].Name,5,5);
						if(properties[i].Id >= 100)
							i_oNode.Nodes.Add(node);
					}
				}
			}
			// Fills the level below each new child so that they show expand markers.
			CreateServerTreeBranches(i_oNode);
		}

		/// <summary>
		/// create a new node tree with browsed OPC-Servers
		/// </summary>
		private void CreateBrowseTree(string hostName,EnumOPCSpecification specification,TreeNode parent)
		{
            try
            {
                // The placeholder goes before browsing, so a failed or empty browse leaves the
                // node with no children.
                parent.Nodes.Clear();
                // hostName is "localhost" or a workstation name taken from the tree.
                ServerBrowser browser = new ServerBrowser(hostName);
                ServerBrowserData[] data = null;
                // Uses whichever execution options are current, the initial ones or those of the
                // last connected server.
                if (ResultCode.SUCCEEDED(browser.Browse(specification, EnumServerBrowserData.ALL, out data, m_executionOptions)))
                {
                    for (int i = 0; i < data.Length; i++)
                    {
                        // Entries without a ProgId are skipped. Each listed server keeps its Url
                        // in Tag for CreateServerTree and gets a placeholder child so it can be
                        // expanded.
                        if (data[i].ProgId != String.Empty)
                        {
                            TreeNode node = new TreeNode(data[i].ProgId, 5, 5);
                            node.Tag = data[i].Url;
                            parent.Nodes.Add(node);
                            node.Nodes.Add(new TreeNode("", 7, 7));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.ToString());
            }
        }
		#endregion
	}
}
