/*
 * Declares the COM-exposed operations for running project files: one-shot execution, loading a
 * project for repeated invocation, and lifetime control.
 */
using System;
using System.Runtime.InteropServices;

namespace DALLETRA.FrameworkAdapter
{
	/// <summary>
	/// The fixed Guid and dual interface type let COM clients bind through both the vtable and
	/// IDispatch, so changing the Guid or the order of members breaks existing clients.
	/// </summary>
	[Guid("8FA58CED-E3E4-44F0-B13C-7DAE59A869AE")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IIsolatedRuntimeAdapter
	{
		void Open();


		// execution only

		IOperationResult Execute(string filePath);


		/// <summary>
		/// Each method ending in Init has the same parameters as its shorter sibling plus an
		/// IStartupArgs.
		/// </summary>
		IOperationResult ExecuteInit(string filePath, IStartupArgs args);


		IOperationResult ExecuteWithData(string filePath, object data);


		IOperationResult ExecuteWithDataInit(string filePath, object data, IStartupArgs args);


		/// <summary>
		/// The execution overloads vary only by whether they take input data, a signature string,
		/// or both.
		/// </summary>
		IOperationResult ExecuteWithSignature(string filePath, string signature);


		IOperationResult ExecuteWithSignatureInit(string filePath, string signature, IStartupArgs args);


		IOperationResult ExecuteWithDataAndSignature(string filePath, object data, string signature);


		IOperationResult ExecuteWithDataAndSignatureInit(string filePath, object data, string signature, IStartupArgs args);


		/// <summary>
		/// The Begin methods follow the standard asynchronous pattern, taking a callback and state
		/// object; each one pairs with the End method of the same group.
		/// </summary>
		IKeyedAsyncResult BeginExecute(string filePath, AsyncCallback userCallback, object stateObject);


		IKeyedAsyncResult BeginExecuteInit(string filePath, AsyncCallback userCallback, object stateObject, IStartupArgs args);


		IKeyedAsyncResult BeginExecuteWithData(string filePath, object data, AsyncCallback userCallback, object stateObject);


		IKeyedAsyncResult BeginExecuteWithDataInit(string filePath, object data, AsyncCallback userCallback, object stateObject, IStartupArgs args);


		IKeyedAsyncResult BeginExecuteWithSignature(string filePath, string signature, AsyncCallback userCallback, object stateObject);


		IKeyedAsyncResult BeginExecuteWithSignatureInit(string filePath, string signature, AsyncCallback userCallback, object stateObject, IStartupArgs args);


		IKeyedAsyncResult BeginExecuteWithDataAndSignature(string filePath, object data, string signature, AsyncCallback userCallback, object stateObject);


		IKeyedAsyncResult BeginExecuteWithDataAndSignatureInit(string filePath, object data, string signature, AsyncCallback userCallback, object stateObject, IStartupArgs args);


		IOperationResult EndExecute(IKeyedAsyncResult result);


		/// <summary>
		/// Terminate, ProjectLoaded, the Invoke methods and Unload all take an int id of the same
		/// type that the Load methods return.
		/// </summary>
		void Terminate(int id);


		// loadable execution

		int Load(string filePath);


		int LoadInit(string filePath, IStartupArgs args);


		int LoadWithSignature(string filePath, string signature);


		int LoadWithSignatureInit(string filePath, string signature, IStartupArgs args);


		IKeyedAsyncResult BeginLoad(string filePath, AsyncCallback userCallback, object stateObject);


		IKeyedAsyncResult BeginLoadInit(string filePath, AsyncCallback userCallback, object stateObject, IStartupArgs args);


		IKeyedAsyncResult BeginLoadWithSignature(string filePath, string signature, AsyncCallback userCallback, object stateObject);


		IKeyedAsyncResult BeginLoadWithSignatureInit(string filePath, string signature, AsyncCallback userCallback, object stateObject, IStartupArgs args);


		/// <summary>
		/// EndLoad returns nothing, whereas the synchronous Load methods return an int id.
		/// </summary>
		void EndLoad(IKeyedAsyncResult result);


		bool ProjectLoaded(int id);


		IOperationResult InvokeWithSignal(int id);


		IOperationResult InvokeWithData(int id, object data);


		IKeyedAsyncResult BeginInvoke(int id, AsyncCallback userCallback, object stateObject);


		IKeyedAsyncResult BeginInvokeWithData(int id, object data, AsyncCallback userCallback, object stateObject);


		IOperationResult EndInvoke(IKeyedAsyncResult result);


		void Unload(int id);


		// lifetime

		void Close();


		/// <summary>
		/// A read-only property, so COM clients see it as a get accessor only.
		/// </summary>
		bool ServiceAvailable { get; }

		/// <summary>
		/// The interface does not extend IDisposable, so Dispose is declared here for COM clients
		/// to call directly.
		/// </summary>
		void Dispose();
	}
}
