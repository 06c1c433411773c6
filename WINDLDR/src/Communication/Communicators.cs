using System;
using System.ServiceModel;
using CommunicationManager.TCE;
using WindLDR.CommonInterfaces;
using WindOINV4.WCFNetNamedPipeService;

namespace CommunicationManager.TCE
{
    /// <summary>
    /// The program's link with the server that started it: /SUB /HOST:&lt;the server's address&gt;
    /// /WLR:&lt;the address to serve IWindLDRServerToWindLDR at&gt; [&lt;project&gt;].
    /// </summary>
    public class WindLDRCommunicator
    {
        public enum ResultCode
        {
            Successful,
            Error_Other
        }

        private ServiceHost serviceHost;

        public static WindLDRCommunicator Instance { get; } = new WindLDRCommunicator();

        /// <summary>
        /// The result of the start that CompleteInitializeWindLDR sends.
        /// </summary>
        public ResultCode Result { get; set; }

        internal IServerHost Server { get; private set; }

        public bool InitCommunicatorSub(IWindLDRServerToWindLDR server)
        {
            return Register(server, Environment.GetCommandLineArgs());
        }

        /// <summary>
        /// Opens the project that the start named (MainForm.OpenFilePath), which the server's
        /// calls read, and sends the start's result: Error_Other when the project does not open.
        /// </summary>
        public void CompleteInitializeWindLDR()
        {
            if (Result == ResultCode.Successful && !string.IsNullOrEmpty(WINDLDR.MainForm.OpenFilePath)
                && !WINDLDR.MainController.Instance.OpenProjectFile(WINDLDR.MainForm.OpenFilePath, false))
            {
                Result = ResultCode.Error_Other;
            }
            HostLink.Try(() => Server.CompleteInitializeWindLDR(Result));
        }

        /// <summary>
        /// Tells the server to close its progress display.
        /// </summary>
        public void CloseProgress()
        {
            HostLink.Try(() => Server.CloseProgress());
        }

        /// <summary>
        /// Serves the server's calls on the form and registers the address with the server.
        /// </summary>
        internal bool Register(IWindLDRServerToWindLDR server, string[] arguments)
        {
            return HostLink.Try(() =>
            {
                string address = HostLink.Argument(arguments, "/WLR:");
                serviceHost = HostLink.Open(serviceHost, server, typeof(IWindLDRServerToWindLDR), address);
                Server = HostLink.Connect<IServerHost>(HostLink.Argument(arguments, "/HOST:"));
                Server.RegisterWindLDR(address);
            });
        }
    }

    /// <summary>
    /// The link of the /NV2HWND: start: the server's, as for /SUB, with the same arguments.
    /// </summary>
    public class NV2Communicator : IComCommunicator
    {
        public NV2Communicator(IWindLDRServerToWindLDR server, string[] arguments)
        {
            WindLDRCommunicator.Instance.Register(server, arguments);
        }

        public void RefreshOperandCombo(string tagFileName)
        {
            HostLink.Try(() => WindLDRCommunicator.Instance.Server.RefreshOperandCombo(tagFileName));
        }
    }

    /// <summary>
    /// The program's link with the panel editor's simulator. The simulator with handle h serves
    /// at the INI's [WCF] Simulator + h; the program serves it at [WCF] SimulatorServer.
    /// </summary>
    public class SimulatorCommunicator
    {
        private ServiceHost serviceHost;
        private ISimulatorHost simulator;

        public static SimulatorCommunicator Instance { get; } = new SimulatorCommunicator();

        /// <summary>
        /// The connected simulator's handle, 0 for none.
        /// </summary>
        public int SimulatorHandler { get; set; }

        /// <summary>
        /// Connects to the simulator of the handle and tells it where the program serves it.
        /// </summary>
        public bool InitCommunicator(string handle, IWindLDRServerToSimulator server)
        {
            if (serviceHost == null)
            {
                InitWCFServer(server);
            }
            return serviceHost != null && HostLink.Try(() =>
            {
                simulator = HostLink.Connect<ISimulatorHost>(HostLink.Setting("Simulator") + handle);
                simulator.Connect(HostLink.Setting("SimulatorServer"));
                SimulatorHandler = int.Parse(handle);
            });
        }

        public void InitWCFServer(IWindLDRServerToSimulator server)
        {
            HostLink.Try(() => serviceHost = HostLink.Open(serviceHost, server, typeof(IWindLDRServerToSimulator), HostLink.Setting("SimulatorServer")));
        }

        public void CloseClientProxy()
        {
            (simulator as ICommunicationObject)?.Abort();
            simulator = null;
            SimulatorHandler = 0;
        }
    }
}

namespace WindLDR.ServilceActivity
{
    /// <summary>
    /// The program's link with the configurator (/WCFHWND:&lt;handle&gt; /WLR:&lt;the address to
    /// serve IWindLDRServerToWindLDR at&gt;). The configurator serves at the INI's
    /// [WCF] Configurator + its handle.
    /// </summary>
    public class WCFCommunicator : CommonInterfaces.IComCommunicator
    {
        public WCFCommunicator(IWindLDRServerToWindLDR server, string[] arguments)
        {
            HostLink.Try(() => HostLink.Open(null, server, typeof(IWindLDRServerToWindLDR), HostLink.Argument(arguments, "/WLR:")));
        }

        public string WindCFGHandle { get; set; }

        public void RefreshOperandCombo(string tagFileName)
        {
            HostLink.Try(() =>
            {
                IServerHost configurator = HostLink.Connect<IServerHost>(HostLink.Setting("Configurator") + WindCFGHandle);
                configurator.RefreshOperandCombo(tagFileName);
                ((ICommunicationObject)configurator).Close();
            });
        }
    }
}
