namespace DALLETRA.Resources {
    public partial class TextResources {
        
        public static string Description_IsNotOfType {
            get {
                return ResourceManager.GetString("Description_IsNotOfType", resourceCulture);
            }
        }
        
        public static string Description_IsOfType {
            get {
                return ResourceManager.GetString("Description_IsOfType", resourceCulture);
            }
        }
        
        public static string Description_IsSomething {
            get {
                return ResourceManager.GetString("Description_IsSomething", resourceCulture);
            }
        }
        
        public static string Description_ItemList {
            get {
                return ResourceManager.GetString("Description_ItemList", resourceCulture);
            }
        }
        
        public static string Description_KeyedValuesCollection {
            get {
                return ResourceManager.GetString("Description_KeyedValuesCollection", resourceCulture);
            }
        }
        
        public static string Description_LastOf {
            get {
                return ResourceManager.GetString("Description_LastOf", resourceCulture);
            }
        }
        
        public static string Description_LessThan {
            get {
                return ResourceManager.GetString("Description_LessThan", resourceCulture);
            }
        }
        
        public static string Description_LessThanOrEqual {
            get {
                return ResourceManager.GetString("Description_LessThanOrEqual", resourceCulture);
            }
        }
        
        public static string Description_LineExtractor {
            get {
                return ResourceManager.GetString("Description_LineExtractor", resourceCulture);
            }
        }
        
        public static string Description_Lock {
            get {
                return ResourceManager.GetString("Description_Lock", resourceCulture);
            }
        }
        
        public static string Description_Lookup {
            get {
                return ResourceManager.GetString("Description_Lookup", resourceCulture);
            }
        }
        
        public static string Description_ManualDataRouter {
            get {
                return ResourceManager.GetString("Description_ManualDataRouter", resourceCulture);
            }
        }
        
        public static string Description_ManualRouter {
            get {
                return ResourceManager.GetString("Description_ManualRouter", resourceCulture);
            }
        }
        
        public static string Description_MatchCounter {
            get {
                return ResourceManager.GetString("Description_MatchCounter", resourceCulture);
            }
        }
        
        public static string Description_Matches {
            get {
                return ResourceManager.GetString("Description_Matches", resourceCulture);
            }
        }
        
        public static string Description_MatchFinder {
            get {
                return ResourceManager.GetString("Description_MatchFinder", resourceCulture);
            }
        }
        
        public static string Description_MethodInvoker {
            get {
                return ResourceManager.GetString("Description_MethodInvoker", resourceCulture);
            }
        }
        
        public static string Description_ModulusEqualsZero {
            get {
                return ResourceManager.GetString("Description_ModulusEqualsZero", resourceCulture);
            }
        }
        
        public static string Description_MultiChannelGroup {
            get {
                return ResourceManager.GetString("Description_MultiChannelGroup", resourceCulture);
            }
        }
        
        public static string Description_Nand {
            get {
                return ResourceManager.GetString("Description_Nand", resourceCulture);
            }
        }
        
        public static string Description_NandOperator {
            get {
                return ResourceManager.GetString("Description_NandOperator", resourceCulture);
            }
        }
        
        public static string Description_NoneProvided {
            get {
                return ResourceManager.GetString("Description_NoneProvided", resourceCulture);
            }
        }
        
        public static string Description_Nor {
            get {
                return ResourceManager.GetString("Description_Nor", resourceCulture);
            }
        }
        
        public static string Description_NorOperator {
            get {
                return ResourceManager.GetString("Description_NorOperator", resourceCulture);
            }
        }
        
        public static string Description_NotEqual {
            get {
                return ResourceManager.GetString("Description_NotEqual", resourceCulture);
            }
        }
        
        public static string Description_ObjectEditor {
            get {
                return ResourceManager.GetString("Description_ObjectEditor", resourceCulture);
            }
        }
        
        public static string Description_ObjectFactory {
            get {
                return ResourceManager.GetString("Description_ObjectFactory", resourceCulture);
            }
        }
        
        public static string Description_Or {
            get {
                return ResourceManager.GetString("Description_Or", resourceCulture);
            }
        }
        
        public static string Description_OrOperator {
            get {
                return ResourceManager.GetString("Description_OrOperator", resourceCulture);
            }
        }
        
