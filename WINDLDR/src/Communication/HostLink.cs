using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Windows.Forms;
using Binding = System.ServiceModel.Channels.Binding;
using CommonClasses.DataClasses.ErrorLogHandler;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Functions;

namespace CommunicationManager.TCE
{
    /// <summary>
    /// What the communicators share: their start arguments and settings, the form's ServiceHost
    /// and the channels to the hosts. The binding follows the address scheme.
    /// </summary>
    public static class HostLink
    {
        /// <summary>
        /// The value of the argument that starts with the prefix ("/HOST:net.tcp://..."), null when
        /// there is none.
        /// </summary>
        public static string Argument(string[] arguments, string prefix)
        {
            return arguments.FirstOrDefault(argument => argument.StartsWith(prefix))?.Substring(prefix.Length);
        }

        /// <summary>
        /// A setting of the program's INI file, section [WCF].
        /// </summary>
        public static string Setting(string key)
        {
            return GlobalFunctions.WindLDRIni.ReadValue("WCF", key, string.Empty);
        }

        public static Binding Binding(string address)
        {
            // Links stay open while the editors are idle.
            return address.StartsWith("net.pipe:")
                ? new NetNamedPipeBinding(NetNamedPipeSecurityMode.None) { ReceiveTimeout = TimeSpan.MaxValue }
                : new NetTcpBinding(SecurityMode.None) { ReceiveTimeout = TimeSpan.MaxValue };
        }

        /// <summary>
        /// Serves the contract of the form at the address (closing the previous host), each call
        /// run on the form's thread.
        /// </summary>
        public static ServiceHost Open(ServiceHost previous, object form, Type contract, string address)
        {
            // Not Abort: Mono's Abort stops the socket while the listener still counts as open, and
            // its pending accept then restarts on the stopped socket and ends the process.
            previous?.Close();
            var host = new ServiceHost(form);
            foreach (OperationDescription operation in host.AddServiceEndpoint(contract, Binding(address), address).Contract.Operations)
            {
                operation.Behaviors.Add(new FormThreadInvoker());
            }
            host.Open();
            return host;
        }

        public static T Connect<T>(string address)
        {
            return new ChannelFactory<T>(Binding(address), address).CreateChannel();
        }

        /// <summary>
        /// Runs the action; a failure is logged and gives false.
        /// </summary>
        public static bool Try(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception ex)
            {
                ErrorLogHandler.Instance.AddErrorLog(new ErrorLog(ex.Message, ex.StackTrace, ErrorType.Error));
                return false;
            }
        }
    }

    /// <summary>
    /// Runs each call of an operation on the thread of the form that serves it, as WCF does on
    /// Windows through the form's synchronization context; calls arrive on worker threads here.
    /// </summary>
    public class FormThreadInvoker : IOperationBehavior, IOperationInvoker
    {
        private IOperationInvoker invoker;

        public bool IsSynchronous => invoker.IsSynchronous;

        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            dispatchOperation.Invoker = new FormThreadInvoker { invoker = dispatchOperation.Invoker };
        }

        public object Invoke(object instance, object[] inputs, out object[] outputs)
        {
            object[] results = null;
            object result = ((Control)instance).Invoke((Func<object>)(() => invoker.Invoke(instance, inputs, out results)));
            outputs = results;
            return result;
        }

        public object[] AllocateInputs() => invoker.AllocateInputs();

        public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state) => invoker.InvokeBegin(instance, inputs, callback, state);

        public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result) => invoker.InvokeEnd(instance, out outputs, result);

        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
        }

        public void Validate(OperationDescription operationDescription)
        {
        }
    }
}
