using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using WindLDR.CommonInterfaces.RungManagement;
using WindLDR.CommonInterfaces.TagManager;
using WindLDR.DataClasses;
using WindLDR.DataClasses.PLCs;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Functions;
using WindLDR.TagManager;
using WindOINV4.WCFNetNamedPipeService;
using WINDLDR;

namespace CommunicationManager.TCE
{
    /// <summary>
    /// The program's link with the panel editor that started it. Start arguments:
    /// /NV4HWND:&lt;handle&gt; /HOST:&lt;the panel editor's address&gt; /WLR:&lt;the address to serve
    /// IWindLDRServerToNV at&gt; /PLC:&lt;model&gt; (index 4) /LANG:&lt;Languages&gt; [/FILE:&lt;project&gt;].
    /// </summary>
    public class NV4Communicator
    {
        private const string PLCArgument = "/PLC:";

        private ServiceHost serviceHost;
        private string hostAddress;
        private INVHost panelEditor;

        public static NV4Communicator Instance { get; } = new NV4Communicator();

        /// <summary>
        /// The project the panel editor named, empty for a new one.
        /// </summary>
        public string OpenFileName { get; set; }

        public int ErrorCodeAtInitialize { get; set; }

        public string PLCName { get; set; }

        public Languages LanguageType { get; set; }

        /// <summary>
        /// The panel editor's handle; the exit timer watches the process it names.
        /// </summary>
        public string NV4Handler { get; set; }

        /// <summary>
        /// Reads the start arguments and serves the panel editor's calls on the form. Bad arguments
        /// give ArgumentError, a failure to serve UnknownError; both give false.
        /// </summary>
        public bool InitCommunicator(string[] commandLineArguments, IWindLDRServerToNV server)
        {
            NV4Handler = HostLink.Argument(commandLineArguments, "/NV4HWND:");
            OpenFileName = HostLink.Argument(commandLineArguments, "/FILE:") ?? string.Empty;
            hostAddress = HostLink.Argument(commandLineArguments, "/HOST:");
            string address = HostLink.Argument(commandLineArguments, "/WLR:");
            PLCName = commandLineArguments.Length > 4 ? GetPLCName(commandLineArguments[4]) : string.Empty;
            Languages language;
            if (hostAddress == null || address == null || PLCName.Length == 0
                || !Enum.TryParse(HostLink.Argument(commandLineArguments, "/LANG:"), out language))
            {
                ErrorCodeAtInitialize = NV4IFReturnValue.ArgumentError;
            }
            else if (HostLink.Try(() => serviceHost = HostLink.Open(serviceHost, server, typeof(IWindLDRServerToNV), address)))
            {
                LanguageType = language;
                ErrorCodeAtInitialize = NV4IFReturnValue.Success;
            }
            else
            {
                ErrorCodeAtInitialize = NV4IFReturnValue.UnknownError;
            }
            return ErrorCodeAtInitialize == NV4IFReturnValue.Success;
        }

        /// <summary>
        /// Connects to the panel editor and tells it that the start ended, with
        /// ErrorCodeAtInitialize.
        /// </summary>
        public void CompleteInitializeWindLDR(IWindLDRServerToNV server)
        {
            HostLink.Try(() => (panelEditor = HostLink.Connect<INVHost>(hostAddress)).CompleteInitializeWindLDR(ErrorCodeAtInitialize));
        }

        /// <summary>
        /// The model of the argument "/PLC:&lt;model&gt;", empty for another argument.
        /// </summary>
        public string GetPLCName(string argument)
        {
            return argument.StartsWith(PLCArgument) ? argument.Substring(PLCArgument.Length) : string.Empty;
        }

        public bool ChangePLCTypeForFTxJ(int plcType, ILadder program)
        {
            return ChangePLCType((EnumPLCTypes)plcType, program, type => GlobalFunctions.IsFT2ATouch(type) || GlobalFunctions.IsFT1J(type));
        }

        public bool ChangePLCTypeForHGxGV(int plcType, ILadder program)
        {
            return ChangePLCType((EnumPLCTypes)plcType, program, GlobalFunctions.IsHGxG_V);
        }

        /// <summary>
        /// Converts an FT1A project to FTxJ with the panel editor's endian.
        /// </summary>
        public bool ChangePLCTypeForFT1AToFTxJ(int plcType, ILadder program, IWindLDRServerToNV server, int endian)
        {
            if (!ChangePLCTypeForFTxJ(plcType, program))
            {
                return false;
            }
            UpdateWindLDREndian(program, endian);
            return true;
        }

        /// <summary>
        /// The tags the panel editor is to be told of: the tags it changed (tagInfo) and the names
        /// they had before (texts). False for a table that is not a program's.
        /// </summary>
        public bool GetTagInfoToNV4(ISymbolTable symbolTable, out List<TagInfo> tagInfo, out List<string> texts)
        {
            var table = symbolTable as SymbolTable;
            tagInfo = new List<TagInfo>();
            texts = new List<string>();
            if (table == null)
            {
                return false;
            }
            tagInfo.AddRange(table.TagInfoNV4.Select(tag => new TagInfo { Address = tag.Address, Name = tag.Name, Comment = tag.Comment }));
            texts.AddRange(table.OriginalTagInfoNV4.Select(tag => tag.Name));
            return true;
        }

        public void UpdateWindLDREndian(ILadder program, int endian)
        {
            ((Ladder)program).Endian = endian;
            MainController.Instance.SetModifiedFlag(-1, true);
        }

        /// <summary>
        /// Asks the panel editor to fetch the tag changes, then selects the tag grid's cell again.
        /// </summary>
        public void GetTagInfo(IWindLDRServerToNV server, ITagProvider tagProvider, int row, int column)
        {
            HostLink.Try(() => panelEditor?.RequestTagInfo());
            ((TagProvider)tagProvider).RaiseChangeCurrentCell(row, column);
        }

        /// <summary>
        /// Gives the open program and the program the model, when it is of the family; the project
        /// is then modified.
        /// </summary>
        private static bool ChangePLCType(EnumPLCTypes plcType, ILadder program, Func<EnumPLCTypes, bool> isOfFamily)
        {
            if (!isOfFamily(plcType))
            {
                return false;
            }
            ((PLC)program.GetPlc()).PLCType = plcType;
            GlobalFunctions.PLCType = plcType;
            MainController.Instance.SetModifiedFlag(-1, true);
            return true;
        }
    }
}
