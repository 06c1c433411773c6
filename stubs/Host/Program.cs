// Stand-in for the host programs: the operator-panel editor, the server and the simulator. It
// computes nothing for the program: it starts WINDLDR.exe as its host does, serves the host side
// of the contracts, runs the operations named on its command line and prints each result.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using CommunicationManager.TCE;
using WindLDR.CommonInterfaces;
using WindLDR.ConfigurationManagement;
using WindLDR.Globals.Functions;
using WindLDR.Globals.INIFileHandler;
using WindLDR.Serialization;
using WindOINV4.WCFNetNamedPipeService;

namespace HostStandIn
{
    /// <summary>
    /// The host side of the contracts: prints each call of the program.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class Host : INVHost, IServerHost, ISimulatorHost
    {
        public readonly ManualResetEvent StartEnded = new ManualResetEvent(false);

        /// <summary>
        /// The call that ends the program's start.
        /// </summary>
        public string EndOfStart;

        public Lazy<IWindLDRServerToNV> PanelEditorLink;

        public string SimulatorServer;

        public void CompleteInitializeWindLDR(int errorCode) => Print("CompleteInitializeWindLDR", errorCode);

        public void RequestTagInfo() => Print("RequestTagInfo", PanelEditorLink.Value.GetTagInfo());

        public void RegisterWindLDR(string address) => Print("RegisterWindLDR", address);

        public void CompleteInitializeWindLDR(WindLDRCommunicator.ResultCode result) => Print("CompleteInitializeWindLDR", result);

        public void CloseProgress() => Print("CloseProgress", string.Empty);

        public void RefreshOperandCombo(string tagFileName) => Print("RefreshOperandCombo", tagFileName);

        public void Connect(string address) => Print("Connect", SimulatorServer = address);

        public static string Format(object value)
        {
            if (value == null || value is string || value is Enum || value.GetType().IsPrimitive)
            {
                return Convert.ToString(value);
            }
            if (value is IEnumerable)
            {
                return "[" + string.Join(", ", ((IEnumerable)value).Cast<object>().Select(Format)) + "]";
            }
            Type type = value.GetType();
            return "{" + string.Join(" ", type.GetFields().Select(field => field.Name + "=" + Format(field.GetValue(value)))
                .Concat(type.GetProperties().Select(property => property.Name + "=" + Format(property.GetValue(value))))) + "}";
        }

        private void Print(string call, object arguments)
        {
            Console.WriteLine("host: " + call + " " + Format(arguments));
            if (call == EndOfStart)
            {
                StartEnded.Set();
            }
        }
    }

    public static class Program
    {
        /// <summary>
        /// HostStandIn.exe (nv4 &lt;model&gt; &lt;language&gt; [&lt;project&gt;] | sub [&lt;project&gt;] | nv2 | simulator) [operation ...]
        /// </summary>
        public static int Main(string[] args)
        {
            string folder = Path.GetDirectoryName(typeof(IWindLDRServerToNV).Assembly.Location);
            ConfigurationManager.ApplicationPath = folder;
            GlobalFunctions.WindLDRIni = INICollection.Instance.GetINIFile(LadderSerialiser.GetINIFilePath(false));
            var host = new Host();
            string handle = Process.GetCurrentProcess().Id.ToString();
            string hostAddress = FreeAddress("Host"), address = FreeAddress("WindLDR");
            var operations = new Queue<string>(args.Skip(1));
            string[] start = null;
            Type contract = typeof(IServerHost);
            host.EndOfStart = "CompleteInitializeWindLDR";
            switch (args[0])
            {
                case "nv4":
                    contract = typeof(INVHost);
                    start = new[] { "/NV4HWND:" + handle, "/HOST:" + hostAddress, "/WLR:" + address, "/PLC:" + operations.Dequeue(), "/LANG:" + operations.Dequeue() };
                    if (operations.Count > 0 && File.Exists(operations.Peek()))
                    {
                        start = start.Concat(new[] { "/FILE:" + operations.Dequeue() }).ToArray();
                    }
                    break;
                case "sub":
                    start = new[] { "/SUB", "/HOST:" + hostAddress, "/WLR:" + address };
                    if (operations.Count > 0 && File.Exists(operations.Peek()))
                    {
                        start = start.Concat(new[] { operations.Dequeue() }).ToArray();
                    }
                    break;
                case "nv2":
                    start = new[] { "/NV2HWND:" + handle, "/HOST:" + hostAddress, "/WLR:" + address };
                    host.EndOfStart = "RegisterWindLDR";
                    break;
                default:
                    contract = typeof(ISimulatorHost);
                    hostAddress = HostLink.Setting("Simulator") + handle;
                    Console.WriteLine("host: simulator handle " + handle);
                    break;
            }
            var serviceHost = new ServiceHost(host);
            serviceHost.AddServiceEndpoint(contract, HostLink.Binding(hostAddress), hostAddress);
            serviceHost.Open();

            Process program = null;
            if (start != null)
            {
                var startInfo = new ProcessStartInfo("mono", string.Join(" ", new[] { Path.Combine(folder, "WINDLDR.exe") }.Concat(start).Select(argument => "\"" + argument + "\"")))
                {
                    UseShellExecute = false
                };
                startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
                Console.WriteLine("host: mono WINDLDR.exe " + string.Join(" ", start));
                program = Process.Start(startInfo);
                while (!host.StartEnded.WaitOne(500) && !program.HasExited)
                {
                }
                if (!host.StartEnded.WaitOne(0))
                {
                    Console.WriteLine("host: WINDLDR.exe ended before its start did, exit code " + program.ExitCode);
                    return 1;
                }
            }

            host.PanelEditorLink = new Lazy<IWindLDRServerToNV>(() => HostLink.Connect<IWindLDRServerToNV>(address));
            var server = new Lazy<IWindLDRServerToWindLDR>(() => HostLink.Connect<IWindLDRServerToWindLDR>(address));
            while (operations.Count > 0)
            {
                string operation = operations.Dequeue();
                string result;
                try
                {
                    result = Host.Format(Run(operation, operations, host, server));
                }
                catch (Exception ex)
                {
                    result = ex.GetType().Name + ": " + ex.Message;
                }
                Console.WriteLine(operation + " -> " + result);
            }

            if (program != null && program.WaitForExit(30000))
            {
                Console.WriteLine("host: WINDLDR.exe ended, exit code " + program.ExitCode);
            }
            else if (program != null)
            {
                program.Kill();
                Console.WriteLine("host: WINDLDR.exe still ran after the operations, ended");
            }
            return 0;
        }