        public static string Description_Oscillator {
            get {
                return ResourceManager.GetString("Description_Oscillator", resourceCulture);
            }
        }
        
        public static string Description_Output {
            get {
                return ResourceManager.GetString("Description_Output", resourceCulture);
            }
        }
        
        public static string Description_ParameterInitialiser {
            get {
                return ResourceManager.GetString("Description_ParameterInitialiser", resourceCulture);
            }
        }
        
        public static string Description_ParametersPrompt {
            get {
                return ResourceManager.GetString("Description_ParametersPrompt", resourceCulture);
            }
        }
        
        public static string Description_PathBuilder {
            get {
                return ResourceManager.GetString("Description_PathBuilder", resourceCulture);
            }
        }
        
        public static string Description_PathInfoExtractor {
            get {
                return ResourceManager.GetString("Description_PathInfoExtractor", resourceCulture);
            }
        }
        
        public static string Description_ProgramLauncher {
            get {
                return ResourceManager.GetString("Description_ProgramLauncher", resourceCulture);
            }
        }
        
        public static string Description_Project {
            get {
                return ResourceManager.GetString("Description_Project", resourceCulture);
            }
        }
        
        public static string Description_ProjectHost {
            get {
                return ResourceManager.GetString("Description_ProjectHost", resourceCulture);
            }
        }
        
        public static string Description_ProjectSignature {
            get {
                return ResourceManager.GetString("Description_ProjectSignature", resourceCulture);
            }
        }
        
        public static string Description_PropagationDelay {
            get {
                return ResourceManager.GetString("Description_PropagationDelay", resourceCulture);
            }
        }
        
        public static string Description_PropertyGetter {
            get {
                return ResourceManager.GetString("Description_PropertyGetter", resourceCulture);
            }
        }
        
        public static string Description_PropertySetter {
            get {
                return ResourceManager.GetString("Description_PropertySetter", resourceCulture);
            }
        }
        
        public static string Description_PropertyTest {
            get {
                return ResourceManager.GetString("Description_PropertyTest", resourceCulture);
            }
        }
        
        public static string Description_Queue {
            get {
                return ResourceManager.GetString("Description_Queue", resourceCulture);
            }
        }
        
        public static string Description_RandomFloat {
            get {
                return ResourceManager.GetString("Description_RandomFloat", resourceCulture);
            }
        }
        
        public static string Description_RandomInt {
            get {
                return ResourceManager.GetString("Description_RandomInt", resourceCulture);
            }
        }
        
        public static string Description_RefreshCancelling {
            get {
                return ResourceManager.GetString("Description_RefreshCancelling", resourceCulture);
            }
        }
        
        public static string Description_RefreshingProject {
            get {
                return ResourceManager.GetString("Description_RefreshingProject", resourceCulture);
            }
        }
        
        public static string Description_RemoteFeatureGroup {
            get {
                return ResourceManager.GetString("Description_RemoteFeatureGroup", resourceCulture);
            }
        }
        
        public static string Description_Repeater {
            get {
                return ResourceManager.GetString("Description_Repeater", resourceCulture);
            }
        }
        
        public static string Description_Resource {
            get {
                return ResourceManager.GetString("Description_Resource", resourceCulture);
            }
        }
        
        public static string Description_RootNodeAcquirer {
            get {
                return ResourceManager.GetString("Description_RootNodeAcquirer", resourceCulture);
            }
        }
        
        public static string Description_RowCreator {
            get {
                return ResourceManager.GetString("Description_RowCreator", resourceCulture);
            }
        }
        
        public static string Description_RowDeleter {
            get {
                return ResourceManager.GetString("Description_RowDeleter", resourceCulture);
            }
        }
        
        public static string Description_RowDisaggregator {
            get {
                return ResourceManager.GetString("Description_RowDisaggregator", resourceCulture);
            }
        }
        
        public static string Description_RuntimeMode {
            get {
                return ResourceManager.GetString("Description_RuntimeMode", resourceCulture);
            }
        }
        
        public static string Description_SeriesTest {
            get {
                return ResourceManager.GetString("Description_SeriesTest", resourceCulture);
            }
        }
        
        public static string Description_SetRowColValue {
            get {
                return ResourceManager.GetString("Description_SetRowColValue", resourceCulture);
            }
        }
        
