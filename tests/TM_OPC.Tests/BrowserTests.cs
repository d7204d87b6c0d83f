/*
 * Tests the stand-alone browser by calling TM_OPCForm's private static Main through reflection,
 * then checking its "tvServers" tree while the window is open. Each test gets a fresh temp folder
 * holding two server files, and OPC_SERVERS points the stub toolkit at that folder. Dispose
 * deletes the folder again. Because the environment variable belongs to the whole process, the
 * tests depend on the assembly-wide serial run set in Windows.cs.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Calrito.OPCToolbox;
using Calrito.OPCToolbox.Client;
using Xunit;
using static TM_OPC.Tests.Windows;

namespace TM_OPC.Tests
{
    /// <summary>
    /// The stand-alone browser, started through its own Main.
    /// </summary>
    public class BrowserTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own empty folder and
        /// never sees files from another test.
        /// </summary>
        private readonly string m_servers = Path.Combine(Path.GetTempPath(), "opcservers-" + Guid.NewGuid().ToString("N"));

        public BrowserTests()
        {
            Directory.CreateDirectory(m_servers);
            // Alpha yields the branches "Area" and "Area.Sub" and the leaves "Deep", "Leaf" and
            // "Item". The two "@" lines have an empty item ID, so they become properties of the
            // server root. The tests below expect only the one with ID 100 to appear.
            File.WriteAllLines(Path.Combine(m_servers, "Test.Alpha.txt"),
                new[] { "Area.Sub.Deep", "Area.Leaf", "Item", " @100 Shown", " @99 Hidden" });
            File.WriteAllLines(Path.Combine(m_servers, "Test.Beta.txt"), new[] { "Other" });
            // This must be set before RunMain. ServerFolder reads the variable on every access.
            Environment.SetEnvironmentVariable("OPC_SERVERS", m_servers);
        }

        public void Dispose()
        {
            Directory.Delete(m_servers, true);
        }

        private static void RunMain(Action<TM_OPCForm> act)
        {
            // Main is non-public and takes no parameters, so it is found with NonPublic and called
            // with null arguments.
            MethodInfo main = typeof(TM_OPCForm).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            Run<TM_OPCForm>(() => main.Invoke(null, null), act);
        }

        [Fact]
        public void MainOpensRootsWithDomainAndTerminatesOnClose()
        {
            RunMain(form =>
            {
                TreeView servers = Tree(form, "tvServers");
                Assert.Equal("OPCEnumerate", form.Text);
                Assert.Equal(new[] { "Local", "Remote" }, new[] { servers.Nodes[0].Text, servers.Nodes[1].Text });
                Assert.Equal(new[] { "WORKGROUP" }, Texts(servers.Nodes[1]));
            });
            // After the window closes, the toolkit is expected to be stopped. Browsing fails while
            // Toolkit.Initialized is false.
            ServerBrowserData[] data;
            Assert.True(ResultCode.FAILED(new ServerBrowser("localhost").Browse(EnumOPCSpecification.DA30,
                EnumServerBrowserData.ALL, out data, new ExecutionOptions())));
        }

        [Fact]
        public void LocalServersConnectAndBrowseFoldersItemsAndProperties()
        {
            RunMain(form =>
            {
                TreeNode local = Expand(Tree(form, "tvServers").Nodes[0]);
                // The stub browser sorts ProgIds ordinally, so "Test.Alpha" comes before
                // "Test.Beta".
                Assert.Equal(new[] { "Test.Alpha", "Test.Beta" }, Texts(local));

                TreeNode alpha = Expand(Child(local, "Test.Alpha"));
                // The expected order is the branch, then the leaf, then the root property: a
                // folder, an item, then a property.
                Assert.Equal(new[] { "Area", "Item", "Shown" }, Texts(alpha));
                TreeNode area = Child(alpha, "Area");
                Assert.Equal(new[] { "Sub", "Leaf" }, Texts(area));
                Expand(area);
                Assert.Equal(new[] { "Deep" }, Texts(Child(area, "Sub")));

                Assert.Equal(new[] { "Other" }, Texts(Expand(Child(local, "Test.Beta"))));
                // Collapsing and expanding the server list again must rebuild it without
                // duplicates. Alpha then shows the same three children once more.
                local.Collapse();
                Expand(local);
                Assert.Equal(new[] { "Area", "Item", "Shown" }, Texts(Expand(Child(local, "Test.Alpha"))));
            });
        }

        [Fact]
        public void RemoteWorkstationListsAndBrowsesThisMachinesServers()
        {
            RunMain(form =>
            {
                TreeNode domain = Expand(Child(Tree(form, "tvServers").Nodes[1], "WORKGROUP"));
                // The host node's text is the machine name in lower case. IsLocalHost compares it
                // case-insensitively, so connecting still works.
                TreeNode host = Expand(Child(domain, Environment.MachineName.ToLower()));
                Assert.Equal(new[] { "Test.Alpha", "Test.Beta" }, Texts(host));
                Assert.Equal(new[] { "Area", "Item", "Shown" }, Texts(Expand(Child(host, "Test.Alpha"))));
            });
        }

        [Fact]
        public void MissingServerFileOrUnknownHostLeavesNodesUnbrowsed()
        {
            RunMain(form =>
            {
                TreeNode local = Expand(Tree(form, "tvServers").Nodes[0]);
                // The file is deleted after Beta is listed, so Connect fails at File.Exists. Beta
                // then keeps its single empty placeholder child unbrowsed.
                File.Delete(Path.Combine(m_servers, "Test.Beta.txt"));
                Assert.Equal(new[] { "" }, Texts(Expand(Child(local, "Test.Beta"))));

                TreeNode domain = Expand(Child(Tree(form, "tvServers").Nodes[1], "WORKGROUP"));
                // The hand-made host gets the same empty placeholder that listed nodes carry.
                // "otherhost" is not local, so ServerBrowser.Browse fails, and the expanded node
                // is expected to end up with no children at all.
                TreeNode unknown = new TreeNode("otherhost", 0, 0);
                domain.Nodes.Add(unknown);
                unknown.Nodes.Add(new TreeNode("", 1, 1));
                Assert.Empty(Texts(Expand(unknown)));
            });
        }
    }
}