        private static object Run(string operation, Queue<string> arguments, Host host, Lazy<IWindLDRServerToWindLDR> server)
        {
            Func<IWindLDRServerToNV> panelEditor = () => host.PanelEditorLink.Value;
            Func<int> number = () => int.Parse(arguments.Dequeue());
            switch (operation)
            {
                case "Download": return panelEditor().DownloadWindLDRProject(arguments.Dequeue());
                case "SaveAs": return panelEditor().SaveWindLDRProjectAs(arguments.Dequeue());
                case "ChangeType": return panelEditor().ChangeWindLDROIType(number(), number());
                case "Show": return panelEditor().ShowWindLDRWindow();
                case "IsChanged": return panelEditor().IsWindLDRDataChanged();
                case "Close": return panelEditor().CloseWindLDRWindow();
                case "ExpansionInfo": return panelEditor().GetExpansionModuleInfoInExpansionModuleEditorDialog();
                case "SystemSoftware": return panelEditor().GetExpansionModuleSystemsoftware(number());
                // "Exit" or "Exit force".
                case "Exit": return panelEditor().ExitWindLDRProcess(arguments.Count > 0 && arguments.Peek() == "force" && arguments.Dequeue() != null);
                case "TagInfo": return panelEditor().GetTagInfo();
                case "Endian": return panelEditor().UpdateWindLDREndian(number());
                case "SimulationState": return panelEditor().AssociationSimulationState();
                case "StopSimulation": panelEditor().StopAssociationSimulation(); return "done";
                case "SyncComplete": panelEditor().SynchronizeDeviceComplete(); return "done";
                case "IsFBD": return server.Value.IsFBD();
                case "GetPLCType": return server.Value.GetPLCType();
                case "IsPartProtect": return server.Value.IsPartProtect();
                case "Complete": server.Value.CompleteInitializeWindLDR(); return "done";
                case "ExitWindLDR": server.Value.ExitWindLDR(); return "done";
                case "WriteMainProgram": return server.Value.WriteMainProgram();
                case "GetProgramInfo": return server.Value.GetProgramInfo();
                case "PassFocus":
                    HostLink.Connect<IWindLDRServerToSimulator>(host.SimulatorServer ?? HostLink.Setting("SimulatorServer")).PassFocus(new IntPtr(number()));
                    return "done";
                case "Wait": Thread.Sleep(number()); return "done";
                default: throw new ArgumentException("unknown operation");
            }
        }

        /// <summary>
        /// An address on a port that no program uses now.
        /// </summary>
        public static string FreeAddress(string path)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "net.tcp://127.0.0.1:" + port + "/" + path;
        }
    }
}