        public static string Description_SettingsStore {
            get {
                return ResourceManager.GetString("Description_SettingsStore", resourceCulture);
            }
        }
        
        public static string Description_SignalInputConnector {
            get {
                return ResourceManager.GetString("Description_SignalInputConnector", resourceCulture);
            }
        }
        
        public static string Description_SignalOutputConnector {
            get {
                return ResourceManager.GetString("Description_SignalOutputConnector", resourceCulture);
            }
        }
        
        public static string Description_Sound {
            get {
                return ResourceManager.GetString("Description_Sound", resourceCulture);
            }
        }
        
        public static string Description_Stack {
            get {
                return ResourceManager.GetString("Description_Stack", resourceCulture);
            }
        }
        
        public static string Description_StandardDeviation {
            get {
                return ResourceManager.GetString("Description_StandardDeviation", resourceCulture);
            }
        }
        
        public static string Description_Stopwatch {
            get {
                return ResourceManager.GetString("Description_Stopwatch", resourceCulture);
            }
        }
        
        public static string Description_StringBuilder {
            get {
                return ResourceManager.GetString("Description_StringBuilder", resourceCulture);
            }
        }
        
        public static string Description_Switch {
            get {
                return ResourceManager.GetString("Description_Switch", resourceCulture);
            }
        }
        
        public static string Description_Synchroniser {
            get {
                return ResourceManager.GetString("Description_Synchroniser", resourceCulture);
            }
        }
        
        public static string Description_Test {
            get {
                return ResourceManager.GetString("Description_Test", resourceCulture);
            }
        }
        
        public static string Description_TestGate {
            get {
                return ResourceManager.GetString("Description_TestGate", resourceCulture);
            }
        }
        
        public static string Description_UncoupledUpdateInstruction {
            get {
                return ResourceManager.GetString("Description_UncoupledUpdateInstruction", resourceCulture);
            }
        }
        
        public static string Description_Unique {
            get {
                return ResourceManager.GetString("Description_Unique", resourceCulture);
            }
        }
        
        public static string Description_UnitConverter {
            get {
                return ResourceManager.GetString("Description_UnitConverter", resourceCulture);
            }
        }
        
        public static string Description_UnitsAdder {
            get {
                return ResourceManager.GetString("Description_UnitsAdder", resourceCulture);
            }
        }
        
        public static string Description_UnitsAverage {
            get {
                return ResourceManager.GetString("Description_UnitsAverage", resourceCulture);
            }
        }
        
        public static string Description_UnitsDivider {
            get {
                return ResourceManager.GetString("Description_UnitsDivider", resourceCulture);
            }
        }
        
        public static string Description_UnitsMultiplier {
            get {
                return ResourceManager.GetString("Description_UnitsMultiplier", resourceCulture);
            }
        }
        
        public static string Description_UnitsStandardDeviation {
            get {
                return ResourceManager.GetString("Description_UnitsStandardDeviation", resourceCulture);
            }
        }
        
        public static string Description_UnitsSubtractor {
            get {
                return ResourceManager.GetString("Description_UnitsSubtractor", resourceCulture);
            }
        }
        
        public static string Description_Wait {
            get {
                return ResourceManager.GetString("Description_Wait", resourceCulture);
            }
        }
        
        public static string Description_WebPageViewer {
            get {
                return ResourceManager.GetString("Description_WebPageViewer", resourceCulture);
            }
        }
        
        public static string Description_Xnor {
            get {
                return ResourceManager.GetString("Description_Xnor", resourceCulture);
            }
        }
        
        public static string Description_Xor {
            get {
                return ResourceManager.GetString("Description_Xor", resourceCulture);
            }
        }
        
        public static string Description_XorOperator {
            get {
                return ResourceManager.GetString("Description_XorOperator", resourceCulture);
            }
        }
        
        public static string DisplayName_AndOperator {
            get {
                return ResourceManager.GetString("DisplayName_AndOperator", resourceCulture);
            }
        }
        
        public static string DisplayName_Approximate {
            get {
                return ResourceManager.GetString("DisplayName_Approximate", resourceCulture);
            }
        }
        
        public static string DisplayName_Contains {
            get {
                return ResourceManager.GetString("DisplayName_Contains", resourceCulture);
            }
        }
        
