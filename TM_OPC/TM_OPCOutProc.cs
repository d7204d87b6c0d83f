/*
 * Lazily creates one TM_OPCClient in a static field shared by every instance; OpcClient stays null
 * until CreateOpcClient runs.
 */
namespace TM_OPC
{
    public class TM_OPCOutProc
    {
        private static TM_OPCClient m_opcClient = null;
        public TM_OPCClient OpcClient
        {
            get { return m_opcClient; }
        }
        public void CreateOpcClient()
        {
            if (m_opcClient == null)
            {
                m_opcClient = new TM_OPCClient();

            }
        }

    }
}
