using System;
using System.Xml.Serialization;
using CommonInterfaces;
using WindLDR.CommonInterfaces;
using WindLDR.CommonInterfaces.TagManager;
using WindLDR.DataClasses.PLCs.FunctionAreaSettings;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Functions;

namespace WindLDR.DataClasses.PLCs
{
    /// <summary>
    /// The PLC of a program: its model, function area settings and symbol table.
    /// </summary>
    [XmlInclude(typeof(PLCFC6ABrick))]
    public class PLC : IPLC
    {
        public EnumPLCTypes PLCType { get; set; }

        public FAS FunctionAreaSettings { get; set; }

        [XmlIgnore]
        public ISymbolTable SymbolTable { get; set; }

        public EnumPLCTypes GetPLCType()
        {
            return PLCType;
        }

        public IFunctionAreaSettings GetFunctionAreaSettings()
        {
            return FunctionAreaSettings;
        }

        /// <summary>
        /// A PLC of the model with nothing configured.
        /// </summary>
        public static PLC Create(EnumPLCTypes plcType)
        {
            PLC plc = plcType == EnumPLCTypes.FC6A_C16 || GlobalFunctions.IsFC6ABrickCAN(plcType) ? new PLCFC6ABrick() : new PLC();
            plc.PLCType = plcType;
            plc.FunctionAreaSettings = GlobalFunctions.IsFC6ABook(plcType) ? new FAS_FC6A_Book()
                : GlobalFunctions.IsHGxG_V(plcType) ? new FAS_HGxG() : new FAS_FC6A();
            return plc;
        }
    }

    /// <summary>
    /// The FC6A brick CPU.
    /// </summary>
    public class PLCFC6ABrick : PLC
    {
        /// <summary>
        /// The mnemonic of the raw operand at data[start + index] (a little-endian uint: the device
        /// letter in the top byte, the number in the rest; 'D' &lt;&lt; 24 | 100 is "D0100"), and
        /// moves index past it. Option 0 is the only form.
        /// </summary>
        public string GetMnemonicOperand(byte[] data, int start, ref int index, int option)
        {
            uint operand = BitConverter.ToUInt32(data, start + index);
            index += 4;
            return (char)(operand >> 24) + (operand & 0xFFFFFF).ToString("0000");
        }
    }
}