        public static string DisplayName_DoesNotContain {
            get {
                return ResourceManager.GetString("DisplayName_DoesNotContain", resourceCulture);
            }
        }
        
        public static string DisplayName_DoesNotMatch {
            get {
                return ResourceManager.GetString("DisplayName_DoesNotMatch", resourceCulture);
            }
        }
        
        public static string DisplayName_Equal {
            get {
                return ResourceManager.GetString("DisplayName_Equal", resourceCulture);
            }
        }
        
        public static string DisplayName_GreaterThan {
            get {
                return ResourceManager.GetString("DisplayName_GreaterThan", resourceCulture);
            }
        }
        
        public static string DisplayName_GreaterThanOrEqual {
            get {
                return ResourceManager.GetString("DisplayName_GreaterThanOrEqual", resourceCulture);
            }
        }
        
        public static string DisplayName_IsEmpty {
            get {
                return ResourceManager.GetString("DisplayName_IsEmpty", resourceCulture);
            }
        }
        
        public static string DisplayName_IsNotEmpty {
            get {
                return ResourceManager.GetString("DisplayName_IsNotEmpty", resourceCulture);
            }
        }
        
        public static string DisplayName_IsNothing {
            get {
                return ResourceManager.GetString("DisplayName_IsNothing", resourceCulture);
            }
        }
        
        public static string DisplayName_IsNotOfType {
            get {
                return ResourceManager.GetString("DisplayName_IsNotOfType", resourceCulture);
            }
        }
        
        public static string DisplayName_IsOfType {
            get {
                return ResourceManager.GetString("DisplayName_IsOfType", resourceCulture);
            }
        }
        
        public static string DisplayName_IsSomething {
            get {
                return ResourceManager.GetString("DisplayName_IsSomething", resourceCulture);
            }
        }
        
        public static string DisplayName_LessThan {
            get {
                return ResourceManager.GetString("DisplayName_LessThan", resourceCulture);
            }
        }
        
        public static string DisplayName_LessThanOrEqual {
            get {
                return ResourceManager.GetString("DisplayName_LessThanOrEqual", resourceCulture);
            }
        }
        
        public static string DisplayName_Matches {
            get {
                return ResourceManager.GetString("DisplayName_Matches", resourceCulture);
            }
        }
        
        public static string DisplayName_ModulusEqualsZero {
            get {
                return ResourceManager.GetString("DisplayName_ModulusEqualsZero", resourceCulture);
            }
        }
        
        public static string DisplayName_NandOperator {
            get {
                return ResourceManager.GetString("DisplayName_NandOperator", resourceCulture);
            }
        }
        
        public static string DisplayName_NorOperator {
            get {
                return ResourceManager.GetString("DisplayName_NorOperator", resourceCulture);
            }
        }
        
        public static string DisplayName_NotEqual {
            get {
                return ResourceManager.GetString("DisplayName_NotEqual", resourceCulture);
            }
        }
        
        public static string DisplayName_OrOperator {
            get {
                return ResourceManager.GetString("DisplayName_OrOperator", resourceCulture);
            }
        }
        
        public static string DisplayName_XorOperator {
            get {
                return ResourceManager.GetString("DisplayName_XorOperator", resourceCulture);
            }
        }
        
        public static string EnableVisualFeedback_DescPara1 {
            get {
                return ResourceManager.GetString("EnableVisualFeedback_DescPara1", resourceCulture);
            }
        }
        
        public static string EnableVisualFeedback_DescPara2 {
            get {
                return ResourceManager.GetString("EnableVisualFeedback_DescPara2", resourceCulture);
            }
        }
        
        public static string Enum_VisualRank_ConnectionsAboveOthers {
            get {
                return ResourceManager.GetString("Enum_VisualRank_ConnectionsAboveOthers", resourceCulture);
            }
        }
        
        public static string Enum_VisualRank_OthersAboveConnections {
            get {
                return ResourceManager.GetString("Enum_VisualRank_OthersAboveConnections", resourceCulture);
            }
        }
        
        public static string ErrMsg_AbortedDuringFunctionCall {
            get {
                return ResourceManager.GetString("ErrMsg_AbortedDuringFunctionCall", resourceCulture);
            }
        }
        
