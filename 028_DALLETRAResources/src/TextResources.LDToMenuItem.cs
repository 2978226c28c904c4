namespace DALLETRA.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class TextResources {
        
        /// <summary>
        /// Every property in this part follows one pattern: a read-only getter that passes a fixed
        /// key and resourceCulture to ResourceManager.GetString. The class stores no string itself,
        /// so each read performs a fresh lookup.
        /// </summary>
        public static string LD_FixedQueue_Capacity {
            get {
                // The literal key must match the entry name in the resource file character for
                // character, because ResourceManager compares names case-sensitively unless its
                // IgnoreCase flag is set. Renaming the property leaves the lookup working, but
                // renaming the key without renaming the resource entry makes GetString return
                // null. That null surfaces as a blank label, or a NullReferenceException, at run
                // time rather than at compile time.
                return ResourceManager.GetString("LD_FixedQueue_Capacity", resourceCulture);
            }
        }
        
        /// <summary>
        /// A caller that keeps the returned string does not see a later change to the culture. Only
        /// a fresh read of the property reflects the new resourceCulture or CurrentUICulture.
        /// </summary>
        public static string LD_Formula_Calculation {
            get {
                return ResourceManager.GetString("LD_Formula_Calculation", resourceCulture);
            }
        }
        
        public static string LD_ForNextLoop_From {
            get {
                return ResourceManager.GetString("LD_ForNextLoop_From", resourceCulture);
            }
        }
        
        public static string LD_ForNextLoop_Step {
            get {
                return ResourceManager.GetString("LD_ForNextLoop_Step", resourceCulture);
            }
        }
        
        public static string LD_ForNextLoop_To {
            get {
                return ResourceManager.GetString("LD_ForNextLoop_To", resourceCulture);
            }
        }
        
        public static string LD_FunctionFeatureGroup_InvokeUsingEntryThread {
            get {
                return ResourceManager.GetString("LD_FunctionFeatureGroup_InvokeUsingEntryThread", resourceCulture);
            }
        }
        
        public static string LD_FunctionFeatureGroup_Timeout {
            get {
                return ResourceManager.GetString("LD_FunctionFeatureGroup_Timeout", resourceCulture);
            }
        }
        
        public static string LD_Gate_RetainData {
            get {
                return ResourceManager.GetString("LD_Gate_RetainData", resourceCulture);
            }
        }
        
        public static string LD_HitCountPauseBehaviour_HitCountCondition {
            get {
                return ResourceManager.GetString("LD_HitCountPauseBehaviour_HitCountCondition", resourceCulture);
            }
        }
        
        public static string LD_HitCountPauseBehaviour_HitCountThreshold {
            get {
                return ResourceManager.GetString("LD_HitCountPauseBehaviour_HitCountThreshold", resourceCulture);
            }
        }
        
        public static string LD_IndexedSet_UseZeroBasedIndexing {
            get {
                return ResourceManager.GetString("LD_IndexedSet_UseZeroBasedIndexing", resourceCulture);
            }
        }
        
        public static string LD_InterruptBehaviourBase_Description {
            get {
                return ResourceManager.GetString("LD_InterruptBehaviourBase_Description", resourceCulture);
            }
        }
        
        public static string LD_InterruptBehaviourBase_Enabled {
            get {
                return ResourceManager.GetString("LD_InterruptBehaviourBase_Enabled", resourceCulture);
            }
        }
        
        public static string LD_LineExtractor_RemoveEmptyLines {
            get {
                return ResourceManager.GetString("LD_LineExtractor_RemoveEmptyLines", resourceCulture);
            }
        }
        
        public static string LD_Lookup_CacheResults {
            get {
                return ResourceManager.GetString("LD_Lookup_CacheResults", resourceCulture);
            }
        }
        
        public static string LD_Lookup_PreLoadTable {
            get {
                return ResourceManager.GetString("LD_Lookup_PreLoadTable", resourceCulture);
            }
        }
        
        public static string LD_Lookup_ProviderAndType {
            get {
                return ResourceManager.GetString("LD_Lookup_ProviderAndType", resourceCulture);
            }
        }
        
        public static string LD_Lookup_SaveTable {
            get {
                return ResourceManager.GetString("LD_Lookup_SaveTable", resourceCulture);
            }
        }
        
        public static string LD_LookupTableEditor_HasDefaultValue {
            get {
                return ResourceManager.GetString("LD_LookupTableEditor_HasDefaultValue", resourceCulture);
            }
        }
        
        public static string LD_LookupTableEditor_TableName {
            get {
                return ResourceManager.GetString("LD_LookupTableEditor_TableName", resourceCulture);
            }
        }
        
        public static string LD_MatchBase_Expression {
            get {
                return ResourceManager.GetString("LD_MatchBase_Expression", resourceCulture);
            }
        }
        
        public static string LD_MultiChannelGroup_ChannelCount {
            get {
                return ResourceManager.GetString("LD_MultiChannelGroup_ChannelCount", resourceCulture);
            }
        }
        
        public static string LD_MultiChannelGroup_InputPrefix {
            get {
                return ResourceManager.GetString("LD_MultiChannelGroup_InputPrefix", resourceCulture);
            }
        }
        
        public static string LD_MultiChannelGroup_OutputPrefix {
            get {
                return ResourceManager.GetString("LD_MultiChannelGroup_OutputPrefix", resourceCulture);
            }
        }
        
        public static string LD_OperationInvoker_RetainParameterValues {
            get {
                return ResourceManager.GetString("LD_OperationInvoker_RetainParameterValues", resourceCulture);
            }
        }
        
        public static string LD_OperationInvoker_SelectedOperation {
            get {
                return ResourceManager.GetString("LD_OperationInvoker_SelectedOperation", resourceCulture);
            }
        }
        
        public static string LD_Oscillator_Period {
            get {
                return ResourceManager.GetString("LD_Oscillator_Period", resourceCulture);
            }
        }
        
        public static string LD_ParameterInitialiser_ParameterCollection {
            get {
                return ResourceManager.GetString("LD_ParameterInitialiser_ParameterCollection", resourceCulture);
            }
        }
        
        public static string LD_ProgramLauncher_Arguments {
            get {
                return ResourceManager.GetString("LD_ProgramLauncher_Arguments", resourceCulture);
            }
        }
        
        public static string LD_ProgramLauncher_FileName {
            get {
                return ResourceManager.GetString("LD_ProgramLauncher_FileName", resourceCulture);
            }
        }
        
        public static string LD_ProjectBase_PasswordSet {
            get {
                return ResourceManager.GetString("LD_ProjectBase_PasswordSet", resourceCulture);
            }
        }
        
        public static string LD_ProjectBase_Protect {
            get {
                return ResourceManager.GetString("LD_ProjectBase_Protect", resourceCulture);
            }
        }
        
        public static string LD_PropagationDelayBase_Delay {
            get {
                return ResourceManager.GetString("LD_PropagationDelayBase_Delay", resourceCulture);
            }
        }
        
        public static string LD_PropertyFilterTest_PropertyName {
            get {
                return ResourceManager.GetString("LD_PropertyFilterTest_PropertyName", resourceCulture);
            }
        }
        
        public static string LD_PropertyGetter_PropertyName {
            get {
                return ResourceManager.GetString("LD_PropertyGetter_PropertyName", resourceCulture);
            }
        }
        
        public static string LD_PropertySetter_PropertyName {
            get {
                return ResourceManager.GetString("LD_PropertySetter_PropertyName", resourceCulture);
            }
        }
        
        public static string LD_PropertyTest_PropertyName {
            get {
                return ResourceManager.GetString("LD_PropertyTest_PropertyName", resourceCulture);
            }
        }
        
        public static string LD_RandomInt_Max {
            get {
                return ResourceManager.GetString("LD_RandomInt_Max", resourceCulture);
            }
        }
        
        public static string LD_RandomInt_Min {
            get {
                return ResourceManager.GetString("LD_RandomInt_Min", resourceCulture);
            }
        }
        
        public static string LD_RemoteFeatureGroup_Uri {
            get {
                return ResourceManager.GetString("LD_RemoteFeatureGroup_Uri", resourceCulture);
            }
        }
        
        public static string LD_ResourceBase_ProviderAndType {
            get {
                return ResourceManager.GetString("LD_ResourceBase_ProviderAndType", resourceCulture);
            }
        }
        
        public static string LD_RowColValue_Index {
            get {
                return ResourceManager.GetString("LD_RowColValue_Index", resourceCulture);
            }
        }
        
        public static string LD_RowDisaggregator_Collection {
            get {
                return ResourceManager.GetString("LD_RowDisaggregator_Collection", resourceCulture);
            }
        }
        
        public static string LD_RowDisaggregator_Strict {
            get {
                return ResourceManager.GetString("LD_RowDisaggregator_Strict", resourceCulture);
            }
        }
        
        public static string LD_SeriesTest_MatchAll {
            get {
                return ResourceManager.GetString("LD_SeriesTest_MatchAll", resourceCulture);
            }
        }
        
        public static string LD_SignalRouter_CurrentOutputIndex {
            get {
                return ResourceManager.GetString("LD_SignalRouter_CurrentOutputIndex", resourceCulture);
            }
        }
        
        public static string LD_Socket_HandleDownstreamErrors {
            get {
                return ResourceManager.GetString("LD_Socket_HandleDownstreamErrors", resourceCulture);
            }
        }
        
        public static string LD_Socket_UseMultithreading {
            get {
                return ResourceManager.GetString("LD_Socket_UseMultithreading", resourceCulture);
            }
        }
        
        public static string LD_StandardDeviation_Sample {
            get {
                return ResourceManager.GetString("LD_StandardDeviation_Sample", resourceCulture);
            }
        }
        
        public static string LD_StringTest_ComparisonMethod {
            get {
                return ResourceManager.GetString("LD_StringTest_ComparisonMethod", resourceCulture);
            }
        }
        
        public static string LD_SwitchBase_IsClosed {
            get {
                return ResourceManager.GetString("LD_SwitchBase_IsClosed", resourceCulture);
            }
        }
        
        public static string LD_TestBase_FilterAndType {
            get {
                return ResourceManager.GetString("LD_TestBase_FilterAndType", resourceCulture);
            }
        }
        
        public static string LD_TestGate_FilterAndType {
            get {
                return ResourceManager.GetString("LD_TestGate_FilterAndType", resourceCulture);
            }
        }
        
        public static string LD_UncoupledUpdateInstruction_DeleteParameterValues {
            get {
                return ResourceManager.GetString("LD_UncoupledUpdateInstruction_DeleteParameterValues", resourceCulture);
            }
        }
        
        public static string LD_UncoupledUpdateInstruction_InsertParameterValues {
            get {
                return ResourceManager.GetString("LD_UncoupledUpdateInstruction_InsertParameterValues", resourceCulture);
            }
        }
        
        public static string LD_UncoupledUpdateInstruction_UpdateParameterValues {
            get {
                return ResourceManager.GetString("LD_UncoupledUpdateInstruction_UpdateParameterValues", resourceCulture);
            }
        }
        
        /// <summary>
        /// The A and B suffixes are part of the key and must stay as they are, in the same case, to
        /// keep matching the resource file.
        /// </summary>
        public static string LD_UnitsProductBase_A {
            get {
                return ResourceManager.GetString("LD_UnitsProductBase_A", resourceCulture);
            }
        }
        
        public static string LD_UnitsProductBase_B {
            get {
                return ResourceManager.GetString("LD_UnitsProductBase_B", resourceCulture);
            }
        }
        
        public static string LD_UnitsStandardDeviation_Sample {
            get {
                return ResourceManager.GetString("LD_UnitsStandardDeviation_Sample", resourceCulture);
            }
        }
        
        public static string LD_UnitsSumBase_A {
            get {
                return ResourceManager.GetString("LD_UnitsSumBase_A", resourceCulture);
            }
        }
        
        public static string LD_UnitsSumBase_B {
            get {
                return ResourceManager.GetString("LD_UnitsSumBase_B", resourceCulture);
            }
        }
        
        public static string LD_VariableInputTransform_InputPrefix {
            get {
                return ResourceManager.GetString("LD_VariableInputTransform_InputPrefix", resourceCulture);
            }
        }
        
        public static string LD_VariableInputTransform_Iterative {
            get {
                return ResourceManager.GetString("LD_VariableInputTransform_Iterative", resourceCulture);
            }
        }
        
        public static string LD_VariableInputTransform_VariableInputCount {
            get {
                return ResourceManager.GetString("LD_VariableInputTransform_VariableInputCount", resourceCulture);
            }
        }
        
        public static string LD_VariableOutputTransform_OutputPrefix {
            get {
                return ResourceManager.GetString("LD_VariableOutputTransform_OutputPrefix", resourceCulture);
            }
        }
        
        public static string LD_VariableOutputTransform_VariableOutputCount {
            get {
                return ResourceManager.GetString("LD_VariableOutputTransform_VariableOutputCount", resourceCulture);
            }
        }
        
        public static string LD_Wait_AutoReset {
            get {
                return ResourceManager.GetString("LD_Wait_AutoReset", resourceCulture);
            }
        }
        
        public static string LD_Wait_Timeout {
            get {
                return ResourceManager.GetString("LD_Wait_Timeout", resourceCulture);
            }
        }
        
        public static string LD_Wait_UseTimeout {
            get {
                return ResourceManager.GetString("LD_Wait_UseTimeout", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key names a resource entry. The value returned is whatever localized text the
        /// resource file holds under that name, and this class treats it the same as every other
        /// entry.
        /// </summary>
        public static string LD_WebRequestBase_Password {
            get {
                return ResourceManager.GetString("LD_WebRequestBase_Password", resourceCulture);
            }
        }
        
        public static string LD_WebRequestBase_SuppressErrors {
            get {
                return ResourceManager.GetString("LD_WebRequestBase_SuppressErrors", resourceCulture);
            }
        }
        
        public static string LD_WebRequestBase_Timeout {
            get {
                return ResourceManager.GetString("LD_WebRequestBase_Timeout", resourceCulture);
            }
        }
        
        public static string LD_WebRequestBase_Uri {
            get {
                return ResourceManager.GetString("LD_WebRequestBase_Uri", resourceCulture);
            }
        }
        
        public static string LD_WebRequestBase_UserName {
            get {
                return ResourceManager.GetString("LD_WebRequestBase_UserName", resourceCulture);
            }
        }
        
        public static string LD_WebRequestBase_UseWebProxy {
            get {
                return ResourceManager.GetString("LD_WebRequestBase_UseWebProxy", resourceCulture);
            }
        }
        
        public static string LD_WebRequestBase_WebProxyUri {
            get {
                return ResourceManager.GetString("LD_WebRequestBase_WebProxyUri", resourceCulture);
            }
        }
        
        /// <summary>
        /// The LicenceDesc_ entries are read the same way as the others, so a missing entry yields
        /// null, not an empty string. Callers that concatenate or measure these values need to
        /// allow for that.
        /// </summary>
        public static string LicenceDesc_Client {
            get {
                return ResourceManager.GetString("LicenceDesc_Client", resourceCulture);
            }
        }
        
        public static string LicenceDesc_Design {
            get {
                return ResourceManager.GetString("LicenceDesc_Design", resourceCulture);
            }
        }
        
        public static string LicenceDesc_DesignServer {
            get {
                return ResourceManager.GetString("LicenceDesc_DesignServer", resourceCulture);
            }
        }
        
        public static string LicenceDesc_Full {
            get {
                return ResourceManager.GetString("LicenceDesc_Full", resourceCulture);
            }
        }
        
        public static string LicenceDesc_Prohibitive {
            get {
                return ResourceManager.GetString("LicenceDesc_Prohibitive", resourceCulture);
            }
        }
        
        public static string LicenceDesc_Runtime {
            get {
                return ResourceManager.GetString("LicenceDesc_Runtime", resourceCulture);
            }
        }
        
        public static string LicenceDesc_RuntimeServer {
            get {
                return ResourceManager.GetString("LicenceDesc_RuntimeServer", resourceCulture);
            }
        }
        
        public static string LicenceDesc_Server {
            get {
                return ResourceManager.GetString("LicenceDesc_Server", resourceCulture);
            }
        }
        
        public static string LicenceDesc_ThirdPartyExecution {
            get {
                return ResourceManager.GetString("LicenceDesc_ThirdPartyExecution", resourceCulture);
            }
        }
        
        public static string LicenceDesc_Trial {
            get {
                return ResourceManager.GetString("LicenceDesc_Trial", resourceCulture);
            }
        }
        
        public static string ListTextPlaceholder {
            get {
                return ResourceManager.GetString("ListTextPlaceholder", resourceCulture);
            }
        }
        
        public static string LookupTable_GroupName_Inputs {
            get {
                return ResourceManager.GetString("LookupTable_GroupName_Inputs", resourceCulture);
            }
        }
        
        public static string LookupTable_GroupName_Outputs {
            get {
                return ResourceManager.GetString("LookupTable_GroupName_Outputs", resourceCulture);
            }
        }
        
        public static string LookupTable_GroupName_Test {
            get {
                return ResourceManager.GetString("LookupTable_GroupName_Test", resourceCulture);
            }
        }
        
        /// <summary>
        /// The string is returned exactly as stored. Any format a consumer expects, such as the
        /// separators of a dialog filter, has to be kept in every localized copy of the entry,
        /// because nothing here checks or rewrites it.
        /// </summary>
        public static string LookupTableFileSelectorDialog_Filter {
            get {
                return ResourceManager.GetString("LookupTableFileSelectorDialog_Filter", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key differs from the one above only in the Metadata part. Keep the two keys
        /// distinct so that each dialog resolves to its own entry.
        /// </summary>
        public static string LookupTableMetadataFileSelectorDialog_Filter {
            get {
                return ResourceManager.GetString("LookupTableMetadataFileSelectorDialog_Filter", resourceCulture);
            }
        }
        
        public static string LookupTestResult_MatchingRowFound {
            get {
                return ResourceManager.GetString("LookupTestResult_MatchingRowFound", resourceCulture);
            }
        }
        
        public static string LookupTestResult_NoMatchFound {
            get {
                return ResourceManager.GetString("LookupTestResult_NoMatchFound", resourceCulture);
            }
        }
        
        public static string LookupTestResult_Pending {
            get {
                return ResourceManager.GetString("LookupTestResult_Pending", resourceCulture);
            }
        }
        
        public static string LookupTestResult_TableOutputMatched {
            get {
                return ResourceManager.GetString("LookupTestResult_TableOutputMatched", resourceCulture);
            }
        }
        
        /// <summary>
        /// The MenuItem_ keys share the _Name suffix. A property without it, or with a different
        /// suffix, points at a different resource entry, even when the middle part matches.
        /// </summary>
        public static string MenuItem_About_Name {
            get {
                return ResourceManager.GetString("MenuItem_About_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_AddChildLookupEntry_Name {
            get {
                return ResourceManager.GetString("MenuItem_AddChildLookupEntry_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_AddFilter_Name {
            get {
                return ResourceManager.GetString("MenuItem_AddFilter_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_AddLookupEntry_Name {
            get {
                return ResourceManager.GetString("MenuItem_AddLookupEntry_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_AddToCache_Name {
            get {
                return ResourceManager.GetString("MenuItem_AddToCache_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_AdvanceNode_Name {
            get {
                return ResourceManager.GetString("MenuItem_AdvanceNode_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_AutoLayout_Name {
            get {
                return ResourceManager.GetString("MenuItem_AutoLayout_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_BirdsEyeView_Name {
            get {
                return ResourceManager.GetString("MenuItem_BirdsEyeView_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_BreakpointManager_Name {
            get {
                return ResourceManager.GetString("MenuItem_BreakpointManager_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_BringForward_Name {
            get {
                return ResourceManager.GetString("MenuItem_BringForward_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_BringToFront_Name {
            get {
                return ResourceManager.GetString("MenuItem_BringToFront_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_ChangeProjectType_Name {
            get {
                return ResourceManager.GetString("MenuItem_ChangeProjectType_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_ChooseFilterBuilderDataType_Name {
            get {
                return ResourceManager.GetString("MenuItem_ChooseFilterBuilderDataType_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_ClearFilterBuilder_Name {
            get {
                return ResourceManager.GetString("MenuItem_ClearFilterBuilder_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_CloseAllDocuments_Name {
            get {
                return ResourceManager.GetString("MenuItem_CloseAllDocuments_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_CloseProject_Name {
            get {
                return ResourceManager.GetString("MenuItem_CloseProject_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_CompositeFilterCache_Name {
            get {
                return ResourceManager.GetString("MenuItem_CompositeFilterCache_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_ConfigurationManager_Name {
            get {
                return ResourceManager.GetString("MenuItem_ConfigurationManager_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_ConnectionManager_Name {
            get {
                return ResourceManager.GetString("MenuItem_ConnectionManager_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_ConnectorTray_Name {
            get {
                return ResourceManager.GetString("MenuItem_ConnectorTray_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Debug_Name {
            get {
                return ResourceManager.GetString("MenuItem_Debug_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_DeferNode_Name {
            get {
                return ResourceManager.GetString("MenuItem_DeferNode_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Delete_Name {
            get {
                return ResourceManager.GetString("MenuItem_Delete_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_DemoteNode_Name {
            get {
                return ResourceManager.GetString("MenuItem_DemoteNode_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_DisableBreakpoint_Name {
            get {
                return ResourceManager.GetString("MenuItem_DisableBreakpoint_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_DisconnectConnector_Name {
            get {
                return ResourceManager.GetString("MenuItem_DisconnectConnector_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Edit_Name {
            get {
                return ResourceManager.GetString("MenuItem_Edit_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_EditBreakpoint_Name {
            get {
                return ResourceManager.GetString("MenuItem_EditBreakpoint_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_EditConnectorConfiguration_Name {
            get {
                return ResourceManager.GetString("MenuItem_EditConnectorConfiguration_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_EditFilter_Name {
            get {
                return ResourceManager.GetString("MenuItem_EditFilter_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_EnableBreakpoint_Name {
            get {
                return ResourceManager.GetString("MenuItem_EnableBreakpoint_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Exit_Name {
            get {
                return ResourceManager.GetString("MenuItem_Exit_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Explorer_Name {
            get {
                return ResourceManager.GetString("MenuItem_Explorer_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_FeatureTray_Name {
            get {
                return ResourceManager.GetString("MenuItem_FeatureTray_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_File_Name {
            get {
                return ResourceManager.GetString("MenuItem_File_Name", resourceCulture);
            }
        }
        
        /// <summary>
        /// These keys nest several segments, as in Filter_Debug_Breakpoint. The whole dotted-free
        /// name is one key, with no hierarchy behind it. MenuItem_Filter_Name and
        /// MenuItem_FilterBuilder_Name are unrelated entries for the lookup.
        /// </summary>
        public static string MenuItem_Filter_Debug_Breakpoint_Name {
            get {
                return ResourceManager.GetString("MenuItem_Filter_Debug_Breakpoint_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Filter_FilterBuilder_Name {
            get {
                return ResourceManager.GetString("MenuItem_Filter_FilterBuilder_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Filter_FilterBuilder_SelectedNode_Name {
            get {
                return ResourceManager.GetString("MenuItem_Filter_FilterBuilder_SelectedNode_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Filter_Name {
            get {
                return ResourceManager.GetString("MenuItem_Filter_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_FilterBuilder_Name {
            get {
                return ResourceManager.GetString("MenuItem_FilterBuilder_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_FilterTray_Name {
            get {
                return ResourceManager.GetString("MenuItem_FilterTray_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Find_Name {
            get {
                return ResourceManager.GetString("MenuItem_Find_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_FindClient_Name {
            get {
                return ResourceManager.GetString("MenuItem_FindClient_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_FindResults_Name {
            get {
                return ResourceManager.GetString("MenuItem_FindResults_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_FitOnScreen_Name {
            get {
                return ResourceManager.GetString("MenuItem_FitOnScreen_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Group_Name {
            get {
                return ResourceManager.GetString("MenuItem_Group_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Grouping_Name {
            get {
                return ResourceManager.GetString("MenuItem_Grouping_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Help_Name {
            get {
                return ResourceManager.GetString("MenuItem_Help_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_ImportProject_Name {
            get {
                return ResourceManager.GetString("MenuItem_ImportProject_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_LogFileListing_Name {
            get {
                return ResourceManager.GetString("MenuItem_LogFileListing_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_LookupTableEditor_Name {
            get {
                return ResourceManager.GetString("MenuItem_LookupTableEditor_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_NewLookupTable_Name {
            get {
                return ResourceManager.GetString("MenuItem_NewLookupTable_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_NewProject_Name {
            get {
                return ResourceManager.GetString("MenuItem_NewProject_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Open_Name {
            get {
                return ResourceManager.GetString("MenuItem_Open_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_OpenLookupTable_Name {
            get {
                return ResourceManager.GetString("MenuItem_OpenLookupTable_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_OpenParentView_Name {
            get {
                return ResourceManager.GetString("MenuItem_OpenParentView_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_OpenProject_Name {
            get {
                return ResourceManager.GetString("MenuItem_OpenProject_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_OpenView_Name {
            get {
                return ResourceManager.GetString("MenuItem_OpenView_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Order_Name {
            get {
                return ResourceManager.GetString("MenuItem_Order_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_PauseProject_Name {
            get {
                return ResourceManager.GetString("MenuItem_PauseProject_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Print_Name {
            get {
                return ResourceManager.GetString("MenuItem_Print_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Project_Name {
            get {
                return ResourceManager.GetString("MenuItem_Project_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_ProjectParameters_Name {
            get {
                return ResourceManager.GetString("MenuItem_ProjectParameters_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_ProjectSettings_Name {
            get {
                return ResourceManager.GetString("MenuItem_ProjectSettings_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_ProjectView_Name {
            get {
                return ResourceManager.GetString("MenuItem_ProjectView_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_PromoteNode_Name {
            get {
                return ResourceManager.GetString("MenuItem_PromoteNode_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_PropertyGrid_Name {
            get {
                return ResourceManager.GetString("MenuItem_PropertyGrid_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_RecentProjects_Name {
            get {
                return ResourceManager.GetString("MenuItem_RecentProjects_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Redo_Name {
            get {
                return ResourceManager.GetString("MenuItem_Redo_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_ReentrantPathSummary_Name {
            get {
                return ResourceManager.GetString("MenuItem_ReentrantPathSummary_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Refresh_Name {
            get {
                return ResourceManager.GetString("MenuItem_Refresh_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_RegisterProduct_Name {
            get {
                return ResourceManager.GetString("MenuItem_RegisterProduct_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_RemoteGroup_Name {
            get {
                return ResourceManager.GetString("MenuItem_RemoteGroup_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_RemoveBreakpoint_Name {
            get {
                return ResourceManager.GetString("MenuItem_RemoveBreakpoint_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_RemoveFilter_Name {
            get {
                return ResourceManager.GetString("MenuItem_RemoveFilter_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Rename_Name {
            get {
                return ResourceManager.GetString("MenuItem_Rename_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_ReplaceFeature_Name {
            get {
                return ResourceManager.GetString("MenuItem_ReplaceFeature_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_RerouteAllConnections_Name {
            get {
                return ResourceManager.GetString("MenuItem_RerouteAllConnections_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_RerouteConnections_Name {
            get {
                return ResourceManager.GetString("MenuItem_RerouteConnections_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_ResumeBreakpointThreads_Name {
            get {
                return ResourceManager.GetString("MenuItem_ResumeBreakpointThreads_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_ResumeProject_Name {
            get {
                return ResourceManager.GetString("MenuItem_ResumeProject_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_RevertConnectorName_Name {
            get {
                return ResourceManager.GetString("MenuItem_RevertConnectorName_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_RunProject_Name {
            get {
                return ResourceManager.GetString("MenuItem_RunProject_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_RuntimeData_Name {
            get {
                return ResourceManager.GetString("MenuItem_RuntimeData_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_RuntimeOutput_Name {
            get {
                return ResourceManager.GetString("MenuItem_RuntimeOutput_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_SaveSelectedProjectAs_Name {
            get {
                return ResourceManager.GetString("MenuItem_SaveSelectedProjectAs_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_SelectAllConnections_Name {
            get {
                return ResourceManager.GetString("MenuItem_SelectAllConnections_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_SelectAllFeatures_Name {
            get {
                return ResourceManager.GetString("MenuItem_SelectAllFeatures_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_SendBackward_Name {
            get {
                return ResourceManager.GetString("MenuItem_SendBackward_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_SendToBack_Name {
            get {
                return ResourceManager.GetString("MenuItem_SendToBack_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_SetBreakpoint_Name {
            get {
                return ResourceManager.GetString("MenuItem_SetBreakpoint_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_SetClientFilter_Name {
            get {
                return ResourceManager.GetString("MenuItem_SetClientFilter_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_SetPassword_Name {
            get {
                return ResourceManager.GetString("MenuItem_SetPassword_Name", resourceCulture);
            }
        }
        
        /// <summary>
        /// This differs from MenuItem_SetPassword_Name only by the word Selected, and the two
        /// resolve to separate entries. Editing one leaves the other unchanged.
        /// </summary>
        public static string MenuItem_SetSelectedPassword_Name {
            get {
                return ResourceManager.GetString("MenuItem_SetSelectedPassword_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_ShowProxyConnector_Name {
            get {
                return ResourceManager.GetString("MenuItem_ShowProxyConnector_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_ShowUnderlyingConnector_Name {
            get {
                return ResourceManager.GetString("MenuItem_ShowUnderlyingConnector_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_StartPage_Name {
            get {
                return ResourceManager.GetString("MenuItem_StartPage_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_StepAllThreads_Name {
            get {
                return ResourceManager.GetString("MenuItem_StepAllThreads_Name", resourceCulture);
            }
        }
    }
}
