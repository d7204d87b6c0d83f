// Stand-in for the toolbox's server browser: lists the server files of this machine.
using System;
using System.IO;
using System.Linq;

namespace Calrito.OPCToolbox.Client
{
    public class ServerBrowserData
    {
        public string ProgId { get; internal set; }
        public string Url { get; internal set; }
    }

    public class ServerBrowser
    {
        private readonly string m_host;

        public ServerBrowser(string host)
        {
            m_host = host;
        }

        /// <summary>
        /// The folder named by OPC_SERVERS, else "opcservers" beside this assembly.
        /// </summary>
        internal static string ServerFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("OPC_SERVERS");
                if (!string.IsNullOrEmpty(folder)) return folder;
                return Path.Combine(Path.GetDirectoryName(typeof(ServerBrowser).Assembly.Location), "opcservers");
            }
        }

        internal static bool IsLocalHost(string host)
        {
            return host != null && (host.Equals("localhost", StringComparison.OrdinalIgnoreCase)
                || host == "127.0.0.1"
                || host.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase));
        }

        public int Browse(EnumOPCSpecification specification, EnumServerBrowserData whatData,
            out ServerBrowserData[] data, ExecutionOptions options)
        {
            data = null;
            if (!Toolkit.Initialized || !IsLocalHost(m_host) || !Directory.Exists(ServerFolder))
                return ResultCode.E_FAIL;
            data = Directory.GetFiles(ServerFolder, "*.txt")
                .Select(Path.GetFileNameWithoutExtension)
                .OrderBy(progId => progId, StringComparer.Ordinal)
                .Select(progId => new ServerBrowserData { ProgId = progId, Url = "opcda://" + m_host + "/" + progId })
                .ToArray();
            return ResultCode.S_OK;
        }
    }
}
