// Stand-in for the host's node: one class for system, client, group and value nodes.
// Log and popup lines go to the console.
using System;
using System.Collections.Generic;
using IPETRONIK.Shared.Types;

namespace IPETRONIK.IPEmotion.Acquisition.MalApi
{
    public class HostNode : IMalChannel
    {
        private readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();
        private readonly List<IMalNode> m_children = new List<IMalNode>();
        private readonly MalDescription m_description = new MalDescription();

        public HostNode(string typeName, string name, HostNode parent)
        {
            TypeName = typeName;
            Name = name;
            ParentMalNode = parent;
            Active = true;
            if (parent != null) parent.m_children.Add(this);
        }

        public string Name { get; private set; }
        public string TypeName { get; private set; }
        public IMalNode ParentMalNode { get; private set; }
        public List<IMalNode> ChildMalNodeList { get { return m_children; } }
        public bool Active { get; set; }
        public MalDescription MalDescription { get { return m_description; } }

        public double BinaryMin { get; set; }
        public double BinaryMax { get; set; }
        public double PhysicalMin { get; set; }
        public double PhysicalMax { get; set; }
        public bool UseNoValueValueAsDefaultValue { get; set; }
        public int DataSize { get; set; }
        public DataType DataType { get; set; }
        public DataDirection DataDirection { get; set; }

        public void SetParameter(string name, object value)
        {
            m_parameters[name] = value;
        }

        public object GetParameter(string name)
        {
            object value;
            return m_parameters.TryGetValue(name, out value) ? value : null;
        }

        public void AddLoggingInformation(DateTime time, string message)
        {
            Console.WriteLine("{0:HH:mm:ss} LOG   {1}", time, message);
        }

        public void AddLoggingError(DateTime time, string message)
        {
            Console.WriteLine("{0:HH:mm:ss} ERROR {1}", time, message);
        }

        public void AddPopupMessage(StatusType status, string message)
        {
            Console.WriteLine("POPUP {0}: {1}", status, message);
        }
    }
}
