using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using CommonInterfaces;
using WindLDR.CommonInterfaces;
using WindLDR.Globals.ResourceManagement;
using WindLDR.Globals.Structures;

namespace WindLDR.DataClasses.PLCs.FunctionAreaSettings
{
    /// <summary>
    /// Function area settings of a PLC: what the PLC is configured to do, and the addresses that
    /// this reserves. Saved with the project through XmlSerializer.
    /// </summary>
    [XmlInclude(typeof(FAS_FC6A))]
    [XmlInclude(typeof(FAS_FC6A_Book))]
    [XmlInclude(typeof(FAS_HGxG))]
    public abstract class FAS : IFunctionAreaSettings
    {
        protected XMLResourceManager xmlResourceManager => XMLResourceManager.Default;

        public virtual bool Is128kbEnabled { get; set; }

        /// <summary>
        /// The addresses that the settings reserve.
        /// </summary>
        public abstract List<UsedDeviceAddress> GetUsedDeviceAddress(IProgramEditor program);

        /// <summary>
        /// The data register whose 16-bit number is at data[start].
        /// </summary>
        protected virtual string GetDataRegister(byte[] data, int start)
        {
            return "D" + BitConverter.ToUInt16(data, start).ToString("0000");
        }
    }
}