        public static string ErrMsg_AggregatorMissingInputDataWithStrict {
            get {
                return ResourceManager.GetString("ErrMsg_AggregatorMissingInputDataWithStrict", resourceCulture);
            }
        }
        
        public static string ErrMsg_BothOperandsMustBeSet {
            get {
                return ResourceManager.GetString("ErrMsg_BothOperandsMustBeSet", resourceCulture);
            }
        }
        
        public static string ErrMsg_CalculationNotSet {
            get {
                return ResourceManager.GetString("ErrMsg_CalculationNotSet", resourceCulture);
            }
        }
        
        public static string ErrMsg_CannotConvertAll {
            get {
                return ResourceManager.GetString("ErrMsg_CannotConvertAll", resourceCulture);
            }
        }
        
        public static string ErrMsg_CannotDeleteDirectory {
            get {
                return ResourceManager.GetString("ErrMsg_CannotDeleteDirectory", resourceCulture);
            }
        }
        
        public static string ErrMsg_ConfigBindingProblem {
            get {
                return ResourceManager.GetString("ErrMsg_ConfigBindingProblem", resourceCulture);
            }
        }
        
        public static string ErrMsg_ContainingProjectHasNoParameters {
            get {
                return ResourceManager.GetString("ErrMsg_ContainingProjectHasNoParameters", resourceCulture);
            }
        }
        
        public static string ErrMsg_DataRowNotSet {
            get {
                return ResourceManager.GetString("ErrMsg_DataRowNotSet", resourceCulture);
            }
        }
        
        public static string ErrMsg_DataTableNotSet {
            get {
                return ResourceManager.GetString("ErrMsg_DataTableNotSet", resourceCulture);
            }
        }
        
        public static string ErrMsg_DirectoryNotFound {
            get {
                return ResourceManager.GetString("ErrMsg_DirectoryNotFound", resourceCulture);
            }
        }
        
        public static string ErrMsg_DirIsFileOrNetworkUnknown {
            get {
                return ResourceManager.GetString("ErrMsg_DirIsFileOrNetworkUnknown", resourceCulture);
            }
        }
        
        public static string ErrMsg_DisaggregatorItemCountMismatchWithStrict {
            get {
                return ResourceManager.GetString("ErrMsg_DisaggregatorItemCountMismatchWithStrict", resourceCulture);
            }
        }
        
        public static string ErrMsg_EitherPathInvalid {
            get {
                return ResourceManager.GetString("ErrMsg_EitherPathInvalid", resourceCulture);
            }
        }
        
        public static string ErrMsg_EitherPathNotSet {
            get {
                return ResourceManager.GetString("ErrMsg_EitherPathNotSet", resourceCulture);
            }
        }
        
        public static string ErrMsg_EitherPathTooLong {
            get {
                return ResourceManager.GetString("ErrMsg_EitherPathTooLong", resourceCulture);
            }
        }
        
        public static string ErrMsg_EitherSubPathNotSet {
            get {
                return ResourceManager.GetString("ErrMsg_EitherSubPathNotSet", resourceCulture);
            }
        }
        
        public static string ErrMsg_FailedRowColCast {
            get {
                return ResourceManager.GetString("ErrMsg_FailedRowColCast", resourceCulture);
            }
        }
        
        public static string ErrMsg_FailedToAcquireData {
            get {
                return ResourceManager.GetString("ErrMsg_FailedToAcquireData", resourceCulture);
            }
        }
        
        public static string ErrMsg_FailedToCreateServiceProxy {
            get {
                return ResourceManager.GetString("ErrMsg_FailedToCreateServiceProxy", resourceCulture);
            }
        }
        
        public static string ErrMsg_FailedToGetResponse {
            get {
                return ResourceManager.GetString("ErrMsg_FailedToGetResponse", resourceCulture);
            }
        }
        
        public static string ErrMsg_FailedToLoadLookupTable {
            get {
                return ResourceManager.GetString("ErrMsg_FailedToLoadLookupTable", resourceCulture);
            }
        }
        
        public static string ErrMsg_FailedToMapXToY {
            get {
                return ResourceManager.GetString("ErrMsg_FailedToMapXToY", resourceCulture);
            }
        }
        
        public static string ErrMsg_FailedToMapYToX {
            get {
                return ResourceManager.GetString("ErrMsg_FailedToMapYToX", resourceCulture);
            }
        }
        
