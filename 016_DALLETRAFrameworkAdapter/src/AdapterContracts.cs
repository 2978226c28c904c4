using System;
using System.IO;
using System.Runtime.InteropServices;

namespace DALLETRA.FrameworkAdapter
{
	/// <summary>
	/// Exposes methods that facilitate the one-time execution of a transform application.
	/// </summary>
	[Guid("CE019464-49DB-4FB9-913D-58DF26209550")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IOneTimeExecutionAdapter
	{
		/// <summary>
		/// Gets or sets a <see cref="T:System.Boolean"/> value indicating whether the user will get detail about service faults.
		/// </summary>
		bool IncludeExceptionDetailInServiceFaults { get; set; }

		/// <summary>
		/// Gets or sets the <see cref="T:System.IO.TextWriter"/> to use when Log calls are encountered.
		/// </summary>
		TextWriter Log { get; set; }

		/// <summary>
		/// Gets or sets a <see cref="T:System.Int16"/> value indicating how often pings are expected on the service in seconds.
		/// </summary>
		short PingIntervalSeconds { get; set; }

		/// <summary>
		/// Gets or sets a <see cref="T:System.Boolean"/> value indicating whether operation timeout is enabled or not.
		/// </summary>
		bool UseOperationTimeout { get; set; }

		/// <summary>
		/// Gets or sets a <see cref="T:System.Int32"/> value indicating the operation timeout in milliseconds.
		/// </summary>
		int OperationTimeout { get; set; }

		/// <summary>
		/// Gets a <see cref="T:System.Boolean"/> value indicating whether errors had been encountered in executing the applicaton.
		/// </summary>
		bool ErrorsEncountered { get; }

		/// <summary>
		/// Synchronously executes a transform application from the specified file.
		/// </summary>
		/// <param name="filePath">The path to a file of type mild, gild or mic.</param>
		/// <returns>The result of executing the Start phase of wrapper code.</returns>
		IOperationResult Execute(string filePath);
		
		/// <summary>
		/// Synchronously executes a transform application from the specified file using the specified data.
		/// </summary>
		/// <param name="filePath">The path to a file of type mild, gild or mic.</param>
		/// <param name="data">The data to use as user input in the execution of the application.</param>
		/// <returns>The result of executing the Start phase of wrapper code.</returns>
		IOperationResult ExecuteWithData(string filePath, object data);
		
		/// <summary>
		/// Synchronously executes a transform application from the specified secure file.
		/// </summary>
		/// <param name="filePath">The path to a file of type mild, gild or mic.</param>
		/// <param name="signature">The RSA encrypted SHA1 hash of the file contents.</param>
		/// <returns>The result of executing the Start phase of wrapper code.</returns>
		IOperationResult ExecuteWithSignature(string filePath, string signature);
		
		/// <summary>
		/// Synchronously executes a transform application from the specified secure file.
		/// </summary>
		/// <param name="filePath">The path to a file of type mild, gild or mic.</param>
		/// <param name="data">The data to use as user input in the execution of the application.</param>
		/// <param name="signature">The RSA encrypted SHA1 hash of the file contents.</param>
		/// <returns>The result of executing the Start phase of wrapper code.</returns>
		IOperationResult ExecuteWithDataAndSignature(string filePath, object data, string signature);
		
		/// <summary>
		/// Terminates the operation gracefully at the earliest opportunity.
		/// </summary>
		void Terminate();
		
		/// <summary>
		/// Initiates execution of a method that will execute the Start phase of the specified transform application in an asynchronous operation.
		/// </summary>
		/// <param name="filePath">The path to a file of type mild, gild or mic.</param>
		/// <param name="userCallback">An <see cref="T:System.AsyncCallback"/> delegate that references the method to invoke when the operation is complete.</param>
		/// <param name="stateObject">A user-defined object containing information about the operation.</param>
		/// <returns>An <see cref="T:System.IAsyncResult"/> that references the asynchronous operation, which could still be pending.</returns>
		IAsyncResult BeginExecute(string filePath, AsyncCallback userCallback, object stateObject);
		
		/// <summary>
		/// Initiates execution of a method that will execute the Start phase of the specified transform application in an asynchronous operation using the specified data.
		/// </summary>
		/// <param name="filePath">The path to a file of type mild, gild or mic.</param>
		/// <param name="data">The data to use as user input in the execution of the application.</param>
		/// <param name="userCallback">An <see cref="T:System.AsyncCallback"/> delegate that references the method to invoke when the operation is complete.</param>
		/// <param name="stateObject">A user-defined object containing information about the operation.</param>
		/// <returns>An <see cref="T:System.IAsyncResult"/> that references the asynchronous operation, which could still be pending.</returns>
		IAsyncResult BeginExecuteWithData(string filePath, object data, AsyncCallback userCallback, object stateObject);
		
		/// <summary>
		/// Initiates execution of a method that will from execute the Start phase of the specified transform application in an asynchronous operation.
		/// </summary>
		/// <param name="filePath">The path to a file of type mild, gild or mic.</param>
		/// <param name="signature">The RSA encrypted SHA1 hash of the file contents.</param>
		/// <param name="userCallback">An <see cref="T:System.AsyncCallback"/> delegate that references the method to invoke when the operation is complete.</param>
		/// <param name="stateObject">A user-defined object containing information about the operation.</param>
		/// <returns>An <see cref="T:System.IAsyncResult"/> that references the asynchronous operation, which could still be pending.</returns>
		IAsyncResult BeginExecuteWithSignature(string filePath, string signature, AsyncCallback userCallback, object stateObject);
		
		/// <summary>
		/// Initiates execution of a method that will execute the Start phase of the specified transform application in an asynchronous operation using the specified data.
		/// </summary>
		/// <param name="filePath">The path to a file of type mild, gild or mic.</param>
		/// <param name="data">The data to use as user input in the execution of the application.</param>
		/// <param name="signature">The RSA encrypted SHA1 hash of the file contents.</param>
		/// <param name="userCallback">An <see cref="T:System.AsyncCallback"/> delegate that references the method to invoke when the operation is complete.</param>
		/// <param name="stateObject">A user-defined object containing information about the operation.</param>
		/// <returns>An <see cref="T:System.IAsyncResult"/> that references the asynchronous operation, which could still be pending.</returns>
		IAsyncResult BeginExecuteWithDataAndSignature(string filePath, object data, string signature, AsyncCallback userCallback, object stateObject);
		
		/// <summary>
		/// Ends an asynchronous call to <see cref="M:DALLETRA.FrameworkAdapter.IOneTimeExecutionAdapter.Execute(System.String)" />.
		/// </summary>
		/// <param name="result">The <see cref="T:System.IAsyncResult"/> returned from a previous call to <see cref="M:DALLETRA.FrameworkAdapter.IOneTimeExecutionAdapter.BeginExecute(System.String,System.AsyncCallback,System.Object)" />.</param>
		/// <returns>The result of the asynchronously executed call to <see cref="M:DALLETRA.FrameworkAdapter.IOneTimeExecutionAdapter.Execute(System.String)" />.</returns>
		IOperationResult EndExecute(IAsyncResult result);
		
		/// <summary>
		/// Ends an asynchronous call to <see cref="M:DALLETRA.FrameworkAdapter.IOneTimeExecutionAdapter.ExecuteWithData(System.String,System.Object)" />.
		/// </summary>
		/// <param name="result">The <see cref="T:System.IAsyncResult"/> returned from a previous call to <see cref="M:DALLETRA.FrameworkAdapter.IOneTimeExecutionAdapter.BeginExecuteWithData(System.String,System.Object,System.AsyncCallback,System.Object)" />.</param>
		/// <returns>The result of the asynchronously executed call to <see cref="M:DALLETRA.FrameworkAdapter.IOneTimeExecutionAdapter.ExecuteWithData(System.String,System.Object)" />.</returns>
		IOperationResult EndExecuteWithData(IAsyncResult result);
		
		/// <summary>
		/// Ends an asynchronous call to <see cref="M:DALLETRA.FrameworkAdapter.IOneTimeExecutionAdapter.ExecuteWithDataAndSignature(System.String,System.Object,System.String)" />.
		/// </summary>
		/// <param name="result">The <see cref="T:System.IAsyncResult"/> returned from a previous call to <see cref="M:DALLETRA.FrameworkAdapter.IOneTimeExecutionAdapter.BeginExecuteWithDataAndSignature(System.String,System.Object,System.String,System.AsyncCallback,System.Object)" />.</param>
		/// <returns>The result of the asynchronously executed call to <see cref="M:DALLETRA.FrameworkAdapter.IOneTimeExecutionAdapter.ExecuteWithDataAndSignature(System.String,System.Object,System.String)" />.</returns>
		IOperationResult EndExecuteWithDataAndSignature(IAsyncResult result);
		
		/// <summary>
		/// Ends an asynchronous call to <see cref="M:DALLETRA.FrameworkAdapter.IOneTimeExecutionAdapter.ExecuteWithSignature(System.String,System.String)" />.
		/// </summary>
		/// <param name="result">The <see cref="T:System.IAsyncResult"/> returned from a previous call to <see cref="M:DALLETRA.FrameworkAdapter.IOneTimeExecutionAdapter.BeginExecuteWithSignature(System.String,System.String,System.AsyncCallback,System.Object)" />.</param>
		/// <returns>The result of the asynchronously executed call to <see cref="M:DALLETRA.FrameworkAdapter.IOneTimeExecutionAdapter.ExecuteWithSignature(System.String,System.String)" />.</returns>
		IOperationResult EndExecuteWithSignature(IAsyncResult result);
		
		/// <summary>
		/// Releases all resources used by the application framework adapter.
		/// </summary>
		void Dispose();
	}

	/// <summary>
	/// Exposes methods that facilitate the repeated execution of a transform application.
	/// </summary>
	[Guid("561B64C1-1334-4DBA-86B4-D7E466DA9273")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IRepeatedInvocationAdapter
	{
		/// <summary>
		/// Gets or sets a <see cref="T:System.Boolean"/> value indicating whether the user will get detail about service faults.
		/// </summary>
		bool IncludeExceptionDetailInServiceFaults { get; set; }

		/// <summary>
		/// Gets or sets the <see cref="T:System.IO.TextWriter"/> to use when Log calls are encountered.
		/// </summary>
		TextWriter Log { get; set; }

		/// <summary>
		/// Gets or sets a <see cref="T:System.Int16"/> value indicating how often pings are expected on the service in seconds.
		/// </summary>
		short PingIntervalSeconds { get; set; }

		/// <summary>
		/// Gets or sets a <see cref="T:System.Boolean"/> value indicating whether operation timeout is enabled or not.
		/// </summary>
		bool UseOperationTimeout { get; set; }

		/// <summary>
		/// Gets or sets a <see cref="T:System.Int32"/> value indicating the operation timeout in milliseconds.
		/// </summary>
		int OperationTimeout { get; set; }

		/// <summary>
		/// Gets a <see cref="T:System.Boolean"/> value indicating whether errors had been encountered in executing the applicaton.
		/// </summary>
		bool ErrorsEncountered { get; }

		/// <summary>
		/// Gets a <see cref="T:System.Boolean"/> value indicating whether a wrapper class has been loaded into the execution domain.
		/// </summary>
		bool ProjectLoaded { get; }

		/// <summary>
		/// Synchronously invokes the the next iteration of the Run phase of the loaded transform application.
		/// </summary>
		/// <returns>The result of executing the next iteration of the Run phase of the wrapper code.</returns>
		IOperationResult InvokeWithSignal();
		
		/// <summary>
		/// Synchronously invokes the the next iteration of the Run phase of the loaded transform application.
		/// </summary>
		/// <param name="data">The data to use as user input in the execution of the application.</param>
		/// <returns>The result of executing the next iteration of the Run phase of the wrapper code.</returns>
		IOperationResult InvokeWithData(object data);
		
		/// <summary>
		/// Loads a file into the execution domain.
		/// </summary>
		/// <param name="filePath">The path to a file of type mild, gild or mic.</param>
		void Load(string filePath);
		
		/// <summary>
		/// Loads a secure file into the execution domain.
		/// </summary>
		/// <param name="filePath">The path to a file of type mild, gild or mic.</param>
		/// <param name="signature">The RSA encrypted SHA1 hash of the file contents.</param>
		void LoadWithSignature(string filePath, string signature);
		
		/// <summary>
		/// Unloads a wrapper class or assembly from the execution domain.
		/// </summary>
		void Unload();
		
		/// <summary>
		/// Initiates the next iteration of the Run phase of the wrapper code in an asynchronous operation.
		/// </summary>
		/// <param name="userCallback">An <see cref="T:System.AsyncCallback"/> delegate that references the method to invoke when the operation is complete.</param>
		/// <param name="stateObject">A user-defined object containing information about the operation.</param>
		/// <returns>An <see cref="T:System.IAsyncResult"/> that references the asynchronous operation, which could still be pending.</returns>
		IAsyncResult BeginInvoke(AsyncCallback userCallback, object stateObject);
		
		/// <summary>
		/// Initiates the next iteration of the Run phase of the wrapper code in an asynchronous operation.
		/// </summary>
		/// <param name="data">The data to use as user input in the execution of the application.</param>
		/// <param name="userCallback">An <see cref="T:System.AsyncCallback"/> delegate that references the method to invoke when the operation is complete.</param>
		/// <param name="stateObject">A user-defined object containing information about the operation.</param>
		/// <returns>An <see cref="T:System.IAsyncResult"/> that references the asynchronous operation, which could still be pending.</returns>
		IAsyncResult BeginInvokeWithData(object data, AsyncCallback userCallback, object stateObject);
		
		/// <summary>
		/// Initiates loading a file into the execution domain in an asynchronous operation.
		/// </summary>
		/// <param name="filePath">The path to a file of type mild, gild or mic.</param>
		/// <param name="userCallback">An <see cref="T:System.AsyncCallback"/> delegate that references the method to invoke when the operation is complete.</param>
		/// <param name="stateObject">A user-defined object containing information about the operation.</param>
		/// <returns>An <see cref="T:System.IAsyncResult"/> that references the asynchronous operation, which could still be pending.</returns>
		IAsyncResult BeginLoad(string filePath, AsyncCallback userCallback, object stateObject);
		
		/// <summary>
		/// Initiates loading a secure file into the execution domain in an asynchronous operation.
		/// </summary>
		/// <param name="filePath">The path to a file of type mild, gild or mic.</param>
		/// <param name="signature">The RSA encrypted SHA1 hash of the file contents.</param>
		/// <param name="userCallback">An <see cref="T:System.AsyncCallback"/> delegate that references the method to invoke when the operation is complete.</param>
		/// <param name="stateObject">A user-defined object containing information about the operation.</param>
		/// <returns>An <see cref="T:System.IAsyncResult"/> that references the asynchronous operation, which could still be pending.</returns>
		IAsyncResult BeginLoadWithSignature(string filePath, string signature, AsyncCallback userCallback, object stateObject);
		
		/// <summary>
		/// Ends an asynchronous call to <see cref="M:DALLETRA.FrameworkAdapter.IRepeatedInvocationAdapter.InvokeWithSignal" />.
		/// </summary>
		/// <param name="result">The <see cref="T:System.IAsyncResult"/> returned from a previous call to <see cref="M:DALLETRA.FrameworkAdapter.IRepeatedInvocationAdapter.BeginInvoke(System.AsyncCallback,System.Object)" />.</param>
		/// <returns>The result of the asynchronously executed call to <see cref="M:DALLETRA.FrameworkAdapter.IRepeatedInvocationAdapter.InvokeWithSignal" />.</returns>
		IOperationResult EndInvoke(IAsyncResult result);
		
		/// <summary>
		/// Ends an asynchronous call to <see cref="M:DALLETRA.FrameworkAdapter.IRepeatedInvocationAdapter.InvokeWithData(System.Object)" />.
		/// </summary>
		/// <param name="result">The <see cref="T:System.IAsyncResult"/> returned from a previous call to <see cref="M:DALLETRA.FrameworkAdapter.IRepeatedInvocationAdapter.BeginInvokeWithData(System.Object,System.AsyncCallback,System.Object)" />.</param>
		/// <returns>The result of the asynchronously executed call to <see cref="M:DALLETRA.FrameworkAdapter.IRepeatedInvocationAdapter.InvokeWithData(System.Object)" />.</returns>
		IOperationResult EndInvokeWithData(IAsyncResult result);
		
		/// <summary>
		/// Ends an asynchronous call to <see cref="M:DALLETRA.FrameworkAdapter.IRepeatedInvocationAdapter.Load(System.String)" />.
		/// </summary>
		/// <param name="result">The <see cref="T:System.IAsyncResult"/> returned from a previous call to <see cref="M:DALLETRA.FrameworkAdapter.IRepeatedInvocationAdapter.BeginLoad(System.String,System.AsyncCallback,System.Object)" />.</param>
		void EndLoad(IAsyncResult result);
		
		/// <summary>
		/// Ends an asynchronous call to <see cref="M:DALLETRA.FrameworkAdapter.IRepeatedInvocationAdapter.LoadWithSignature(System.String,System.String)" />.
		/// </summary>
		/// <param name="result">The <see cref="T:System.IAsyncResult"/> returned from a previous call to <see cref="M:DALLETRA.FrameworkAdapter.IRepeatedInvocationAdapter.BeginLoadWithSignature(System.String,System.String,System.AsyncCallback,System.Object)" />.</param>
		void EndLoadWithSignature(IAsyncResult result);
		
		/// <summary>
		/// Releases all resources used by the application framework adapter.
		/// </summary>
		void Dispose();
	}

	/// <summary>
	/// Startup settings passed as a dual COM interface. COM clients bind to it by this Guid and,
	/// for early-bound calls, by the order of its members. Changing the Guid, or reordering,
	/// inserting or removing members, breaks clients already built against it.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[Guid("CF287686-4E9E-4396-8A37-22D62F0F42EE")]
	[ComVisible(true)]
	public interface IStartupArgs
	{
		/// <summary>
		/// This is the same kind of log sink as the Log property on both adapter interfaces, so a
		/// writer can be shared between them.
		/// </summary>
		TextWriter Log { get; set; }

		/// <summary>
		/// This only has meaning together with UseOperationTimeout below. The adapter interfaces
		/// document their property of the same name in milliseconds.
		/// </summary>
		int OperationTimeout { get; set; }

		/// <summary>
		/// This is the switch for OperationTimeout. Keep the two members together when editing,
		/// because member order is part of the COM contract.
		/// </summary>
		bool UseOperationTimeout{ get; set; }
	}

	/// <summary>
	/// This is the result type returned by every synchronous Execute and Invoke method and by every
	/// matching End method except EndLoad and EndLoadWithSignature, which return nothing. Status
	/// and ErrorsEncountered are separate members, so a caller should check both rather than infer
	/// one from the other. Its Guid and member order are fixed for the same COM binding reasons as
	/// above.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[Guid("A4CC9174-5DDB-49DE-8D36-CE62F352C395")]
	[ComVisible(true)]
	public interface IOperationResult
	{
		/// <summary>
		/// Gets an <see cref="T:DALLETRA.FrameworkAdapter.OperationStatus"/> value representing the status of the execution operation.
		/// </summary>
		OperationStatus Status { get; }

		/// <summary>
		/// Gets a <see cref="T:System.Boolean"/> value indicating whether errors had been encountered in the execution operation.
		/// </summary>
		bool ErrorsEncountered { get; }
		
		/// <summary>
		/// Gets an <see cref="T:System.Object"/> value that represents the data results of the operation.
		/// </summary>
		object Data { get; }
    }

	/// <summary>
	/// Every member has an explicit value because COM clients receive and compare the raw integers.
	/// Renumbering or reusing a value silently changes what existing clients see. New statuses
	/// should take the next unused number.
	/// </summary>
	[Guid("8760181D-0A4C-4D03-80B3-2013F9712855")]
	[ComVisible(true)]
	public enum OperationStatus
	{
		/// <summary>
		/// Zero is the default value of the enum, so an OperationStatus field that is never
		/// assigned reads as Ok.
		/// </summary>
		Ok = 0,
		/// <summary>
		/// This value is kept distinct from the timeout and service statuses that follow, so a
		/// caller can tell these outcomes apart by number.
		/// </summary>
		Aborted = 1,
        ServiceEndUnknown = 2,
        ServiceTimedOut = 3,
		/// <summary>
		/// The two StartupData values below concern the input data passed to a run. They are
		/// separate statuses from this one.
		/// </summary>
		ErrorIterationsExceeded = 4,
        StartupDataMissing = 5,
        StartupDataConversionProblem = 6,
	}

	/// <summary>
	/// Describes the state of loading a transform application into the execution domain.
	/// </summary>
	internal enum ProjectLoadState
	{
		/// <summary>
		/// No transform application was loaded into the execution domain.
		/// </summary>
		NotLoaded = 0,

		/// <summary>
		/// Loading the transform application had been initiated.
		/// </summary>
		Loading = 1,

		/// <summary>
		/// The transform application has been completely loaded into the execution domain.
		/// </summary>
		Loaded = 2,

		/// <summary>
		/// Unloading the transform application from the execution domain had been initiated.
		/// </summary>
		Unloading = 3
	}
	
	/// <summary>
	/// Describes the result of attempting to register the public key for the framework adapter.
	/// </summary>
	public enum RegistrationResult
	{
		/// <summary>
		/// The specified public key is not valid.
		/// </summary>
		KeyIsNotValid = 0,
		
		/// <summary>
		/// The specified public key is valid but an activation key could not be extracted from it.
		/// </summary>
		FailedToActivate = 1,
		
		/// <summary>
		/// Registration was successful.
		/// </summary>
		Ok = 2
	}
}
