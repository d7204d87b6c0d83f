using Calrito.OPCToolbox;
namespace TM_OPC
{
    /// <summary>
    /// Starts and stops the OPC toolkit and holds the one DA session the window browses.
    /// </summary>
    public class TM_OPCClient
    {
        private ExecutionOptions m_executionOptions = null;
        private TMOPCDASession m_session = null;

        public int Initialize()
        {
            return Toolkit.Initialize();
        }

        public void Terminate()
        {
            if (m_session != null)
            {
                m_session.Disconnect();
                m_session = null;
            }
            Toolkit.Terminate();
        }

        /// <summary>
        /// Makes the toolkit ready again and connects a new session to the server's URL. Returns 0
        /// on success, else the failing code.
        /// </summary>
        public int InitializeDaObjects(string url)
        {
            int result = Initialize();
            if (ResultCode.FAILED(result)) return result;
            m_executionOptions = new ExecutionOptions();
            m_session = new TMOPCDASession(url);
            result = m_session.Connect(m_executionOptions);
            return ResultCode.SUCCEEDED(result) ? 0 : result;
        }

        public ExecutionOptions GetExecutionOptions()
        {
            return m_executionOptions;
        }

        public TMOPCDASession GetSession()
        {
            return m_session;
        }
    }
}