        public static string ErrMsg_FailedToOpenFile {
            get {
                return ResourceManager.GetString("ErrMsg_FailedToOpenFile", resourceCulture);
            }
        }
        
        public static string ErrMsg_FailedToSetMemberValue {
            get {
                return ResourceManager.GetString("ErrMsg_FailedToSetMemberValue", resourceCulture);
            }
        }
        
        public static string ErrMsg_FileExistsAtDestination {
            get {
                return ResourceManager.GetString("ErrMsg_FileExistsAtDestination", resourceCulture);
            }
        }
        
        public static string ErrMsg_FileInUse {
            get {
                return ResourceManager.GetString("ErrMsg_FileInUse", resourceCulture);
            }
        }
        
        public static string ErrMsg_FileNotFound {
            get {
                return ResourceManager.GetString("ErrMsg_FileNotFound", resourceCulture);
            }
        }
        
        public static string ErrMsg_FileWritingInProgress {
            get {
                return ResourceManager.GetString("ErrMsg_FileWritingInProgress", resourceCulture);
            }
        }
        
        public static string ErrMsg_FunctionCallTimeout {
            get {
                return ResourceManager.GetString("ErrMsg_FunctionCallTimeout", resourceCulture);
            }
        }
        
        public static string ErrMsg_FunctionInvokedResponsePending {
            get {
                return ResourceManager.GetString("ErrMsg_FunctionInvokedResponsePending", resourceCulture);
            }
        }
        
        public static string ErrMsg_GetDirectoryListingFailed {
            get {
                return ResourceManager.GetString("ErrMsg_GetDirectoryListingFailed", resourceCulture);
            }
        }
        
        public static string ErrMsg_GetPropertyValueFailed {
            get {
                return ResourceManager.GetString("ErrMsg_GetPropertyValueFailed", resourceCulture);
            }
        }
        
        public static string ErrMsg_ImproperlyConfiguredLookupTableProvider {
            get {
                return ResourceManager.GetString("ErrMsg_ImproperlyConfiguredLookupTableProvider", resourceCulture);
            }
        }
        
        public static string ErrMsg_IncorrectParameters {
            get {
                return ResourceManager.GetString("ErrMsg_IncorrectParameters", resourceCulture);
            }
        }
        
        public static string ErrMsg_InsufficientDataForSDCalc {
            get {
                return ResourceManager.GetString("ErrMsg_InsufficientDataForSDCalc", resourceCulture);
            }
        }
        
        public static string ErrMsg_InsufficientPermission {
            get {
                return ResourceManager.GetString("ErrMsg_InsufficientPermission", resourceCulture);
            }
        }
        
        public static string ErrMsg_InvalidDirectory {
            get {
                return ResourceManager.GetString("ErrMsg_InvalidDirectory", resourceCulture);
            }
        }
        
        public static string ErrMsg_InvalidFactorialInputValue {
            get {
                return ResourceManager.GetString("ErrMsg_InvalidFactorialInputValue", resourceCulture);
            }
        }
        
        public static string ErrMsg_InvalidFileName {
            get {
                return ResourceManager.GetString("ErrMsg_InvalidFileName", resourceCulture);
            }
        }
        
        public static string ErrMsg_InvalidGetXCurve {
            get {
                return ResourceManager.GetString("ErrMsg_InvalidGetXCurve", resourceCulture);
            }
        }
        
        public static string ErrMsg_InvalidGetYCurve {
            get {
                return ResourceManager.GetString("ErrMsg_InvalidGetYCurve", resourceCulture);
            }
        }
        
        public static string ErrMsg_InvalidIndex {
            get {
                return ResourceManager.GetString("ErrMsg_InvalidIndex", resourceCulture);
            }
        }
        
        public static string ErrMsg_InvalidOutputChannelIndex {
            get {
                return ResourceManager.GetString("ErrMsg_InvalidOutputChannelIndex", resourceCulture);
            }
        }
        
        public static string ErrMsg_InvalidUri {
            get {
                return ResourceManager.GetString("ErrMsg_InvalidUri", resourceCulture);
            }
        }
        
        public static string ErrMsg_InvalidWebRequest {
            get {
                return ResourceManager.GetString("ErrMsg_InvalidWebRequest", resourceCulture);
            }
        }
        
