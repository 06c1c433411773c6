using System.Collections;
using WindLDR.CommonInterfaces;
using WindLDR.CommonInterfaces.TagManager;
using WindLDR.Globals.Enums;

namespace CommonInterfaces
{
    /// <summary>
    /// The PLC of a program: its model, function area settings and symbol table.
    /// </summary>
    public interface IPLC
    {
        EnumPLCTypes GetPLCType();

        IFunctionAreaSettings GetFunctionAreaSettings();

        ISymbolTable SymbolTable { get; set; }
    }

    /// <summary>
    /// A program as the editors and the function area settings see it.
    /// </summary>
    public interface IProgramEditor
    {
        IPLC GetPlc();

        /// <summary>
        /// Modbus request records by key; each value is a List&lt;ushort&gt;.
        /// </summary>
        Hashtable GetModbusInfo();

        long ProgramSize { get; }

        string FileName { get; }
    }

    /// <summary>
    /// Port queries that the expansion module settings make of the CPU's function area settings.
    /// Port numbers are one-based except in GetCommunicationSetting.
    /// </summary>
    public interface IFASforExpansionModule
    {
        int GetPlcComPortCount();

        bool GetCommunicationSetting(int portNo, ref byte[] setting);

        string GetPortStatusDR(int portNo);

        string GetPortTransmissionWaitTime(int portNumber);

        bool GetPortSingleDrRequest(int portNumber);
    }
}

namespace WindLDR.CommonInterfaces
{
    public interface IFunctionAreaSettings
    {
        bool Is128kbEnabled { get; }
    }
}

namespace WindLDR.CommonInterfaces.TagManager
{
    /// <summary>
    /// A table of tags (address, name, comment) with the changes the panel editor made to it.
    /// </summary>
    public interface ISymbolTable
    {
        int SymbolTableID { get; set; }

        void ClearOriginalTagInfoNV4();

        void ClearTagInfoNV4();
    }
}
