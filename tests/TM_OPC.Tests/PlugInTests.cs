/*
 * Joins the plug-in's extensions to hand-built HostNode trees and checks three things: the licence
 * check on load, the limits set for each data type, and the details the browse window shows for
 * configured nodes. Console output is captured where HostNode logs. Forms are driven through
 * Windows.Run, or found through Application.OpenForms.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using IPETRONIK.IPEmotion.Acquisition.MalApi;
using IPETRONIK.Shared.Types;
using TM_OPC.Configuration;
using Xunit;
using static TM_OPC.Tests.Windows;

namespace TM_OPC.Tests
{
    /// <summary>
    /// The plug-in's classes joined to host nodes as the host joins them.
    /// </summary>
    public class PlugInTests
    {
        [Fact]
        public void ExpiredDemoLicenceShowsMessageLogsCodeAndSwitchesClientsOff()
        {
            // Two client nodes hang under the system node. Both extensions are joined to that one
            // node, as the example host joins them.
            HostNode system = new HostNode("TM OPC System", "TM OPC", null);
            new HostNode("TM OPC Client", "A", system);
            new HostNode("TM OPC Client", "B", system);
            CTMOPCSystem opcSystem = new CTMOPCSystem { MalNode = system };
            CTMOPCClientConfiguration configuration = new CTMOPCClientConfiguration { MalNode = system };

            StringWriter log = new StringWriter();
            TextWriter console = Console.Out;
            // HostNode writes log lines to the console, so the output is captured here. The
            // finally block restores the console even if InitAfterLoad throws.
            Console.SetOut(log);
            try { opcSystem.InitAfterLoad(); }
            finally { Console.SetOut(console); }
            // InitAfterLoad returns with exactly one licence window still open. With the stub's
            // licence code of 0, the expected text is the expired-demo message.
            DemoLicenseForm notice = Application.OpenForms.OfType<DemoLicenseForm>().Single();
            string message = notice.TbMessage.Text;
            notice.Close();

            Assert.Equal(ConfigurationMessages.MsgDemoLicenseExpired, message);
            Assert.Contains("InitAfterLoadLicense Code = 0", log.ToString());
            // After the expired licence, PreInitHardware must switch every client off. Each client
            // started with Active set to true.
            configuration.PreInitHardware();
            Assert.All(system.ChildMalNodeList, client => Assert.False(client.Active));
        }

        private static HostNode Format(DataType dataType)
        {
            // The physical limits are preset to -5 and 5 so the string case can show that they are
            // left as they were.
            HostNode value = new HostNode("TM OPC Value", "V", null) { PhysicalMin = -5, PhysicalMax = 5 };
            new CTMOPCValue { MalNode = value }.formatTypeNotification(dataType);
            return value;
        }

        [Fact]
        public void DataTypeSetsRawAndPhysicalLimitsOrStringSize()
        {
            // Each numeric type sets its raw and physical limits to the full range of the type.
            // For example, U16 gives 0 to 65535, S8 gives -128 to 127, and R32 gives the float
            // range.
            foreach (var expected in new[] { Tuple.Create(DataType.U16, 0d, 65535d), Tuple.Create(DataType.S8, -128d, 127d),
                Tuple.Create(DataType.R32, (double)float.MinValue, (double)float.MaxValue) })
            {
                HostNode value = Format(expected.Item1);
                Assert.Equal(new[] { expected.Item2, expected.Item3, expected.Item2, expected.Item3 },
                    new[] { value.BinaryMin, value.BinaryMax, value.PhysicalMin, value.PhysicalMax });
                Assert.False(value.UseNoValueValueAsDefaultValue);
            }
            HostNode text = Format(DataType.String);
            // A string keeps the preset physical limits, gets a size of 200, and is the only case
            // shown with UseNoValueValueAsDefaultValue set to true.
            Assert.Equal(new[] { -5d, 5d, 200d }, new[] { text.PhysicalMin, text.PhysicalMax, text.DataSize });
            Assert.True(text.UseNoValueValueAsDefaultValue);
        }

        [Fact]
        public void BrowseItemsShowsConfiguredNodesAndTheirDetails()
        {
            HostNode system = new HostNode("TM OPC System", "TM OPC", null);
            HostNode client = new HostNode("TM OPC Client", "C", system);
            client.SetParameter("opcServerName", "Srv.A");
            // An IP address of "0" is expected to be shown as "localhost".
            client.SetParameter("ipAddress", "0");
            HostNode group = new HostNode("TM OPC Group", "G1", client);
            HostNode value = new HostNode("TM OPC Value", "V1", group) { DataType = DataType.R32, DataDirection = DataDirection.INPUT_OUTPUT };
            // The configuration is only constructed, never kept, and the CTMOPCSystem below has no
            // MalNode. The browse window still lists these nodes, so it relies on the plug-in's
            // shared static state.
            new CTMOPCClientConfiguration { MalNode = system };

            string[] details = new string[3];
            Run<TM_OPCForm>(() => new CTMOPCSystem().browseItemsNotification(null), form =>
            {
                TreeView systems = Tree(form, "tvSystems");
                // Only the client appears at the top level; the system node itself is not shown.
                TreeNode clientNode = systems.Nodes.Cast<TreeNode>().Single();
                TreeNode groupNode = Child(clientNode, "G1");
                Assert.Equal("Srv.A", clientNode.Text);
                TreeNode[] selected = { clientNode, groupNode, Child(groupNode, "V1") };
                for (int i = 0; i < selected.Length; i++)
                {
                    // Each selection replaces the "textInfo" text. It is read inside the act
                    // because the window closes right afterwards.
                    systems.SelectedNode = selected[i];
                    details[i] = form.Controls["textInfo"].Text;
                }
            });

            // The details build on each other. A group repeats its client's lines, then adds a
            // dashed line and its own name. A value adds another dashed line plus its name, type
            // and direction.
            string clientLines = "Server Name    : Srv.A" + Environment.NewLine + "IP Address     : localhost" + Environment.NewLine;
            string line = "---------------------------------------------" + Environment.NewLine;
            string groupLines = clientLines + line + "Group          : G1" + Environment.NewLine;
            Assert.Equal(new[] { clientLines, groupLines, groupLines + line + "Value          : V1" + Environment.NewLine
                + "Data Type      : 32-Bit floating point" + Environment.NewLine + "Data Direction : Input/Output" + Environment.NewLine },
                details);
        }
    }
}