        public static string ErrMsg_InwardFacingSocketNotKnown {
            get {
                return ResourceManager.GetString("ErrMsg_InwardFacingSocketNotKnown", resourceCulture);
            }
        }
        
        public static string ErrMsg_IterationInProgress {
            get {
                return ResourceManager.GetString("ErrMsg_IterationInProgress", resourceCulture);
            }
        }
        
        public static string ErrMsg_MathOperationFailed {
            get {
                return ResourceManager.GetString("ErrMsg_MathOperationFailed", resourceCulture);
            }
        }
        
        public static string ErrMsg_MethodInvokerInvokeFailed {
            get {
                return ResourceManager.GetString("ErrMsg_MethodInvokerInvokeFailed", resourceCulture);
            }
        }
        
        public static string ErrMsg_MissingMethodInvokerTarget {
            get {
                return ResourceManager.GetString("ErrMsg_MissingMethodInvokerTarget", resourceCulture);
            }
        }
        
        public static string ErrMsg_NoConfigProvider {
            get {
                return ResourceManager.GetString("ErrMsg_NoConfigProvider", resourceCulture);
            }
        }
        
        public static string ErrMsg_NoContainingProjectFound {
            get {
                return ResourceManager.GetString("ErrMsg_NoContainingProjectFound", resourceCulture);
            }
        }
        
        public static string ErrMsg_NoFileOpened {
            get {
                return ResourceManager.GetString("ErrMsg_NoFileOpened", resourceCulture);
            }
        }
        
        public static string ErrMsg_NoInputsConfigured {
            get {
                return ResourceManager.GetString("ErrMsg_NoInputsConfigured", resourceCulture);
            }
        }
        
        public static string ErrMsg_NoInterpolater {
            get {
                return ResourceManager.GetString("ErrMsg_NoInterpolater", resourceCulture);
            }
        }
        
        public static string ErrMsg_NoLoadedProject {
            get {
                return ResourceManager.GetString("ErrMsg_NoLoadedProject", resourceCulture);
            }
        }
        
        public static string ErrMsg_NoLookupTableProviderSelected {
            get {
                return ResourceManager.GetString("ErrMsg_NoLookupTableProviderSelected", resourceCulture);
            }
        }
        
        public static string ErrMsg_NoOperationSelected {
            get {
                return ResourceManager.GetString("ErrMsg_NoOperationSelected", resourceCulture);
            }
        }
        
        public static string ErrMsg_NoOutputsConfigured {
            get {
                return ResourceManager.GetString("ErrMsg_NoOutputsConfigured", resourceCulture);
            }
        }
        
        public static string ErrMsg_NoParametersWindow {
            get {
                return ResourceManager.GetString("ErrMsg_NoParametersWindow", resourceCulture);
            }
        }
        
        public static string ErrMsg_NoProvider {
            get {
                return ResourceManager.GetString("ErrMsg_NoProvider", resourceCulture);
            }
        }
        
        public static string ErrMsg_NoSchemeBinding {
            get {
                return ResourceManager.GetString("ErrMsg_NoSchemeBinding", resourceCulture);
            }
        }
        
        public static string ErrMsg_NoTestsPerformed {
            get {
                return ResourceManager.GetString("ErrMsg_NoTestsPerformed", resourceCulture);
            }
        }
        
        public static string ErrMsg_NoValuesForCalculation {
            get {
                return ResourceManager.GetString("ErrMsg_NoValuesForCalculation", resourceCulture);
            }
        }
        
        public static string ErrMsg_NoViewerWindow {
            get {
                return ResourceManager.GetString("ErrMsg_NoViewerWindow", resourceCulture);
            }
        }
        
        public static string ErrMsg_NullEnumerableSequence {
            get {
                return ResourceManager.GetString("ErrMsg_NullEnumerableSequence", resourceCulture);
            }
        }
        
        public static string ErrMsg_NullKeysNotAllowed {
            get {
                return ResourceManager.GetString("ErrMsg_NullKeysNotAllowed", resourceCulture);
            }
        }
        
        public static string ErrMsg_NullOtherEnumerableSequence {
            get {
                return ResourceManager.GetString("ErrMsg_NullOtherEnumerableSequence", resourceCulture);
            }
        }
        
