// Example host: does what the data-acquisition host does for TM OPC, and no more. It builds the
// node tree of an XML configuration, attaches the plug-in's classes, and calls them in the
// host's order.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using IPETRONIK.IPEmotion.Acquisition.MalApi;
using IPETRONIK.Shared.Types;
using TM_OPC;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment, and the browse call at the end can open
        /// a window.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: Host.exe <configuration.xml> [browse]");
                return;
            }
            List<HostNode> nodes = new List<HostNode>();
            // The tree starts at the first "node" element under the root. Build adds nodes
            // depth-first, so every parent is in the list before its children.
            Build(XDocument.Load(args[0]).Root.Element("node"), null, nodes);

            CTMOPCSystem system = null;
            CTMOPCClientConfiguration configuration = null;
            List<IMalNodeExtension> extensions = new List<IMalNodeExtension>();
            List<CTMOPCValue> values = new List<CTMOPCValue>();
            foreach (HostNode node in nodes)
            {
                // The system node carries two extensions, both joined to the same HostNode. Nodes
                // of any other type, such as clients, get no extension and exist only as nodes.
                if (node.TypeName == "TM OPC System")
                {
                    system = Attach(new CTMOPCSystem(), node, extensions);
                    configuration = Attach(new CTMOPCClientConfiguration(), node, extensions);
                }
                else if (node.TypeName == "TM OPC Group") Attach(new CTMOPCGroup(), node, extensions);
                else if (node.TypeName == "TM OPC Value") values.Add(Attach(new CTMOPCValue(), node, extensions));
            }

            // InitAfterLoad runs in attach order, which is document order. The system's two
            // extensions come before any group or value that follows them.
            foreach (IMalNodeExtension extension in extensions) extension.InitAfterLoad();
            foreach (CTMOPCValue value in values)
            {
                HostNode node = (HostNode)value.MalNode;
                // The "dataType" attribute must name a DataType member, either spelling; any other
                // text, or a missing attribute, makes this line throw. The parsed type is stored
                // on the node and also passed to the value.
                node.DataType = (DataType)Enum.Parse(typeof(DataType), (string)node.GetParameter("dataType"));
                value.formatTypeNotification(node.DataType);
            }
            // This needs a "TM OPC System" node. Without one, configuration is still null here and
            // the call throws.
            configuration.PreInitHardware();

            foreach (CTMOPCValue value in values)
            {
                HostNode node = (HostNode)value.MalNode;
                // The limits and size printed here are the ones that formatTypeNotification and
                // PreInitHardware left on each value node.
                Console.WriteLine("{0} ({1}): raw {2} .. {3}, physical {4} .. {5}, size {6}", node.Name, node.GetParameter("dataType"),
                    node.BinaryMin, node.BinaryMax, node.PhysicalMin, node.PhysicalMax, node.DataSize);
            }
            // Every HostNode starts with Active set to true, so any false printed here was set by
            // the plug-in calls above.
            foreach (HostNode node in nodes)
                Console.WriteLine("{0} \"{1}\": Active = {2}", node.TypeName, node.Name, node.Active);

            // The match is against every argument, the file name included. The call also needs a
            // system node, or system is null.
            if (args.Contains("browse")) system.browseItemsNotification(null);
        }

        /// <summary>
        /// Joins the extension to its node and records it, so that InitAfterLoad reaches it later.
        /// </summary>
        private static T Attach<T>(T extension, HostNode node, List<IMalNodeExtension> extensions) where T : IMalNodeExtension
        {
            extension.MalNode = node;
            extensions.Add(extension);
            return extension;
        }

        private static void Build(XElement element, HostNode parent, List<HostNode> nodes)
        {
            // Every attribute, "type" and "name" included, is also stored as a string parameter
            // under its local name.
            HostNode node = new HostNode((string)element.Attribute("type"), (string)element.Attribute("name"), parent);
            foreach (XAttribute attribute in element.Attributes())
                node.SetParameter(attribute.Name.LocalName, attribute.Value);
            // Without a "dataDirection" attribute, DataDirection keeps its default, the first
            // member INPUT.
            if (node.GetParameter("dataDirection") != null)
                node.DataDirection = (DataDirection)Enum.Parse(typeof(DataDirection), (string)node.GetParameter("dataDirection"));
            nodes.Add(node);
            // Only child elements named "node" become nodes; other elements are skipped.
            foreach (XElement child in element.Elements("node")) Build(child, node, nodes);
        }
    }
}
