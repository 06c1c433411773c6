/*
 * Maps a PLC model to the features it supports and to its user program size limits. GetInstance
 * switches on the model and builds a new object that holds a bit set of Feature flags and two size
 * limits. Each Supports query, MustExecuteGetTagInfoInNV4 and GetMnemonicsAddressUnit test a
 * single flag, and GetMaxUserProgramSize picks one of the two limits. Instance reads
 * GlobalFunctions.PLCType on every access, so a change of model shows at the next read, but an
 * object already held keeps the model it was built for. Objects never change after construction.
 */
using System;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Functions;

namespace WindLDR.Globals.PLCTypeDependentFunctionalities
{
    /// <summary>
    /// What each PLC model supports, from the table in Create.
    /// </summary>
    public class PLCTypeDependentFunctionality
    {
        [Flags]
        private enum Feature
        {
            None = 0,
            TagNameAutoComplete = 1,
            Script = 2,
            MaintenanceOverModbusTCP = 4,
            AssociationSimulation = 8,
            // Edited from the panel editor: the NV4 interface and its LAD/FBD main window.
            PanelEditor = 16,
            /// <summary>
            /// Each value is a distinct power of two, so one field holds any combination and
            /// HasFlag tests a single bit.
            /// </summary>
            TagInfoFromNV4 = 32,
            // Program sizes are shown in bytes (twice the words).
            ByteAddressUnit = 64
        }

        private readonly Feature features;
        private readonly long maxProgramSize;
        private readonly long maxProgramSizeWith128kB;

        /// <summary>
        /// Private, so objects come only from the table in GetInstance.
        /// </summary>
        private PLCTypeDependentFunctionality(Feature features, long maxProgramSize, long maxProgramSizeWith128kB)
        {
            this.features = features;
            this.maxProgramSize = maxProgramSize;
            this.maxProgramSizeWith128kB = maxProgramSizeWith128kB;
        }

        /// <summary>
        /// The functionality of GlobalFunctions.PLCType.
        /// </summary>
        public static PLCTypeDependentFunctionality Instance
        {
            get { return GetInstance(GlobalFunctions.PLCType); }
        }

        /// <summary>
        /// The table: features and the maximum user program size in words (without and with the
        /// 128 kB program area).
        /// </summary>
        public static PLCTypeDependentFunctionality GetInstance(EnumPLCTypes plcType)
        {
            // Models with no case of their own fall to default, which gives no features and 15000
            // words either way. For example, FT1J_Touch sets 1|16|32|64 = 113 and gives 19000 for
            // both limits, so enabling the 128 kB area changes nothing for it.
            switch (plcType)
            {
                case EnumPLCTypes.FC6A_C16:
                case EnumPLCTypes.FC6A_C40_CAN:
                case EnumPLCTypes.FC6A_D32:
                    return new PLCTypeDependentFunctionality(Feature.TagNameAutoComplete | Feature.Script
                        | Feature.MaintenanceOverModbusTCP | Feature.AssociationSimulation, 64000, 128000);
                case EnumPLCTypes.HG2G_V:
                case EnumPLCTypes.HG5G_V:
                    return new PLCTypeDependentFunctionality(Feature.TagNameAutoComplete | Feature.Script
                        | Feature.AssociationSimulation | Feature.PanelEditor, 64000, 128000);
                case EnumPLCTypes.FT2A_Touch:
                    return new PLCTypeDependentFunctionality(Feature.TagNameAutoComplete | Feature.PanelEditor
                        | Feature.TagInfoFromNV4, 32000, 32000);
                case EnumPLCTypes.FT1J_Touch:
                    return new PLCTypeDependentFunctionality(Feature.TagNameAutoComplete | Feature.PanelEditor
                        | Feature.TagInfoFromNV4 | Feature.ByteAddressUnit, 19000, 19000);
                case EnumPLCTypes.FT1A_12_VF:
                    return new PLCTypeDependentFunctionality(Feature.ByteAddressUnit, 5000, 5000);
                case EnumPLCTypes.FT1A_40:
                case EnumPLCTypes.FT1A_Touch:
                    return new PLCTypeDependentFunctionality(Feature.ByteAddressUnit, 19000, 19000);
                default:
                    return new PLCTypeDependentFunctionality(Feature.None, 15000, 15000);
            }
        }

        public bool SupportsLADorFBDMainWindow()
        {
            // Reads the same PanelEditor flag as SupportsNV4Interface, so the two answers always
            // agree.
            return SupportsNV4Interface();
        }

        public bool SupportsNV4Interface()
        {
            return features.HasFlag(Feature.PanelEditor);
        }

        public bool SupportsAssociationSimulationMode()
        {
            return features.HasFlag(Feature.AssociationSimulation);
        }

        public bool SupportsTagNamesAutoCompleteForGeneralOfWindLDROptions()
        {
            return features.HasFlag(Feature.TagNameAutoComplete);
        }

        public bool SupportsUseMaintenaceCommunicationOverModbusTCPForEthernetCommunicationSetting()
        {
            return features.HasFlag(Feature.MaintenanceOverModbusTCP);
        }

        public bool SupportsScript()
        {
            return features.HasFlag(Feature.Script);
        }

        public bool MustExecuteGetTagInfoInNV4()
        {
            return features.HasFlag(Feature.TagInfoFromNV4);
        }

        /// <summary>
        /// The maintenance port of every model.
        /// </summary>
        public int GetEthernetPortSettingDefaultPortNo()
        {
            // A fixed value that depends neither on the model nor on any field of this object.
            return 2101;
        }

        public long GetMaxUserProgramSize(bool is128kbEnabled)
        {
            // For example, FC6A_D32 gives 128000 when the flag is true and 64000 when it is false;
            // every model without the 128 kB area returns the same number for both.
            return is128kbEnabled ? maxProgramSizeWith128kB : maxProgramSize;
        }

        public EnumMnemonicsAddressUnit GetMnemonicsAddressUnit()
        {
            // Only the FT1J_Touch, FT1A_12_VF, FT1A_40 and FT1A_Touch cases set this flag, so
            // every other model, including those that reach default, gets Word.
            return features.HasFlag(Feature.ByteAddressUnit) ? EnumMnemonicsAddressUnit.Byte : EnumMnemonicsAddressUnit.Word;
        }
    }
}