        public static string ErrMsg_ObjectFactoryCreateFailed {
            get {
                return ResourceManager.GetString("ErrMsg_ObjectFactoryCreateFailed", resourceCulture);
            }
        }
        
        public static string ErrMsg_PathInvalid {
            get {
                return ResourceManager.GetString("ErrMsg_PathInvalid", resourceCulture);
            }
        }
        
        public static string ErrMsg_PathNotSet {
            get {
                return ResourceManager.GetString("ErrMsg_PathNotSet", resourceCulture);
            }
        }
        
        public static string ErrMsg_PathTooLong {
            get {
                return ResourceManager.GetString("ErrMsg_PathTooLong", resourceCulture);
            }
        }
        
        public static string ErrMsg_ProgramLaunchFailed {
            get {
                return ResourceManager.GetString("ErrMsg_ProgramLaunchFailed", resourceCulture);
            }
        }
        
        public static string ErrMsg_ProjectBeingLoaded {
            get {
                return ResourceManager.GetString("ErrMsg_ProjectBeingLoaded", resourceCulture);
            }
        }
        
        public static string ErrMsg_ProjectIncompatibleWithHost {
            get {
                return ResourceManager.GetString("ErrMsg_ProjectIncompatibleWithHost", resourceCulture);
            }
        }
        
        public static string ErrMsg_ProviderFailedToFetchResource {
            get {
                return ResourceManager.GetString("ErrMsg_ProviderFailedToFetchResource", resourceCulture);
            }
        }
        
        public static string ErrMsg_ProviderThrewError {
            get {
                return ResourceManager.GetString("ErrMsg_ProviderThrewError", resourceCulture);
            }
        }
        
        public static string ErrMsg_ReadOnlyList {
            get {
                return ResourceManager.GetString("ErrMsg_ReadOnlyList", resourceCulture);
            }
        }
        
        public static string ErrMsg_RegularExpressionNotSet {
            get {
                return ResourceManager.GetString("ErrMsg_RegularExpressionNotSet", resourceCulture);
            }
        }
        
        public static string ErrMsg_RemoteGroupSerializationFailed {
            get {
                return ResourceManager.GetString("ErrMsg_RemoteGroupSerializationFailed", resourceCulture);
            }
        }
        
        public static string ErrMsg_RemoteGroupStoppedRunning {
            get {
                return ResourceManager.GetString("ErrMsg_RemoteGroupStoppedRunning", resourceCulture);
            }
        }
        
        public static string ErrMsg_RowDeleted {
            get {
                return ResourceManager.GetString("ErrMsg_RowDeleted", resourceCulture);
            }
        }
        
        public static string ErrMsg_SetInvalidUri {
            get {
                return ResourceManager.GetString("ErrMsg_SetInvalidUri", resourceCulture);
            }
        }
        
        public static string ErrMsg_SetPropertyValueFailed {
            get {
                return ResourceManager.GetString("ErrMsg_SetPropertyValueFailed", resourceCulture);
            }
        }
        
        public static string ErrMsg_TargetDirExistsOrOnOtherVolume {
            get {
                return ResourceManager.GetString("ErrMsg_TargetDirExistsOrOnOtherVolume", resourceCulture);
            }
        }
        
        public static string ErrMsg_TargetFileOrNoSourceFile {
            get {
                return ResourceManager.GetString("ErrMsg_TargetFileOrNoSourceFile", resourceCulture);
            }
        }
        
        public static string ErrMsg_TargetNotSet {
            get {
                return ResourceManager.GetString("ErrMsg_TargetNotSet", resourceCulture);
            }
        }
        
        public static string ErrMsg_TargetObjectNotSet {
            get {
                return ResourceManager.GetString("ErrMsg_TargetObjectNotSet", resourceCulture);
            }
        }
        
        public static string ErrMsg_UnauthorisedAccess {
            get {
                return ResourceManager.GetString("ErrMsg_UnauthorisedAccess", resourceCulture);
            }
        }
        
        public static string ErrMsg_UnknownMathOperator {
            get {
                return ResourceManager.GetString("ErrMsg_UnknownMathOperator", resourceCulture);
            }
        }
        
        public static string ErrMsg_UnknownMethod {
            get {
                return ResourceManager.GetString("ErrMsg_UnknownMethod", resourceCulture);
            }
        }
    }
}
