using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Functions;

namespace WindLDR.ConfigurationManagement
{
    /// <summary>
    /// The program folder and the I/O ranges of the PLC models.
    /// </summary>
    public class ConfigurationManager
    {
        // Model: first and last input, first and last output (relay numbers without leading zeros).
        private static readonly Dictionary<EnumPLCTypes, int[]> IORanges = new Dictionary<EnumPLCTypes, int[]>
        {
            { EnumPLCTypes.FT1J_Touch, new[] { 0, 13, 0, 7 } },
            { EnumPLCTypes.FT2A_Touch, new[] { 0, 17, 0, 13 } },
            { EnumPLCTypes.FT1A_12_VF, new[] { 0, 7, 0, 3 } },
            { EnumPLCTypes.FT1A_40, new[] { 0, 27, 0, 17 } },
            { EnumPLCTypes.FC6A_C40_CAN, new[] { 0, 27, 0, 17 } }
        };

        public static ConfigurationManager Instance { get; } = new ConfigurationManager();

        public static string ApplicationPath { get; set; } = Path.GetDirectoryName(Application.ExecutablePath);

        /// <summary>
        /// The input and output range of GlobalFunctions.PLCType (other models: 0-7 and 0-7).
        /// </summary>
        public List<TagRange> GetTagRangeForCurrentPLC()
        {
            int[] range;
            if (!IORanges.TryGetValue(GlobalFunctions.PLCType, out range))
            {
                range = new[] { 0, 7, 0, 7 };
            }
            return new List<TagRange>
            {
                new TagRange { OperandType = EnumOperandTypes.IOInput, StartRange = range[0], EndRange = range[1] },
                new TagRange { OperandType = EnumOperandTypes.IOOutput, StartRange = range[2], EndRange = range[3] }
            };
        }
    }

    public class TagRange
    {
        public EnumOperandTypes OperandType { get; set; }

        public int StartRange { get; set; }

        public int EndRange { get; set; }
    }
}
