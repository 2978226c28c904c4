/*
 * Exposes a one-shot project execution client to COM. The class always reports interactive client
 * mode to its generic base class, which is bound to IBasicProjectService. Each
 * IOneTimeExecutionAdapter member forwards its arguments unchanged to the matching base-class
 * Execute, BeginExecute, EndExecute or Terminate overload. The interface uses distinct names such
 * as WithData and WithSignature because COM interfaces cannot overload methods. All four End
 * variants call the same EndExecute, so a result from any Begin variant can be finished through
 * any of them.
 */
namespace DALLETRA.FrameworkAdapter
{
    using System;
    using System.Runtime.InteropServices;
    using System.ServiceModel.Channels;
    using DALLETRA.TransformFramework.Server;
    using DALLETRA.TransformFramework.Server.Services;

    /// <summary>
    /// ClassInterfaceType.None exposes only the explicitly implemented interface to COM; the ProgId
    /// and Guid form the registered COM identity, so changing them breaks clients that are already
    /// registered.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ProgId("DALLETRA.OneTimeExecutionAdapter")]
    [Guid("FE2DA79B-C452-42D3-80A2-DD8CB47784FD")]
    public class OneTimeExecutionAdapter : OneTimeExecutionAdapterBase<IBasicProjectService>, IOneTimeExecutionAdapter
    {
        /// <summary>
        /// COM activation through the ProgId uses this constructor, so it must stay public and
        /// parameterless.
        /// </summary>
        public OneTimeExecutionAdapter() { }

        public OneTimeExecutionAdapter(string hostEndpointUri, Binding binding)
            : base(hostEndpointUri, binding){}

        public OneTimeExecutionAdapter(string endpointConfigurationName)
            : base(endpointConfigurationName) { }

        /// <summary>
        /// Fixed at Interactive for every instance, whichever constructor was used.
        /// </summary>
        internal override ClientMode Mode
        {
            get { return ClientMode.Interactive; }
        }

        #region IOneTimeExecutionAdapter Members

        /// <summary>
        /// Explicit implementations keep these COM-facing names off the public class surface;
        /// callers that use the class directly see the base overloads instead.
        /// </summary>
        IAsyncResult IOneTimeExecutionAdapter.BeginExecute(string filePath, AsyncCallback userCallback, object stateObject)
        {
            return BeginExecute(filePath, userCallback, stateObject);
        }

        IAsyncResult IOneTimeExecutionAdapter.BeginExecuteWithData(string filePath, object data, AsyncCallback userCallback, object stateObject)
        {
            return BeginExecute(filePath, data, userCallback, stateObject);
        }

        /// <summary>
        /// Arguments pass straight through in the order filePath, data, signature.
        /// </summary>
        IAsyncResult IOneTimeExecutionAdapter.BeginExecuteWithDataAndSignature(string filePath, object data, string signature, AsyncCallback userCallback, object stateObject)
        {
            return BeginExecute(filePath, data, signature, userCallback, stateObject);
        }

        IAsyncResult IOneTimeExecutionAdapter.BeginExecuteWithSignature(string filePath, string signature, AsyncCallback userCallback, object stateObject)
        {
            return BeginExecute(filePath, signature, userCallback, stateObject);
        }

        /// <summary>
        /// The four End members are interchangeable because each one delegates to the same
        /// EndExecute.
        /// </summary>
        IOperationResult IOneTimeExecutionAdapter.EndExecute(IAsyncResult result)
        {
            return EndExecute(result);
        }

        IOperationResult IOneTimeExecutionAdapter.EndExecuteWithData(IAsyncResult result)
        {
            return EndExecute(result);
        }

        IOperationResult IOneTimeExecutionAdapter.EndExecuteWithDataAndSignature(IAsyncResult result)
        {
            return EndExecute(result);
        }

        IOperationResult IOneTimeExecutionAdapter.EndExecuteWithSignature(IAsyncResult result)
        {
            return EndExecute(result);
        }

        IOperationResult IOneTimeExecutionAdapter.Execute(string filePath)
        {
            return Execute(filePath);
        }

        IOperationResult IOneTimeExecutionAdapter.ExecuteWithData(string filePath, object data)
        {
            return Execute(filePath, data);
        }

        IOperationResult IOneTimeExecutionAdapter.ExecuteWithDataAndSignature(string filePath, object data, string signature)
        {
            return Execute(filePath, data, signature);
        }

        IOperationResult IOneTimeExecutionAdapter.ExecuteWithSignature(string filePath, string signature)
        {
            return Execute(filePath, signature);
        }

        /// <summary>
        /// Forwards to the base Terminate.
        /// </summary>
        void IOneTimeExecutionAdapter.Terminate()
        {
            Terminate();
        }

        #endregion
    }
}
