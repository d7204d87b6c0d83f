/*
 * Holds the licence messages as constants; only the demo message has a {0} slot, which takes the
 * days left, and the other three are complete sentences.
 */
namespace TM_OPC.Configuration
{
    /// <summary>
    /// Licence messages shown by CTMOPCSystem.CheckLicenseKey.
    /// </summary>
    public static class ConfigurationMessages
    {
        public const string MsgDemoLicense = "TM OPC runs with a demo licence: {0} days left.";
        public const string MsgDemoLicenseExpired = "The TM OPC demo licence has expired. All OPC clients are switched off.";
        public const string MsgDistributorLicense = "TM OPC runs with a distributor licence.";
        public const string MsgFullLicense = "TM OPC runs with a full licence.";
    }
}
