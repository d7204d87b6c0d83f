/*
 * Keeps a channel's limits in line with the data type chosen for it. MalNode must hold a node that
 * is an IMalChannel before formatTypeNotification runs, because the method casts it first thing.
 * Only a DataType value causes changes, and any other value type is ignored. Integer and float
 * types set the binary range to the bounds of the matching .NET type, then copy it into the
 * physical range. String instead sets a data size of 200 and turns on the no-value default. The
 * three lifecycle hooks do nothing.
 */
#region 

using System;

using IPETRONIK.Shared.Types;
using IPETRONIK.IPEmotion.Acquisition.MalApi;
#endregion

namespace TM_OPC
{
    public class CTMOPCValue : IMalNodeExtension
    {
        /// <summary>
        /// Set through MalNode; if it holds a node that is not an IMalChannel, the cast in
        /// formatTypeNotification throws InvalidCastException.
        /// </summary>
        private IMalNode malNode = null;
        public void InitAfterUserCreate()
        {
        }
        public void InitAfterLoad()
        {
        }
        public void CleanupBeforeUserDelete()
        {
        }
        #region "IMalNodeExtension - Public Functions"
        public IMalNode MalNode
        {
            set { this.malNode = value; }
            get { return this.malNode; }
        }
        public void formatTypeNotification(object newValue)
        {
            try
            {
                IMalChannel malChannel = (IMalChannel)malNode;
                // Needs an exact type match, so only a boxed DataType passes; a null newValue
                // throws here, and the catch rethrows it.
                if (newValue.GetType().Equals(typeof(DataType)))
                {
                    DataType dataType = (DataType)newValue;
                    // Types with no case here, String among them, leave the binary range as it
                    // was.
                    switch (dataType)
                    {
                        case DataType.Bit:
                            malChannel.BinaryMin = 0d;
                            malChannel.BinaryMax = 1d;
                            break;
                        case DataType.U8:
                            // Integral bounds widen to double, so U16, for example, gives 0 to
                            // 65535.
                            malChannel.BinaryMin = byte.MinValue;
                            malChannel.BinaryMax = byte.MaxValue;
                            break;
                        case DataType.U16:
                            malChannel.BinaryMin = ushort.MinValue;
                            malChannel.BinaryMax = ushort.MaxValue;
                            break;
                        case DataType.U32:
                            malChannel.BinaryMin = uint.MinValue;
                            malChannel.BinaryMax = uint.MaxValue;
                            break;
                        case DataType.S8:
                            malChannel.BinaryMin = sbyte.MinValue;
                            malChannel.BinaryMax = sbyte.MaxValue;
                            break;
                        case DataType.S16:
                            malChannel.BinaryMin = short.MinValue;
                            malChannel.BinaryMax = short.MaxValue;
                            break;
                        case DataType.S32:
                            malChannel.BinaryMin = int.MinValue;
                            malChannel.BinaryMax = int.MaxValue;
                            break;
                        case DataType.R32:
                            // float.MinValue is the most negative float, about -3.4e38, not the
                            // smallest positive value.
                            malChannel.BinaryMin = float.MinValue;
                            malChannel.BinaryMax = float.MaxValue;
                            break;
                        default:
                            break;
                    }


                    // This branch and the final else make the same updates; only String is handled
                    // differently.
                    if (dataType.Equals(DataType.R32)) //if selected type is float then adjust the physical limits
                    {
                        malChannel.PhysicalMin = malChannel.BinaryMin;
                        malChannel.PhysicalMax = malChannel.BinaryMax;
                        malChannel.UseNoValueValueAsDefaultValue = false;
                    }
                    else
                    {
                        if (dataType.Equals(DataType.String))
                        {
                            // String channels keep their existing physical limits and use the
                            // no-value value as their default.
                            malChannel.DataSize = 200;
                            malChannel.UseNoValueValueAsDefaultValue = true;
                        }
                        else
                        {
                            // Types with no switch case also reach here, so their physical limits
                            // copy whatever binary range the channel already had.
                            malChannel.PhysicalMin = malChannel.BinaryMin;
                            malChannel.PhysicalMax = malChannel.BinaryMax;
                            malChannel.UseNoValueValueAsDefaultValue = false;
                        }
                    }

                }

            }
            catch
            {
                // Rethrows with the original stack trace, so the try adds no handling.
                throw;
            }
        }
        #endregion


    }
}
