using System;

namespace DALLETRA.TransformFramework.Features
{
	/// <summary>
	/// Constant names used by the features in attributes and when adding connectors: resource keys
	/// into TextResources (each equal to its member name) and connector names.
	/// </summary>
	public static class Constants
	{
		#region Connector names

		/// <summary>
		/// Connector names are shared across features (several use In or Out), so changing one
		/// renames that connector for every feature that uses the constant.
		/// </summary>
		public const String PlugName_Entry = "Entry";
		public const String PlugName_HTML = "HTML";
		public const String PlugName_In = "In";
		public const String PlugName_Lap = "Lap";
		public const String PlugName_Load = "Load";
		public const String PlugName_SortAscending = "SortAscending";
		public const String PlugName_Start = "Start";
		public const String PlugName_Stop = "Stop";
		/// <summary>
		/// Socket names follow the same rule as plug names; the SocketName_ and PlugName_ prefixes
		/// are only in the constant names, not in the values.
		/// </summary>
		public const String SocketName_Deferred = "Deferred";
		public const String SocketName_Empty = "Empty";
		public const String SocketName_Exit = "Exit";
		public const String SocketName_Out = "Out";
		public const String SocketName_RootNode = "RootNode";
		public const String SocketName_Time = "Time";

		#endregion

		#region Resource keys

		/// <summary>
		/// Each value must equal a TextResources key exactly. These are plain strings, so a
		/// misspelt or renamed key is not caught by the compiler and only shows when it is looked
		/// up.
		/// </summary>
		public const String Category_Collections = "Category_Collections";
		public const String Category_Timers = "Category_Timers";
		public const String Category_WebApis = "Category_WebApis";
		/// <summary>
		/// Description_ and Template_ keys are per feature and end in the feature's class name.
		/// </summary>
		public const String Description_DataInputProjectHost = "Description_DataInputProjectHost";
		public const String Description_EnumerableWhere = "Description_EnumerableWhere";
		public const String Description_ProjectHost = "Description_ProjectHost";
		public const String Description_RootNodeAcquirer = "Description_RootNodeAcquirer";
		public const String Description_Stopwatch = "Description_Stopwatch";
		/// <summary>
		/// FCD_ keys read as FCD_&lt;class&gt;_&lt;connector&gt;. The connector part matches a
		/// connector name above; for example FCD_EnumerableMinMaxBase_Empty goes with
		/// SocketName_Empty.
		/// </summary>
		public const String FCD_EnumerableFunctionFeatureGroupBase_In = "FCD_EnumerableFunctionFeatureGroupBase_In";
		public const String FCD_EnumerableMinMaxBase_Empty = "FCD_EnumerableMinMaxBase_Empty";
		public const String FCD_EnumerableMinMaxBase_In = "FCD_EnumerableMinMaxBase_In";
		public const String FCD_EnumerableMinMaxBase_Out = "FCD_EnumerableMinMaxBase_Out";
		public const String FCD_EnumerableSortOnBase_Deferred = "FCD_EnumerableSortOnBase_Deferred";
		public const String FCD_EnumerableSortOnBase_Out = "FCD_EnumerableSortOnBase_Out";
		public const String FCD_EnumerableSortOnBase_SortAscending = "FCD_EnumerableSortOnBase_SortAscending";
		public const String FCD_EnumerableWhere_Out = "FCD_EnumerableWhere_Out";
		public const String FCD_ProjectHostBase_Entry = "FCD_ProjectHostBase_Entry";
		public const String FCD_ProjectHostBase_Exit = "FCD_ProjectHostBase_Exit";
		public const String FCD_ProjectHostBase_Load = "FCD_ProjectHostBase_Load";
		public const String FCD_RootNodeAcquirer_HTML = "FCD_RootNodeAcquirer_HTML";
		public const String FCD_RootNodeAcquirer_RootNode = "FCD_RootNodeAcquirer_RootNode";
		public const String FCD_Stopwatch_Lap = "FCD_Stopwatch_Lap";
		public const String FCD_Stopwatch_Reset = "FCD_Stopwatch_Reset";
		public const String FCD_Stopwatch_Start = "FCD_Stopwatch_Start";
		public const String FCD_Stopwatch_Stop = "FCD_Stopwatch_Stop";
		public const String FCD_Stopwatch_Time = "FCD_Stopwatch_Time";
		/// <summary>
		/// GPD_ keys read as GPD_&lt;class&gt;_&lt;type parameter&gt;; for example
		/// GPD_EnumerableMinMaxBase_T is for the T of that class.
		/// </summary>
		public const String GPD_DataInputProjectHost_T = "GPD_DataInputProjectHost_T";
		public const String GPD_EnumerableMinMaxBase_T = "GPD_EnumerableMinMaxBase_T";
		/// <summary>
		/// LD_ keys read as LD_&lt;class&gt;_&lt;property&gt;, the same form used by the
		/// LocalizedDescription attributes, such as LD_FilterTest_Name on FilterTest.
		/// </summary>
		public const String LD_EnumerableSortOnBase_DeferExecution = "LD_EnumerableSortOnBase_DeferExecution";
		public const String LD_EnumerableSortOnBase_SortAscending = "LD_EnumerableSortOnBase_SortAscending";
		public const String Template_DataInputProjectHost = "Template_DataInputProjectHost";
		public const String Template_EnumerableWhere = "Template_EnumerableWhere";
		public const String Template_ProjectHost = "Template_ProjectHost";
		public const String Template_RootNodeAcquirer = "Template_RootNodeAcquirer";
		public const String Template_Stopwatch = "Template_Stopwatch";

		#endregion
	}
}
