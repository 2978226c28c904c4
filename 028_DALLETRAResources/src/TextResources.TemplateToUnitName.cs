namespace DALLETRA.Resources {
    public partial class TextResources {
        
        public static string Template_UncoupledUpdateInstruction {
            get {
                return ResourceManager.GetString("Template_UncoupledUpdateInstruction", resourceCulture);
            }
        }
        
        public static string Template_Unique {
            get {
                return ResourceManager.GetString("Template_Unique", resourceCulture);
            }
        }
        
        public static string Template_UnitConverter {
            get {
                return ResourceManager.GetString("Template_UnitConverter", resourceCulture);
            }
        }
        
        public static string Template_UnitsAdder {
            get {
                return ResourceManager.GetString("Template_UnitsAdder", resourceCulture);
            }
        }
        
        public static string Template_UnitsAverage {
            get {
                return ResourceManager.GetString("Template_UnitsAverage", resourceCulture);
            }
        }
        
        public static string Template_UnitsDivider {
            get {
                return ResourceManager.GetString("Template_UnitsDivider", resourceCulture);
            }
        }
        
        public static string Template_UnitsMultiplier {
            get {
                return ResourceManager.GetString("Template_UnitsMultiplier", resourceCulture);
            }
        }
        
        public static string Template_UnitsStandardDeviation {
            get {
                return ResourceManager.GetString("Template_UnitsStandardDeviation", resourceCulture);
            }
        }
        
        public static string Template_UnitsSubtractor {
            get {
                return ResourceManager.GetString("Template_UnitsSubtractor", resourceCulture);
            }
        }
        
        public static string Template_Wait {
            get {
                return ResourceManager.GetString("Template_Wait", resourceCulture);
            }
        }
        
        public static string Template_WebPageViewer {
            get {
                return ResourceManager.GetString("Template_WebPageViewer", resourceCulture);
            }
        }
        
        public static string Template_Xnor {
            get {
                return ResourceManager.GetString("Template_Xnor", resourceCulture);
            }
        }
        
        public static string Template_Xor {
            get {
                return ResourceManager.GetString("Template_Xor", resourceCulture);
            }
        }
        
        public static string Title_About {
            get {
                return ResourceManager.GetString("Title_About", resourceCulture);
            }
        }
        
        public static string Title_BirdsEyeView {
            get {
                return ResourceManager.GetString("Title_BirdsEyeView", resourceCulture);
            }
        }
        
        public static string Title_BreakpointEditorDialog {
            get {
                return ResourceManager.GetString("Title_BreakpointEditorDialog", resourceCulture);
            }
        }
        
        public static string Title_BreakpointManager {
            get {
                return ResourceManager.GetString("Title_BreakpointManager", resourceCulture);
            }
        }
        
        public static string Title_CalculationBuilderDialog {
            get {
                return ResourceManager.GetString("Title_CalculationBuilderDialog", resourceCulture);
            }
        }
        
        public static string Title_CompositeFilterCache {
            get {
                return ResourceManager.GetString("Title_CompositeFilterCache", resourceCulture);
            }
        }
        
        public static string Title_ConfigurablePropertyValuesDialog {
            get {
                return ResourceManager.GetString("Title_ConfigurablePropertyValuesDialog", resourceCulture);
            }
        }
        
        public static string Title_ConfigurationManager {
            get {
                return ResourceManager.GetString("Title_ConfigurationManager", resourceCulture);
            }
        }
        
        public static string Title_ConnectionManager {
            get {
                return ResourceManager.GetString("Title_ConnectionManager", resourceCulture);
            }
        }
        
        public static string Title_ConnectorTray {
            get {
                return ResourceManager.GetString("Title_ConnectorTray", resourceCulture);
            }
        }
        
        public static string Title_DataSourceConfigurationProviderSelector {
            get {
                return ResourceManager.GetString("Title_DataSourceConfigurationProviderSelector", resourceCulture);
            }
        }
        
        public static string Title_Explorer {
            get {
                return ResourceManager.GetString("Title_Explorer", resourceCulture);
            }
        }
        
        public static string Title_FeatureTray {
            get {
                return ResourceManager.GetString("Title_FeatureTray", resourceCulture);
            }
        }
        
        public static string Title_FilterBuilder {
            get {
                return ResourceManager.GetString("Title_FilterBuilder", resourceCulture);
            }
        }
        
        public static string Title_FilterManagerDialog {
            get {
                return ResourceManager.GetString("Title_FilterManagerDialog", resourceCulture);
            }
        }
        
        public static string Title_FilterTray {
            get {
                return ResourceManager.GetString("Title_FilterTray", resourceCulture);
            }
        }
        
        public static string Title_FindResults {
            get {
                return ResourceManager.GetString("Title_FindResults", resourceCulture);
            }
        }
        
        public static string Title_GetProjectPassword {
            get {
                return ResourceManager.GetString("Title_GetProjectPassword", resourceCulture);
            }
        }
        
        public static string Title_LicenceManager {
            get {
                return ResourceManager.GetString("Title_LicenceManager", resourceCulture);
            }
        }
        
        public static string Title_ListEditorDialog {
            get {
                return ResourceManager.GetString("Title_ListEditorDialog", resourceCulture);
            }
        }
        
        public static string Title_LogFileListing {
            get {
                return ResourceManager.GetString("Title_LogFileListing", resourceCulture);
            }
        }
        
        public static string Title_LookupTableEditor {
            get {
                return ResourceManager.GetString("Title_LookupTableEditor", resourceCulture);
            }
        }
        
        public static string Title_ParametersEditorDialog {
            get {
                return ResourceManager.GetString("Title_ParametersEditorDialog", resourceCulture);
            }
        }
        
        public static string Title_ParametersPromptDialogue {
            get {
                return ResourceManager.GetString("Title_ParametersPromptDialogue", resourceCulture);
            }
        }
        
        public static string Title_ProgressDialog {
            get {
                return ResourceManager.GetString("Title_ProgressDialog", resourceCulture);
            }
        }
        
        public static string Title_ProjectParameterEditor {
            get {
                return ResourceManager.GetString("Title_ProjectParameterEditor", resourceCulture);
            }
        }
        
        public static string Title_ProjectSettings {
            get {
                return ResourceManager.GetString("Title_ProjectSettings", resourceCulture);
            }
        }
        
        public static string Title_ProjectTypeAndLocationDialog {
            get {
                return ResourceManager.GetString("Title_ProjectTypeAndLocationDialog", resourceCulture);
            }
        }
        
        public static string Title_ProjectTypeDialog {
            get {
                return ResourceManager.GetString("Title_ProjectTypeDialog", resourceCulture);
            }
        }
        
        public static string Title_PropertyGrid {
            get {
                return ResourceManager.GetString("Title_PropertyGrid", resourceCulture);
            }
        }
        
        public static string Title_ReentrantPathSummary {
            get {
                return ResourceManager.GetString("Title_ReentrantPathSummary", resourceCulture);
            }
        }
        
        public static string Title_RegexBuilderDialog {
            get {
                return ResourceManager.GetString("Title_RegexBuilderDialog", resourceCulture);
            }
        }
        
        public static string Title_ResourceProviderSelectorDialog {
            get {
                return ResourceManager.GetString("Title_ResourceProviderSelectorDialog", resourceCulture);
            }
        }
        
        public static string Title_RuntimeData {
            get {
                return ResourceManager.GetString("Title_RuntimeData", resourceCulture);
            }
        }
        
        public static string Title_RuntimeOutputContent {
            get {
                return ResourceManager.GetString("Title_RuntimeOutputContent", resourceCulture);
            }
        }
        
        public static string Title_SearchOptionSelector {
            get {
                return ResourceManager.GetString("Title_SearchOptionSelector", resourceCulture);
            }
        }
        
        public static string Title_SelectFeatureGroupDialog {
            get {
                return ResourceManager.GetString("Title_SelectFeatureGroupDialog", resourceCulture);
            }
        }
        
        public static string Title_SetPassword {
            get {
                return ResourceManager.GetString("Title_SetPassword", resourceCulture);
            }
        }
        
        public static string Title_SetPasswordFor {
            get {
                return ResourceManager.GetString("Title_SetPasswordFor", resourceCulture);
            }
        }
        
        public static string Title_StartPage {
            get {
                return ResourceManager.GetString("Title_StartPage", resourceCulture);
            }
        }
        
        public static string Title_TestFilter {
            get {
                return ResourceManager.GetString("Title_TestFilter", resourceCulture);
            }
        }
        
        public static string Title_TypeBrowserDialog {
            get {
                return ResourceManager.GetString("Title_TypeBrowserDialog", resourceCulture);
            }
        }
        
        public static string Title_TypeCollectionEditorDialog {
            get {
                return ResourceManager.GetString("Title_TypeCollectionEditorDialog", resourceCulture);
            }
        }
        
        public static string Title_UnitBuilderDialog {
            get {
                return ResourceManager.GetString("Title_UnitBuilderDialog", resourceCulture);
            }
        }
        
        public static string Title_UserSettingsDialog {
            get {
                return ResourceManager.GetString("Title_UserSettingsDialog", resourceCulture);
            }
        }
        
        public static string Title_WebPageViewer {
            get {
                return ResourceManager.GetString("Title_WebPageViewer", resourceCulture);
            }
        }
        
        public static string Tool_ConnectionToolName {
            get {
                return ResourceManager.GetString("Tool_ConnectionToolName", resourceCulture);
            }
        }
        
        public static string Tool_FeatureTrayToolName {
            get {
                return ResourceManager.GetString("Tool_FeatureTrayToolName", resourceCulture);
            }
        }
        
        public static string Tool_PanToolName {
            get {
                return ResourceManager.GetString("Tool_PanToolName", resourceCulture);
            }
        }
        
        public static string Tool_PointerToolName {
            get {
                return ResourceManager.GetString("Tool_PointerToolName", resourceCulture);
            }
        }
        
        public static string Tool_ZoomToolName {
            get {
                return ResourceManager.GetString("Tool_ZoomToolName", resourceCulture);
            }
        }
        
        public static string ToolTip_Add {
            get {
                return ResourceManager.GetString("ToolTip_Add", resourceCulture);
            }
        }
        
        public static string ToolTip_AddChildLookupEntry {
            get {
                return ResourceManager.GetString("ToolTip_AddChildLookupEntry", resourceCulture);
            }
        }
        
        public static string ToolTip_AddFilter {
            get {
                return ResourceManager.GetString("ToolTip_AddFilter", resourceCulture);
            }
        }
        
        public static string ToolTip_AddLookupEntry {
            get {
                return ResourceManager.GetString("ToolTip_AddLookupEntry", resourceCulture);
            }
        }
        
        public static string ToolTip_AddNull {
            get {
                return ResourceManager.GetString("ToolTip_AddNull", resourceCulture);
            }
        }
        
        public static string ToolTip_AddToCache {
            get {
                return ResourceManager.GetString("ToolTip_AddToCache", resourceCulture);
            }
        }
        
        public static string ToolTip_AdvanceNode {
            get {
                return ResourceManager.GetString("ToolTip_AdvanceNode", resourceCulture);
            }
        }
        
        public static string ToolTip_AdvanceSelected {
            get {
                return ResourceManager.GetString("ToolTip_AdvanceSelected", resourceCulture);
            }
        }
        
        public static string ToolTip_AutoLayout {
            get {
                return ResourceManager.GetString("ToolTip_AutoLayout", resourceCulture);
            }
        }
        
        public static string ToolTip_AutoPanAndZoom {
            get {
                return ResourceManager.GetString("ToolTip_AutoPanAndZoom", resourceCulture);
            }
        }
        
        public static string ToolTip_AutoSelect {
            get {
                return ResourceManager.GetString("ToolTip_AutoSelect", resourceCulture);
            }
        }
        
        public static string ToolTip_BreakpointManager {
            get {
                return ResourceManager.GetString("ToolTip_BreakpointManager", resourceCulture);
            }
        }
        
        public static string ToolTip_BringForward {
            get {
                return ResourceManager.GetString("ToolTip_BringForward", resourceCulture);
            }
        }
        
        public static string ToolTip_BringToFront {
            get {
                return ResourceManager.GetString("ToolTip_BringToFront", resourceCulture);
            }
        }
        
        public static string ToolTip_ClearAll {
            get {
                return ResourceManager.GetString("ToolTip_ClearAll", resourceCulture);
            }
        }
        
        public static string ToolTip_ClearFilterBuilder {
            get {
                return ResourceManager.GetString("ToolTip_ClearFilterBuilder", resourceCulture);
            }
        }
        
        public static string ToolTip_ConnectionManager {
            get {
                return ResourceManager.GetString("ToolTip_ConnectionManager", resourceCulture);
            }
        }
        
        public static string ToolTip_ConnectSelected {
            get {
                return ResourceManager.GetString("ToolTip_ConnectSelected", resourceCulture);
            }
        }
        
        public static string ToolTip_Copy {
            get {
                return ResourceManager.GetString("ToolTip_Copy", resourceCulture);
            }
        }
        
        public static string ToolTip_Cut {
            get {
                return ResourceManager.GetString("ToolTip_Cut", resourceCulture);
            }
        }
        
        public static string ToolTip_DeferNode {
            get {
                return ResourceManager.GetString("ToolTip_DeferNode", resourceCulture);
            }
        }
        
        public static string ToolTip_DeferSelected {
            get {
                return ResourceManager.GetString("ToolTip_DeferSelected", resourceCulture);
            }
        }
        
        public static string ToolTip_Delete {
            get {
                return ResourceManager.GetString("ToolTip_Delete", resourceCulture);
            }
        }
        
        public static string ToolTip_Demote {
            get {
                return ResourceManager.GetString("ToolTip_Demote", resourceCulture);
            }
        }
        
        public static string ToolTip_DemoteNode {
            get {
                return ResourceManager.GetString("ToolTip_DemoteNode", resourceCulture);
            }
        }
        
        public static string ToolTip_DisableAllBreakpoints {
            get {
                return ResourceManager.GetString("ToolTip_DisableAllBreakpoints", resourceCulture);
            }
        }
        
        public static string ToolTip_DisableBreakpoint {
            get {
                return ResourceManager.GetString("ToolTip_DisableBreakpoint", resourceCulture);
            }
        }
        
        public static string ToolTip_DisconnectSelected {
            get {
                return ResourceManager.GetString("ToolTip_DisconnectSelected", resourceCulture);
            }
        }
        
        public static string ToolTip_EditBreakpoint {
            get {
                return ResourceManager.GetString("ToolTip_EditBreakpoint", resourceCulture);
            }
        }
        
        public static string ToolTip_EditFilter {
            get {
                return ResourceManager.GetString("ToolTip_EditFilter", resourceCulture);
            }
        }
        
        public static string ToolTip_EnableAllBreakpoints {
            get {
                return ResourceManager.GetString("ToolTip_EnableAllBreakpoints", resourceCulture);
            }
        }
        
        public static string ToolTip_EnableBreakpoint {
            get {
                return ResourceManager.GetString("ToolTip_EnableBreakpoint", resourceCulture);
            }
        }
        
        public static string ToolTip_Exclude {
            get {
                return ResourceManager.GetString("ToolTip_Exclude", resourceCulture);
            }
        }
        
        public static string ToolTip_Explorer {
            get {
                return ResourceManager.GetString("ToolTip_Explorer", resourceCulture);
            }
        }
        
        public static string ToolTip_Extract {
            get {
                return ResourceManager.GetString("ToolTip_Extract", resourceCulture);
            }
        }
        
        public static string ToolTip_FindClient {
            get {
                return ResourceManager.GetString("ToolTip_FindClient", resourceCulture);
            }
        }
        
        public static string ToolTip_FitOnScreen {
            get {
                return ResourceManager.GetString("ToolTip_FitOnScreen", resourceCulture);
            }
        }
        
        public static string ToolTip_GoToCurrent {
            get {
                return ResourceManager.GetString("ToolTip_GoToCurrent", resourceCulture);
            }
        }
        
        public static string ToolTip_GoToNext {
            get {
                return ResourceManager.GetString("ToolTip_GoToNext", resourceCulture);
            }
        }
        
        public static string ToolTip_GoToPrevious {
            get {
                return ResourceManager.GetString("ToolTip_GoToPrevious", resourceCulture);
            }
        }
        
        public static string ToolTip_Group {
            get {
                return ResourceManager.GetString("ToolTip_Group", resourceCulture);
            }
        }
        
        public static string ToolTip_ImmutableType {
            get {
                return ResourceManager.GetString("ToolTip_ImmutableType", resourceCulture);
            }
        }
        
        public static string ToolTip_Include {
            get {
                return ResourceManager.GetString("ToolTip_Include", resourceCulture);
            }
        }
        
        public static string ToolTip_InsertOperand {
            get {
                return ResourceManager.GetString("ToolTip_InsertOperand", resourceCulture);
            }
        }
        
        public static string ToolTip_IsConfigured {
            get {
                return ResourceManager.GetString("ToolTip_IsConfigured", resourceCulture);
            }
        }
        
        public static string ToolTip_IsNotConfigured {
            get {
                return ResourceManager.GetString("ToolTip_IsNotConfigured", resourceCulture);
            }
        }
        
        public static string ToolTip_NewLookupTable {
            get {
                return ResourceManager.GetString("ToolTip_NewLookupTable", resourceCulture);
            }
        }
        
        public static string ToolTip_NewProject {
            get {
                return ResourceManager.GetString("ToolTip_NewProject", resourceCulture);
            }
        }
        
        public static string ToolTip_Nullify {
            get {
                return ResourceManager.GetString("ToolTip_Nullify", resourceCulture);
            }
        }
        
        public static string ToolTip_OpenLookupTable {
            get {
                return ResourceManager.GetString("ToolTip_OpenLookupTable", resourceCulture);
            }
        }
        
        public static string ToolTip_OpenProject {
            get {
                return ResourceManager.GetString("ToolTip_OpenProject", resourceCulture);
            }
        }
        
        public static string ToolTip_Output {
            get {
                return ResourceManager.GetString("ToolTip_Output", resourceCulture);
            }
        }
        
        public static string ToolTip_Paste {
            get {
                return ResourceManager.GetString("ToolTip_Paste", resourceCulture);
            }
        }
        
        public static string ToolTip_Pause {
            get {
                return ResourceManager.GetString("ToolTip_Pause", resourceCulture);
            }
        }
        
        public static string ToolTip_PendingOtherSelections {
            get {
                return ResourceManager.GetString("ToolTip_PendingOtherSelections", resourceCulture);
            }
        }
        
        public static string ToolTip_Print {
            get {
                return ResourceManager.GetString("ToolTip_Print", resourceCulture);
            }
        }
        
        public static string ToolTip_ProjectParameters {
            get {
                return ResourceManager.GetString("ToolTip_ProjectParameters", resourceCulture);
            }
        }
        
        public static string ToolTip_Promote {
            get {
                return ResourceManager.GetString("ToolTip_Promote", resourceCulture);
            }
        }
        
        public static string ToolTip_PromoteNode {
            get {
                return ResourceManager.GetString("ToolTip_PromoteNode", resourceCulture);
            }
        }
        
        public static string ToolTip_Properties {
            get {
                return ResourceManager.GetString("ToolTip_Properties", resourceCulture);
            }
        }
        
        public static string ToolTip_Redo {
            get {
                return ResourceManager.GetString("ToolTip_Redo", resourceCulture);
            }
        }
        
        public static string ToolTip_Refresh {
            get {
                return ResourceManager.GetString("ToolTip_Refresh", resourceCulture);
            }
        }
        
        public static string ToolTip_RemoveAllBreakpoints {
            get {
                return ResourceManager.GetString("ToolTip_RemoveAllBreakpoints", resourceCulture);
            }
        }
        
        public static string ToolTip_RemoveFilter {
            get {
                return ResourceManager.GetString("ToolTip_RemoveFilter", resourceCulture);
            }
        }
        
        public static string ToolTip_RemoveSelectedBreakpoints {
            get {
                return ResourceManager.GetString("ToolTip_RemoveSelectedBreakpoints", resourceCulture);
            }
        }
        
        public static string ToolTip_ReplaceOperand {
            get {
                return ResourceManager.GetString("ToolTip_ReplaceOperand", resourceCulture);
            }
        }
        
        public static string ToolTip_ResumeProject {
            get {
                return ResourceManager.GetString("ToolTip_ResumeProject", resourceCulture);
            }
        }
        
        public static string ToolTip_ResumeSelectedBreakpointThreads {
            get {
                return ResourceManager.GetString("ToolTip_ResumeSelectedBreakpointThreads", resourceCulture);
            }
        }
        
        public static string ToolTip_ResumeSelectedThreads {
            get {
                return ResourceManager.GetString("ToolTip_ResumeSelectedThreads", resourceCulture);
            }
        }
        
        public static string ToolTip_RunProject {
            get {
                return ResourceManager.GetString("ToolTip_RunProject", resourceCulture);
            }
        }
        
        public static string ToolTip_RuntimeData {
            get {
                return ResourceManager.GetString("ToolTip_RuntimeData", resourceCulture);
            }
        }
        
        public static string ToolTip_Save {
            get {
                return ResourceManager.GetString("ToolTip_Save", resourceCulture);
            }
        }
        
        public static string ToolTip_SaveAs {
            get {
                return ResourceManager.GetString("ToolTip_SaveAs", resourceCulture);
            }
        }
        
        public static string ToolTip_SendBackward {
            get {
                return ResourceManager.GetString("ToolTip_SendBackward", resourceCulture);
            }
        }
        
        public static string ToolTip_SendToBack {
            get {
                return ResourceManager.GetString("ToolTip_SendToBack", resourceCulture);
            }
        }
        
        public static string ToolTip_Set {
            get {
                return ResourceManager.GetString("ToolTip_Set", resourceCulture);
            }
        }
        
        public static string ToolTip_SetBreakpoint {
            get {
                return ResourceManager.GetString("ToolTip_SetBreakpoint", resourceCulture);
            }
        }
        
        public static string ToolTip_SetClientFilter {
            get {
                return ResourceManager.GetString("ToolTip_SetClientFilter", resourceCulture);
            }
        }
        
        public static string ToolTip_StepAllThreads {
            get {
                return ResourceManager.GetString("ToolTip_StepAllThreads", resourceCulture);
            }
        }
        
        public static string ToolTip_StepBreakpointThreads {
            get {
                return ResourceManager.GetString("ToolTip_StepBreakpointThreads", resourceCulture);
            }
        }
        
        public static string ToolTip_StepSelectedBreakpointThreads {
            get {
                return ResourceManager.GetString("ToolTip_StepSelectedBreakpointThreads", resourceCulture);
            }
        }
        
        public static string ToolTip_StepSelectedThreads {
            get {
                return ResourceManager.GetString("ToolTip_StepSelectedThreads", resourceCulture);
            }
        }
        
        public static string ToolTip_Stop {
            get {
                return ResourceManager.GetString("ToolTip_Stop", resourceCulture);
            }
        }
        
        public static string ToolTip_TestNodeFilter {
            get {
                return ResourceManager.GetString("ToolTip_TestNodeFilter", resourceCulture);
            }
        }
        
        public static string ToolTip_ToggleWordWrap {
            get {
                return ResourceManager.GetString("ToolTip_ToggleWordWrap", resourceCulture);
            }
        }
        
        public static string ToolTip_Trim {
            get {
                return ResourceManager.GetString("ToolTip_Trim", resourceCulture);
            }
        }
        
        public static string ToolTip_Undo {
            get {
                return ResourceManager.GetString("ToolTip_Undo", resourceCulture);
            }
        }
        
        public static string ToolTip_Ungroup {
            get {
                return ResourceManager.GetString("ToolTip_Ungroup", resourceCulture);
            }
        }
        
        public static string TypeBrowserDialogSetButtonCaption {
            get {
                return ResourceManager.GetString("TypeBrowserDialogSetButtonCaption", resourceCulture);
            }
        }
        
        public static string UIApplicationName {
            get {
                return ResourceManager.GetString("UIApplicationName", resourceCulture);
            }
        }
        
        public static string UndoableAction_AddFeature {
            get {
                return ResourceManager.GetString("UndoableAction_AddFeature", resourceCulture);
            }
        }
        
        public static string UndoableAction_AddInwardFacingConnector {
            get {
                return ResourceManager.GetString("UndoableAction_AddInwardFacingConnector", resourceCulture);
            }
        }
        
        public static string UndoableAction_AddLimitableFilter {
            get {
                return ResourceManager.GetString("UndoableAction_AddLimitableFilter", resourceCulture);
            }
        }
        
        public static string UndoableAction_AdvanceConnections {
            get {
                return ResourceManager.GetString("UndoableAction_AdvanceConnections", resourceCulture);
            }
        }
        
        public static string UndoableAction_AutoLayout {
            get {
                return ResourceManager.GetString("UndoableAction_AutoLayout", resourceCulture);
            }
        }
        
        public static string UndoableAction_BringSelectedItemsForward {
            get {
                return ResourceManager.GetString("UndoableAction_BringSelectedItemsForward", resourceCulture);
            }
        }
        
        public static string UndoableAction_BringSelectedItemsToFront {
            get {
                return ResourceManager.GetString("UndoableAction_BringSelectedItemsToFront", resourceCulture);
            }
        }
        
        public static string UndoableAction_ChangeConnectionNumber {
            get {
                return ResourceManager.GetString("UndoableAction_ChangeConnectionNumber", resourceCulture);
            }
        }
        
        public static string UndoableAction_ChangeConnectorUserName {
            get {
                return ResourceManager.GetString("UndoableAction_ChangeConnectorUserName", resourceCulture);
            }
        }
        
        public static string UndoableAction_ChangeFeatureName {
            get {
                return ResourceManager.GetString("UndoableAction_ChangeFeatureName", resourceCulture);
            }
        }
        
        public static string UndoableAction_ChangeProjectParameterProperty {
            get {
                return ResourceManager.GetString("UndoableAction_ChangeProjectParameterProperty", resourceCulture);
            }
        }
        
        public static string UndoableAction_ChangePropertyValue {
            get {
                return ResourceManager.GetString("UndoableAction_ChangePropertyValue", resourceCulture);
            }
        }
        
        public static string UndoableAction_ChangeZOrder {
            get {
                return ResourceManager.GetString("UndoableAction_ChangeZOrder", resourceCulture);
            }
        }
        
        public static string UndoableAction_ConnectToSelected {
            get {
                return ResourceManager.GetString("UndoableAction_ConnectToSelected", resourceCulture);
            }
        }
        
        public static string UndoableAction_CreateConnection {
            get {
                return ResourceManager.GetString("UndoableAction_CreateConnection", resourceCulture);
            }
        }
        
        public static string UndoableAction_CreateGroup {
            get {
                return ResourceManager.GetString("UndoableAction_CreateGroup", resourceCulture);
            }
        }
        
        public static string UndoableAction_CreateRemoteGroup {
            get {
                return ResourceManager.GetString("UndoableAction_CreateRemoteGroup", resourceCulture);
            }
        }
        
        public static string UndoableAction_DeferConnections {
            get {
                return ResourceManager.GetString("UndoableAction_DeferConnections", resourceCulture);
            }
        }
        
        public static string UndoableAction_DeleteConnection {
            get {
                return ResourceManager.GetString("UndoableAction_DeleteConnection", resourceCulture);
            }
        }
        
        public static string UndoableAction_DeleteSelectedItems {
            get {
                return ResourceManager.GetString("UndoableAction_DeleteSelectedItems", resourceCulture);
            }
        }
        
        public static string UndoableAction_Disconnect {
            get {
                return ResourceManager.GetString("UndoableAction_Disconnect", resourceCulture);
            }
        }
        
        public static string UndoableAction_DisconnectConnectors {
            get {
                return ResourceManager.GetString("UndoableAction_DisconnectConnectors", resourceCulture);
            }
        }
        
        public static string UndoableAction_DisconnectFeatures {
            get {
                return ResourceManager.GetString("UndoableAction_DisconnectFeatures", resourceCulture);
            }
        }
        
        public static string UndoableAction_DisconnectFromSelected {
            get {
                return ResourceManager.GetString("UndoableAction_DisconnectFromSelected", resourceCulture);
            }
        }
        
        public static string UndoableAction_ExcludeConnectors {
            get {
                return ResourceManager.GetString("UndoableAction_ExcludeConnectors", resourceCulture);
            }
        }
        
        public static string UndoableAction_ExcludeInwardFacingConnectors {
            get {
                return ResourceManager.GetString("UndoableAction_ExcludeInwardFacingConnectors", resourceCulture);
            }
        }
        
        public static string UndoableAction_ImportProject {
            get {
                return ResourceManager.GetString("UndoableAction_ImportProject", resourceCulture);
            }
        }
        
        public static string UndoableAction_IncludeConnectors {
            get {
                return ResourceManager.GetString("UndoableAction_IncludeConnectors", resourceCulture);
            }
        }
        
        public static string UndoableAction_IncludeInwardFacingConnectors {
            get {
                return ResourceManager.GetString("UndoableAction_IncludeInwardFacingConnectors", resourceCulture);
            }
        }
        
        public static string UndoableAction_ManageConnectorConfiguration {
            get {
                return ResourceManager.GetString("UndoableAction_ManageConnectorConfiguration", resourceCulture);
            }
        }
        
        public static string UndoableAction_MoveItem {
            get {
                return ResourceManager.GetString("UndoableAction_MoveItem", resourceCulture);
            }
        }
        
        public static string UndoableAction_MoveItems {
            get {
                return ResourceManager.GetString("UndoableAction_MoveItems", resourceCulture);
            }
        }
        
        public static string UndoableAction_MovePlug {
            get {
                return ResourceManager.GetString("UndoableAction_MovePlug", resourceCulture);
            }
        }
        
        public static string UndoableAction_MoveSocket {
            get {
                return ResourceManager.GetString("UndoableAction_MoveSocket", resourceCulture);
            }
        }
        
        public static string UndoableAction_Paste {
            get {
                return ResourceManager.GetString("UndoableAction_Paste", resourceCulture);
            }
        }
        
        public static string UndoableAction_RemoveFeature {
            get {
                return ResourceManager.GetString("UndoableAction_RemoveFeature", resourceCulture);
            }
        }
        
        public static string UndoableAction_RemoveInwardFacingConnector {
            get {
                return ResourceManager.GetString("UndoableAction_RemoveInwardFacingConnector", resourceCulture);
            }
        }
        
        public static string UndoableAction_RemoveLimitableFilter {
            get {
                return ResourceManager.GetString("UndoableAction_RemoveLimitableFilter", resourceCulture);
            }
        }
        
        public static string UndoableAction_ReplaceFeature {
            get {
                return ResourceManager.GetString("UndoableAction_ReplaceFeature", resourceCulture);
            }
        }
        
        public static string UndoableAction_RerouteAllConnections {
            get {
                return ResourceManager.GetString("UndoableAction_RerouteAllConnections", resourceCulture);
            }
        }
        
        public static string UndoableAction_RerouteConnections {
            get {
                return ResourceManager.GetString("UndoableAction_RerouteConnections", resourceCulture);
            }
        }
        
        public static string UndoableAction_RerouteConnectorConnections {
            get {
                return ResourceManager.GetString("UndoableAction_RerouteConnectorConnections", resourceCulture);
            }
        }
        
        public static string UndoableAction_ReshapeConnection {
            get {
                return ResourceManager.GetString("UndoableAction_ReshapeConnection", resourceCulture);
            }
        }
        
        public static string UndoableAction_RevertConnectorName {
            get {
                return ResourceManager.GetString("UndoableAction_RevertConnectorName", resourceCulture);
            }
        }
        
        public static string UndoableAction_SendSelectedItemsBackward {
            get {
                return ResourceManager.GetString("UndoableAction_SendSelectedItemsBackward", resourceCulture);
            }
        }
        
        public static string UndoableAction_SendSelectedItemsToBack {
            get {
                return ResourceManager.GetString("UndoableAction_SendSelectedItemsToBack", resourceCulture);
            }
        }
        
        public static string UndoableAction_TransferFeatures {
            get {
                return ResourceManager.GetString("UndoableAction_TransferFeatures", resourceCulture);
            }
        }
        
        public static string UndoableAction_TrimGroups {
            get {
                return ResourceManager.GetString("UndoableAction_TrimGroups", resourceCulture);
            }
        }
        
        public static string UndoableAction_UngroupSelectedGroups {
            get {
                return ResourceManager.GetString("UndoableAction_UngroupSelectedGroups", resourceCulture);
            }
        }
        
        public static string UndoableAction_UpdateLimitableFilter {
            get {
                return ResourceManager.GetString("UndoableAction_UpdateLimitableFilter", resourceCulture);
            }
        }
        
        public static string UndoActionCountDescription {
            get {
                return ResourceManager.GetString("UndoActionCountDescription", resourceCulture);
            }
        }
        
        public static string UnhandledThreadCoordinatorExceptionMessage {
            get {
                return ResourceManager.GetString("UnhandledThreadCoordinatorExceptionMessage", resourceCulture);
            }
        }
        
        public static string UnitName_Acre {
            get {
                return ResourceManager.GetString("UnitName_Acre", resourceCulture);
            }
        }
    }
}
