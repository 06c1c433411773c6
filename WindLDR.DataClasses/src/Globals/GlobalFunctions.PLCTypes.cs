using System;
using System.Linq;
using WindLDR.Globals.Enums;

namespace WindLDR.Globals.Functions
{
    /// <summary>
    /// PLC models: their display names, the names older versions saved, and the model families.
    /// </summary>
    public static partial class GlobalFunctions
    {
        private static readonly string[] plcNames =
        {
            "OpenNet", "FC6A-C16", "FC6A-C40 CAN", "FC6A-D32", "FT1A-12 VF", "FT1A-40", "FT1A Touch",
            "FT2A Touch", "FT1J Touch", "HG2G-V", "HG5G-V"
        };

        // Names that versions before 8.17 saved, and the names they have now.
        private static readonly string[,] namesBeforeV817 =
        {
            { "FC6A-ML", "FC6A-C16" }, { "FC6A-MN", "FC6A-C40 CAN" }, { "FC6A-HN", "FC6A-D32" }
        };

        public static EnumPLCTypes PLCType { get; set; } = EnumPLCTypes.OpenNet;

        /// <summary>
        /// Display name of the current model.
        /// </summary>
        public static string CurrentPLC
        {
            get { return GetPLCName(PLCType); }
        }

        public static string GetPLCName(EnumPLCTypes plcType)
        {
            return plcNames[(int)plcType];
        }

        /// <summary>
        /// The model of a display name, ignoring case; an unknown name gives the default model.
        /// </summary>
        public static EnumPLCTypes GetEnumPLCTypeFromPLCName(string plcName)
        {
            int index = Array.FindIndex(plcNames, name => string.Equals(name, plcName?.Trim(), StringComparison.OrdinalIgnoreCase));
            return index < 0 ? EnumPLCTypes.OpenNet : (EnumPLCTypes)index;
        }

        /// <summary>
        /// The display name of a known name in its saved spelling; an unknown name gives the
        /// default model's name.
        /// </summary>
        public static string GetActualPLCDisplayName(string plcName)
        {
            return GetPLCName(GetEnumPLCTypeFromPLCName(plcName));
        }

        /// <summary>
        /// Converts a name saved by a version before 8.17 to its current name. Other names are
        /// returned as they are.
        /// </summary>
        public static string ConvertPLCNameToV818FromBeforeV817(string plcName)
        {
            for (int i = 0; i < namesBeforeV817.GetLength(0); i++)
            {
                if (string.Equals(namesBeforeV817[i, 0], plcName, StringComparison.OrdinalIgnoreCase))
                {
                    return namesBeforeV817[i, 1];
                }
            }
            return plcName;
        }

        public static bool IsFT2ATouch(EnumPLCTypes plcType)
        {
            return plcType == EnumPLCTypes.FT2A_Touch;
        }

        public static bool IsFT1J(EnumPLCTypes plcType)
        {
            return plcType == EnumPLCTypes.FT1J_Touch;
        }

        public static bool IsFT1A(EnumPLCTypes plcType)
        {
            return new[] { EnumPLCTypes.FT1A_12_VF, EnumPLCTypes.FT1A_40, EnumPLCTypes.FT1A_Touch }.Contains(plcType);
        }

        public static bool IsFT1ADisplay(EnumPLCTypes plcType)
        {
            return plcType == EnumPLCTypes.FT1A_Touch;
        }

        public static bool IsHGxG_V(EnumPLCTypes plcType)
        {
            return plcType == EnumPLCTypes.HG2G_V || plcType == EnumPLCTypes.HG5G_V;
        }

        public static bool IsFC6A(EnumPLCTypes plcType)
        {
            return new[] { EnumPLCTypes.FC6A_C16, EnumPLCTypes.FC6A_C40_CAN, EnumPLCTypes.FC6A_D32 }.Contains(plcType);
        }

        /// <summary>
        /// The FC6A book (slim) CPU, with up to 33 communication ports.
        /// </summary>
        public static bool IsFC6ABook(EnumPLCTypes plcType)
        {
            return plcType == EnumPLCTypes.FC6A_D32;
        }

        /// <summary>
        /// An FC6A brick CPU with a CAN (J1939) port.
        /// </summary>
        public static bool IsFC6ABrickCAN(EnumPLCTypes plcType)
        {
            return plcType == EnumPLCTypes.FC6A_C40_CAN;
        }

        public static bool IsEnableUserDefinedMacro(EnumPLCTypes plcType)
        {
            return IsFC6A(plcType) || IsHGxG_V(plcType);
        }
    }
}
