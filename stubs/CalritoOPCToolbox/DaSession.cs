// Stand-in for the toolbox's OPC DA session and address space. A server file holds one item ID a
// line, with dots between levels ("Plant.Line1.Temperature" makes the branches "Plant" and
// "Plant.Line1" and the leaf "Temperature"); a line "<itemId> @<id> <name>" gives that element a
// property, an empty item ID standing for the server's root.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Calrito.OPCToolbox.Client
{
    public class DaSession
    {
        private readonly string m_url;
        private readonly List<DaAddressSpaceElement> m_elements = new List<DaAddressSpaceElement>();
        private readonly List<KeyValuePair<string, DaProperty>> m_properties = new List<KeyValuePair<string, DaProperty>>();

        public DaSession(string url)
        {
            m_url = url;
        }

        internal bool Connected { get; private set; }

        /// <summary>
        /// Connects to "opcda://host/ProgId" when the host is this machine and the server's file
        /// exists, and reads its address space.
        /// </summary>
        public int Connect(ExecutionOptions options)
        {
            const string scheme = "opcda://";
            if (!Toolkit.Initialized || m_url == null || !m_url.StartsWith(scheme)) return ResultCode.E_FAIL;
            string[] hostAndProgId = m_url.Substring(scheme.Length).Split(new[] { '/' }, 2);
            if (hostAndProgId.Length != 2 || !ServerBrowser.IsLocalHost(hostAndProgId[0])) return ResultCode.E_FAIL;
            string file = Path.Combine(ServerBrowser.ServerFolder, hostAndProgId[1] + ".txt");
            if (!File.Exists(file)) return ResultCode.E_FAIL;

            m_elements.Clear();
            m_properties.Clear();
            foreach (string rawLine in File.ReadAllLines(file))
            {
                string line = rawLine.Trim();
                int at = line.IndexOf('@');
                if (at >= 0)
                {
                    string[] idAndName = line.Substring(at + 1).Split(new[] { ' ' }, 2);
                    DaProperty property = new DaProperty(int.Parse(idAndName[0]), idAndName.Length > 1 ? idAndName[1].Trim() : "");
                    m_properties.Add(new KeyValuePair<string, DaProperty>(line.Substring(0, at).Trim(), property));
                }
                else if (line.Length > 0)
                {
                    string[] levels = line.Split('.');
                    for (int i = 0; i < levels.Length; i++)
                        AddElement(i < levels.Length - 1 ? EnumAddressSpaceElementType.BRANCH : EnumAddressSpaceElementType.LEAF,
                            levels[i], string.Join(".", levels, 0, i + 1));
                }
            }
            Connected = true;
            return ResultCode.S_OK;
        }

        public void Disconnect()
        {
            Connected = false;
        }

        private void AddElement(EnumAddressSpaceElementType type, string name, string itemId)
        {
            if (m_elements.Any(e => e.Type == type && e.ItemId == itemId)) return;
            DaAddressSpaceElement element = new DaAddressSpaceElement(type, name, itemId, itemId, 0, null);
            element.Session = this;
            m_elements.Add(element);
        }

        internal DaAddressSpaceElement[] Children(string itemId, EnumAddressSpaceElementType type)
        {
            return m_elements.Where(e => e.Type == type && ParentId(e.ItemId) == itemId).ToArray();
        }

        internal DaProperty[] Properties(string itemId)
        {
            return m_properties.Where(p => p.Key == itemId).Select(p => p.Value).ToArray();
        }

        private static string ParentId(string itemId)
        {
            int dot = itemId.LastIndexOf('.');
            return dot < 0 ? string.Empty : itemId.Substring(0, dot);
        }
    }

    public class DaProperty
    {
        internal DaProperty(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; private set; }
        public string Name { get; private set; }
    }

    public class DaGetPropertiesOptions
    {
        public EnumPropertyData WhatPropertyData { get; set; }
    }

    public class DaAddressSpaceElementBrowseOptions
    {
        public EnumAddressSpaceElementType ElementTypeFilter { get; set; }
    }

    public class DaAddressSpaceElement
    {
        public DaAddressSpaceElement(EnumAddressSpaceElementType type, string name, string itemId, string itemPath,
            uint handle, DaAddressSpaceElement parent)
        {
            Type = type;
            Name = name;
            ItemId = itemId;
        }

        internal EnumAddressSpaceElementType Type { get; private set; }
        internal string ItemId { get; private set; }
        public string Name { get; private set; }
        public DaSession Session { get; set; }

        /// <summary>
        /// The children of this element of the filter's type; fails unless its session is connected.
        /// </summary>
        public int Browse(DaAddressSpaceElementBrowseOptions options, ref DaAddressSpaceElement[] elements, ExecutionOptions executionOptions)
        {
            if (Session == null || !Session.Connected) return ResultCode.E_FAIL;
            elements = Session.Children(ItemId, options.ElementTypeFilter);
            return ResultCode.S_OK;
        }

        /// <summary>
        /// The properties that the server's file declares for this element.
        /// </summary>
        public int GetDaProperties(DaGetPropertiesOptions options, out DaProperty[] properties, ExecutionOptions executionOptions)
        {
            properties = null;
            if (Session == null || !Session.Connected) return ResultCode.E_FAIL;
            properties = Session.Properties(ItemId);
            return ResultCode.S_OK;
        }
    }
}
