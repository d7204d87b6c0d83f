// Stand-in for the OPC toolbox: only the members TM OPC calls. The OPC DA servers of this machine
// are the <ProgId>.txt files of one folder (see DaSession.cs for their form).
namespace Calrito.OPCToolbox
{
    public enum EnumOPCSpecification { DA30 }

    public enum EnumServerBrowserData { ALL }

    public enum EnumAddressSpaceElementType { BRANCH, LEAF }

    public enum EnumPropertyData { NONE }

    public class ExecutionOptions
    {
    }

    /// <summary>
    /// Result codes are HRESULTs: negative values are failures.
    /// </summary>
    public static class ResultCode
    {
        internal const int S_OK = 0;
        internal const int E_FAIL = unchecked((int)0x80004005);

        public static bool SUCCEEDED(int result)
        {
            return result >= 0;
        }

        public static bool FAILED(int result)
        {
            return result < 0;
        }
    }

    /// <summary>
    /// The toolkit's start and stop; browsing and connecting fail while it is stopped.
    /// </summary>
    public static class Toolkit
    {
        private static bool s_initialized;

        internal static bool Initialized
        {
            get { return s_initialized; }
        }

        public static int Initialize()
        {
            s_initialized = true;
            return ResultCode.S_OK;
        }

        public static void Terminate()
        {
            s_initialized = false;
        }
    }
}
