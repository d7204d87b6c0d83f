// Stand-in for the data-acquisition host's plug-in API: only the members that TM OPC uses.
// The host itself is not rebuilt; HostNode.cs holds its node class.
using System;
using System.Collections.Generic;

namespace IPETRONIK.Shared.Types
{
    /// <summary>
    /// Channel data types. The plug-in names them two ways; the second names are aliases.
    /// </summary>
    public enum DataType
    {
        Bit, U8, S8, U16, S16, U32, S32, R32, FLOAT64, String,
        BIT = Bit, UINT8 = U8, INT8 = S8, UINT16 = U16, INT16 = S16, UINT32 = U32, INT32 = S32,
        FLOAT32 = R32, STRING = String
    }

    public enum DataDirection { INPUT, OUTPUT, INPUT_OUTPUT }

    public enum StatusType { StatusType_Warning }
}

namespace IPETRONIK.IPEmotion.Acquisition.MalApi
{
    using IPETRONIK.Shared.Types;

    /// <summary>
    /// The host's licence description. Nothing is bought here: every product answers 0 (demo).
    /// </summary>
    public class MalDescription
    {
        public uint GetLicenseCode(uint product)
        {
            return 0;
        }
    }

    public interface IMalNode
    {
        string Name { get; }
        string TypeName { get; }
        IMalNode ParentMalNode { get; }
        List<IMalNode> ChildMalNodeList { get; }
        bool Active { get; set; }
        MalDescription MalDescription { get; }
        object GetParameter(string name);
        void AddLoggingInformation(DateTime time, string message);
        void AddLoggingError(DateTime time, string message);
        void AddPopupMessage(StatusType status, string message);
    }

    public interface IMalChannel : IMalNode
    {
        double BinaryMin { get; set; }
        double BinaryMax { get; set; }
        double PhysicalMin { get; set; }
        double PhysicalMax { get; set; }
        bool UseNoValueValueAsDefaultValue { get; set; }
        int DataSize { get; set; }
        DataType DataType { get; set; }
        DataDirection DataDirection { get; set; }
    }

    public interface IMalNodeExtension
    {
        IMalNode MalNode { get; set; }
        void InitAfterUserCreate();
        void InitAfterLoad();
        void CleanupBeforeUserDelete();
    }

    public interface IMalConfigurationExtensionV2 : IMalNodeExtension
    {
        void PreDetectHardware();
        void PostDetectHardware();
        void PreInitHardware();
        void PostInitHardware();
        void PreResetHardware();
        void PostResetHardware();
        void PreSyncHardware();
        void PostSyncHardware();
        void PreExitConfiguration();
        void PostExitConfiguration();
        void PreStartAcquisition();
        void PostStartAcquisition();
        void PreStopAcquisition();
        void PostStopAcquisition();
    }
}
