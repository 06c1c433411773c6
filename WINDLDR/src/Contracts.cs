using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using CommunicationManager.TCE;

namespace WindOINV4.WCFNetNamedPipeService
{
    /// <summary>
    /// What the panel editor asks of the program.
    /// </summary>
    [ServiceContract]
    public interface IWindLDRServerToNV
    {
        [OperationContract]
        int DownloadWindLDRProject(string pathName);

        [OperationContract]
        int SaveWindLDRProjectAs(string fileName);

        [OperationContract]
        int ChangeWindLDROIType(int plcType, int endian);

        [OperationContract]
        int ShowWindLDRWindow();

        [OperationContract]
        int IsWindLDRDataChanged();

        [OperationContract]
        int CloseWindLDRWindow();

        [OperationContract]
        List<ExpansionModuleInfo> GetExpansionModuleInfoInExpansionModuleEditorDialog();

        [OperationContract]
        List<ExpansionModuleSystemSoftware> GetExpansionModuleSystemsoftware(int expansionModuleType);

        [OperationContract]
        int ExitWindLDRProcess(bool isForce = false);

        [OperationContract]
        Tuple<List<TagInfo>, List<string>> GetTagInfo();

        [OperationContract]
        int UpdateWindLDREndian(int endian);

        /// <summary>
        /// Mono's WCF returns nothing for an operation that returns a Task, so here it is called
        /// in-process only.
        /// </summary>
        [OperationContract]
        Task<WindLDRAssociationInit> StartAssociationSimulation(int handle);

        [OperationContract]
        void StopAssociationSimulation();

        [OperationContract]
        int AssociationSimulationState();

        [OperationContract]
        void SynchronizeDeviceComplete();
    }

    /// <summary>
    /// What the panel editor's simulator asks of the program.
    /// </summary>
    [ServiceContract]
    public interface IWindLDRServerToSimulator
    {
        [OperationContract]
        void PassFocus(IntPtr hWnd);
    }

    /// <summary>
    /// What the panel editor offers the program.
    /// </summary>
    [ServiceContract]
    public interface INVHost
    {
        /// <summary>
        /// The end of the program's start, with its NV4IFReturnValue.
        /// </summary>
        [OperationContract]
        void CompleteInitializeWindLDR(int errorCode);

        /// <summary>
        /// Asks the panel editor to fetch the program's tag changes (IWindLDRServerToNV.GetTagInfo).
        /// </summary>
        [OperationContract]
        void RequestTagInfo();
    }

    /// <summary>
    /// What the server (the /SUB and /NV2HWND: starts) and the configurator offer the program.
    /// </summary>
    [ServiceContract]
    public interface IServerHost
    {
        /// <summary>
        /// The program is up and serves IWindLDRServerToWindLDR at the address.
        /// </summary>
        [OperationContract]
        void RegisterWindLDR(string address);

        [OperationContract]
        void CompleteInitializeWindLDR(WindLDRCommunicator.ResultCode result);

        [OperationContract]
        void CloseProgress();

        [OperationContract]
        void RefreshOperandCombo(string tagFileName);
    }

    /// <summary>
    /// What the panel editor's simulator offers the program.
    /// </summary>
    [ServiceContract]
    public interface ISimulatorHost
    {
        /// <summary>
        /// The program serves IWindLDRServerToSimulator at the address.
        /// </summary>
        [OperationContract]
        void Connect(string address);
    }

    /// <summary>
    /// Results of the panel editor's calls.
    /// </summary>
    public static class NV4IFReturnValue
    {
        public const int Success = 0, Warning = 1, LadderCompileError = 2, ArgumentError = 3, SaveError = 4,
            UnknownError = 5, WindLDRDataNoChanged = 6, WindLDRDataChanged = 7, ExitNoSave = 8;
    }

    public static class ExpansionModuleType
    {
        public const int Analog = 0, Digital = 1;
    }

    public struct ExpansionModuleInfo
    {
        public int SlotNumber;
        public string ModuleName;
    }

    public struct ExpansionModuleSystemSoftware
    {
        public int Version;
        public string RelativePathToBinFile;
    }

    public class TagInfo
    {
        public string Address { get; set; }

        public string Name { get; set; }

        public string Comment { get; set; }
    }

    /// <summary>
    /// The result of StartAssociationSimulation: errcode and the pipes of the PLC simulation.
    /// </summary>
    public class WindLDRAssociationInit
    {
        public int errcode;
        public string NamedPipePLCSendServerName;
        public string NamedPipePLCReceiveServerName;
    }
}
