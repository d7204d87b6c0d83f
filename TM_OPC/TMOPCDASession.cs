/*
 * Thin DaSession subclass that passes the server URL to its base.
 */
using Calrito.OPCToolbox;
using Calrito.OPCToolbox.Client;
namespace TM_OPC
{
    public class TMOPCDASession : DaSession
    {
        public TMOPCDASession(string url)
            : base(url)
        {
        }
    }
}
