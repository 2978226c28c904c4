#pragma warning disable 1591

namespace DALLETRA.Resources {
    
    
    public partial class TextResources {
        
        /// <summary>
        /// Every accessor in this class follows one pattern. Each read does a fresh lookup through
        /// ResourceManager using resourceCulture, and nothing is cached here. The text returned is
        /// therefore whatever that culture holds at the moment of the read.
        /// </summary>
        public static string MenuItem_StepBreakpointThreads_Name {
            get {
                // The lookup uses this string literal, not the property name. Renaming the
                // property leaves the key unchanged. Editing the literal needs a matching entry in
                // the resources under the new key.
                return ResourceManager.GetString("MenuItem_StepBreakpointThreads_Name", resourceCulture);
            }
        }
        
        /// <summary>
        /// The members are kept in case-insensitive alphabetical order of their keys. For example,
        /// Message_ entries come before MessageBox_ ones because an underscore sorts before a
        /// lowercase b. MI2 comes before Microsoft because a digit sorts before a letter.
        /// </summary>
        public static string MenuItem_StopProject_Name {
            get {
                return ResourceManager.GetString("MenuItem_StopProject_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_TestFilterNode_Name {
            get {
                return ResourceManager.GetString("MenuItem_TestFilterNode_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Tools_Name {
            get {
                return ResourceManager.GetString("MenuItem_Tools_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Tools_Options_Name {
            get {
                return ResourceManager.GetString("MenuItem_Tools_Options_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Transfer_Name {
            get {
                return ResourceManager.GetString("MenuItem_Transfer_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Transfer_ToGrandparent_Name {
            get {
                return ResourceManager.GetString("MenuItem_Transfer_ToGrandparent_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Transfer_ToSibling_Name {
            get {
                return ResourceManager.GetString("MenuItem_Transfer_ToSibling_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Trim_Name {
            get {
                return ResourceManager.GetString("MenuItem_Trim_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Undo_Name {
            get {
                return ResourceManager.GetString("MenuItem_Undo_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Ungroup_Name {
            get {
                return ResourceManager.GetString("MenuItem_Ungroup_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_View_EditToolbar_Name {
            get {
                return ResourceManager.GetString("MenuItem_View_EditToolbar_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_View_FilterToolbar_Name {
            get {
                return ResourceManager.GetString("MenuItem_View_FilterToolbar_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_View_LookupTableToolbar_Name {
            get {
                return ResourceManager.GetString("MenuItem_View_LookupTableToolbar_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_View_Name {
            get {
                return ResourceManager.GetString("MenuItem_View_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_View_NodeHierarchyToolbar_Name {
            get {
                return ResourceManager.GetString("MenuItem_View_NodeHierarchyToolbar_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_View_RuntimeToolbar_Name {
            get {
                return ResourceManager.GetString("MenuItem_View_RuntimeToolbar_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_View_StandardToolbar_Name {
            get {
                return ResourceManager.GetString("MenuItem_View_StandardToolbar_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_View_Toolbars_Name {
            get {
                return ResourceManager.GetString("MenuItem_View_Toolbars_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_View_ToolsToolbar_Name {
            get {
                return ResourceManager.GetString("MenuItem_View_ToolsToolbar_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_ViewHelp_Name {
            get {
                return ResourceManager.GetString("MenuItem_ViewHelp_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Window_Name {
            get {
                return ResourceManager.GetString("MenuItem_Window_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_Zoom_Name {
            get {
                return ResourceManager.GetString("MenuItem_Zoom_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_ZoomIn_Name {
            get {
                return ResourceManager.GetString("MenuItem_ZoomIn_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_ZoomOut_Name {
            get {
                return ResourceManager.GetString("MenuItem_ZoomOut_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_ZoomTo100Percent_Name {
            get {
                return ResourceManager.GetString("MenuItem_ZoomTo100Percent_Name", resourceCulture);
            }
        }
        
        public static string MenuItem_ZoomToSelected_Name {
            get {
                return ResourceManager.GetString("MenuItem_ZoomToSelected_Name", resourceCulture);
            }
        }
        
        /// <summary>
        /// Message_ keys start here. They are separate entries from the MessageBox_ keys below,
        /// even where the wording of a name repeats. Message_FileNotFound and
        /// MessageBox_Text_FileNotFound are two keys, and changing one does not change the other.
        /// </summary>
        public static string Message_BindingProblem {
            get {
                return ResourceManager.GetString("Message_BindingProblem", resourceCulture);
            }
        }
        
        public static string Message_CouldNotFindEndpoint {
            get {
                return ResourceManager.GetString("Message_CouldNotFindEndpoint", resourceCulture);
            }
        }
        
        public static string Message_DragToFilterCache {
            get {
                return ResourceManager.GetString("Message_DragToFilterCache", resourceCulture);
            }
        }
        
        public static string Message_EndpointConfigNameNotFound {
            get {
                return ResourceManager.GetString("Message_EndpointConfigNameNotFound", resourceCulture);
            }
        }
        
        public static string Message_FileNotFound {
            get {
                return ResourceManager.GetString("Message_FileNotFound", resourceCulture);
            }
        }
        
        public static string Message_InvalidLicenceTerminate {
            get {
                return ResourceManager.GetString("Message_InvalidLicenceTerminate", resourceCulture);
            }
        }
        
        public static string Message_NoDescriptionAvailable {
            get {
                return ResourceManager.GetString("Message_NoDescriptionAvailable", resourceCulture);
            }
        }
        
        public static string Message_NoServerLicenceFound {
            get {
                return ResourceManager.GetString("Message_NoServerLicenceFound", resourceCulture);
            }
        }
        
        public static string Message_PressAnyKey {
            get {
                return ResourceManager.GetString("Message_PressAnyKey", resourceCulture);
            }
        }
        
        public static string Message_ProjectStarting {
            get {
                return ResourceManager.GetString("Message_ProjectStarting", resourceCulture);
            }
        }
        
        public static string Message_ProjectStartupProblem {
            get {
                return ResourceManager.GetString("Message_ProjectStartupProblem", resourceCulture);
            }
        }
        
        /// <summary>
        /// MessageBox_Caption_ keys start here. The captions and the MessageBox_Text_ bodies are
        /// looked up one by one, so a caption and a body never share a key.
        /// </summary>
        public static string MessageBox_Caption_Clipboard {
            get {
                return ResourceManager.GetString("MessageBox_Caption_Clipboard", resourceCulture);
            }
        }
        
        public static string MessageBox_Caption_CompositeFilterCache {
            get {
                return ResourceManager.GetString("MessageBox_Caption_CompositeFilterCache", resourceCulture);
            }
        }
        
        public static string MessageBox_Caption_CreateFeature {
            get {
                return ResourceManager.GetString("MessageBox_Caption_CreateFeature", resourceCulture);
            }
        }
        
        public static string MessageBox_Caption_CreateProject {
            get {
                return ResourceManager.GetString("MessageBox_Caption_CreateProject", resourceCulture);
            }
        }
        
        public static string MessageBox_Caption_Explorer {
            get {
                return ResourceManager.GetString("MessageBox_Caption_Explorer", resourceCulture);
            }
        }
        
        public static string MessageBox_Caption_FailedToLoadLookupTable {
            get {
                return ResourceManager.GetString("MessageBox_Caption_FailedToLoadLookupTable", resourceCulture);
            }
        }
        
        public static string MessageBox_Caption_FailedToLoadProject {
            get {
                return ResourceManager.GetString("MessageBox_Caption_FailedToLoadProject", resourceCulture);
            }
        }
        
        public static string MessageBox_Caption_FailedToSaveLookupTable {
            get {
                return ResourceManager.GetString("MessageBox_Caption_FailedToSaveLookupTable", resourceCulture);
            }
        }
        
        public static string MessageBox_Caption_FailedToSaveProject {
            get {
                return ResourceManager.GetString("MessageBox_Caption_FailedToSaveProject", resourceCulture);
            }
        }
        
        public static string MessageBox_Caption_FeatureTransfer {
            get {
                return ResourceManager.GetString("MessageBox_Caption_FeatureTransfer", resourceCulture);
            }
        }
        
        public static string MessageBox_Caption_FilterBuilder {
            get {
                return ResourceManager.GetString("MessageBox_Caption_FilterBuilder", resourceCulture);
            }
        }
        
        public static string MessageBox_Caption_IncompatibleFilterType {
            get {
                return ResourceManager.GetString("MessageBox_Caption_IncompatibleFilterType", resourceCulture);
            }
        }
        
        public static string MessageBox_Caption_ListEditor {
            get {
                return ResourceManager.GetString("MessageBox_Caption_ListEditor", resourceCulture);
            }
        }
        
        public static string MessageBox_Caption_Password {
            get {
                return ResourceManager.GetString("MessageBox_Caption_Password", resourceCulture);
            }
        }
        
        public static string MessageBox_Caption_Print {
            get {
                return ResourceManager.GetString("MessageBox_Caption_Print", resourceCulture);
            }
        }
        
        public static string MessageBox_Caption_Properties {
            get {
                return ResourceManager.GetString("MessageBox_Caption_Properties", resourceCulture);
            }
        }
        
        public static string MessageBox_Caption_PropertyGrid {
            get {
                return ResourceManager.GetString("MessageBox_Caption_PropertyGrid", resourceCulture);
            }
        }
        
        /// <summary>
        /// The literal key is spelled exactly as this property is named. The property name, the
        /// literal and the resource entry have to stay identical to one another for the lookup to
        /// match.
        /// </summary>
        public static string MessageBox_Test_MailLogFile {
            get {
                return ResourceManager.GetString("MessageBox_Test_MailLogFile", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_ActivationRejected {
            get {
                return ResourceManager.GetString("MessageBox_Text_ActivationRejected", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_AlreadyActivated {
            get {
                return ResourceManager.GetString("MessageBox_Text_AlreadyActivated", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_CannotConvertValue {
            get {
                return ResourceManager.GetString("MessageBox_Text_CannotConvertValue", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_CannotCopy {
            get {
                return ResourceManager.GetString("MessageBox_Text_CannotCopy", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_CannotCut {
            get {
                return ResourceManager.GetString("MessageBox_Text_CannotCut", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_CannotEditPropertyValues {
            get {
                return ResourceManager.GetString("MessageBox_Text_CannotEditPropertyValues", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_CannotOpenFile {
            get {
                return ResourceManager.GetString("MessageBox_Text_CannotOpenFile", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_CannotOpenRecentProjectFile {
            get {
                return ResourceManager.GetString("MessageBox_Text_CannotOpenRecentProjectFile", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_ChangeFilterType {
            get {
                return ResourceManager.GetString("MessageBox_Text_ChangeFilterType", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_ClearFilter {
            get {
                return ResourceManager.GetString("MessageBox_Text_ClearFilter", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_ClientFilterUpdated {
            get {
                return ResourceManager.GetString("MessageBox_Text_ClientFilterUpdated", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_DatabaseAlreadyExists {
            get {
                return ResourceManager.GetString("MessageBox_Text_DatabaseAlreadyExists", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_DeleteLookupTableParameter {
            get {
                return ResourceManager.GetString("MessageBox_Text_DeleteLookupTableParameter", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_DirectoryNotFound {
            get {
                return ResourceManager.GetString("MessageBox_Text_DirectoryNotFound", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_FailedToCloneFilter {
            get {
                return ResourceManager.GetString("MessageBox_Text_FailedToCloneFilter", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_FailedToCreateInstanceFromType {
            get {
                return ResourceManager.GetString("MessageBox_Text_FailedToCreateInstanceFromType", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_FailedToLoadLookupTableMetadata {
            get {
                return ResourceManager.GetString("MessageBox_Text_FailedToLoadLookupTableMetadata", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_FailedToStartProject {
            get {
                return ResourceManager.GetString("MessageBox_Text_FailedToStartProject", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_FileNotFound {
            get {
                return ResourceManager.GetString("MessageBox_Text_FileNotFound", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_FilePathTooLong {
            get {
                return ResourceManager.GetString("MessageBox_Text_FilePathTooLong", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_IncompatibleFilterType {
            get {
                return ResourceManager.GetString("MessageBox_Text_IncompatibleFilterType", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_IncorrectPasswordSupplied {
            get {
                return ResourceManager.GetString("MessageBox_Text_IncorrectPasswordSupplied", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_InvalidFileType {
            get {
                return ResourceManager.GetString("MessageBox_Text_InvalidFileType", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_InvalidLicence {
            get {
                return ResourceManager.GetString("MessageBox_Text_InvalidLicence", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_InvalidLicenceDetails {
            get {
                return ResourceManager.GetString("MessageBox_Text_InvalidLicenceDetails", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_LookupTableDeserialisationProblem {
            get {
                return ResourceManager.GetString("MessageBox_Text_LookupTableDeserialisationProblem", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_LookupTableMetadataDefinesTooManyOutputs {
            get {
                return ResourceManager.GetString("MessageBox_Text_LookupTableMetadataDefinesTooManyOutputs", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_LookupTableMetadataSerialisationProblem {
            get {
                return ResourceManager.GetString("MessageBox_Text_LookupTableMetadataSerialisationProblem", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_NameInUse {
            get {
                return ResourceManager.GetString("MessageBox_Text_NameInUse", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_NoEditorLicenceFound {
            get {
                return ResourceManager.GetString("MessageBox_Text_NoEditorLicenceFound", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_NoLogFile {
            get {
                return ResourceManager.GetString("MessageBox_Text_NoLogFile", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_NonMatchingPasswordConfirmation {
            get {
                return ResourceManager.GetString("MessageBox_Text_NonMatchingPasswordConfirmation", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_NoServerResponse {
            get {
                return ResourceManager.GetString("MessageBox_Text_NoServerResponse", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_OldPasswordIncorrect {
            get {
                return ResourceManager.GetString("MessageBox_Text_OldPasswordIncorrect", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_OperationNotUndoable {
            get {
                return ResourceManager.GetString("MessageBox_Text_OperationNotUndoable", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_PrintRegionTooSmall {
            get {
                return ResourceManager.GetString("MessageBox_Text_PrintRegionTooSmall", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_ProjectDeserialisationProblem {
            get {
                return ResourceManager.GetString("MessageBox_Text_ProjectDeserialisationProblem", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_ProjectSerialisationProblem {
            get {
                return ResourceManager.GetString("MessageBox_Text_ProjectSerialisationProblem", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_ProjectStoppedRunning {
            get {
                return ResourceManager.GetString("MessageBox_Text_ProjectStoppedRunning", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_PropertyChangeOperationCancelled {
            get {
                return ResourceManager.GetString("MessageBox_Text_PropertyChangeOperationCancelled", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_ReadOnlyTargetDirectory {
            get {
                return ResourceManager.GetString("MessageBox_Text_ReadOnlyTargetDirectory", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_ReplaceCompositeFilter {
            get {
                return ResourceManager.GetString("MessageBox_Text_ReplaceCompositeFilter", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_ReplaceCurrentFilter {
            get {
                return ResourceManager.GetString("MessageBox_Text_ReplaceCurrentFilter", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_SaveChangesToPrompt {
            get {
                return ResourceManager.GetString("MessageBox_Text_SaveChangesToPrompt", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_TransferredFeatureNamesChanged {
            get {
                return ResourceManager.GetString("MessageBox_Text_TransferredFeatureNamesChanged", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key and the one below differ in spelling and wording, and each is a key of its own.
        /// Either can be changed or removed without affecting the other.
        /// </summary>
        public static string MessageBox_Text_UnauthorisedFileAccess {
            get {
                return ResourceManager.GetString("MessageBox_Text_UnauthorisedFileAccess", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_UnauthorizedFileWriteAccess {
            get {
                return ResourceManager.GetString("MessageBox_Text_UnauthorizedFileWriteAccess", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_UnexpectedError {
            get {
                return ResourceManager.GetString("MessageBox_Text_UnexpectedError", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_UnknownActivationServerResponse {
            get {
                return ResourceManager.GetString("MessageBox_Text_UnknownActivationServerResponse", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_UnknownDatabaseCreationError {
            get {
                return ResourceManager.GetString("MessageBox_Text_UnknownDatabaseCreationError", resourceCulture);
            }
        }
        
        public static string MessageBox_Text_UnspecifiedFileReadProblem {
            get {
                return ResourceManager.GetString("MessageBox_Text_UnspecifiedFileReadProblem", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is taken exactly as written, including its capital letters and digit.
        /// </summary>
        public static string MI2TypeSourceCategoryName {
            get {
                return ResourceManager.GetString("MI2TypeSourceCategoryName", resourceCulture);
            }
        }
        
        public static string MicrosoftTypeSourceCategoryName {
            get {
                return ResourceManager.GetString("MicrosoftTypeSourceCategoryName", resourceCulture);
            }
        }
        
        public static string MoreHelpCommandText {
            get {
                return ResourceManager.GetString("MoreHelpCommandText", resourceCulture);
            }
        }
        
        /// <summary>
        /// Name_ keys start here. Each is looked up on its own, and there is no shared prefix
        /// lookup.
        /// </summary>
        public static string Name_AndOperator {
            get {
                return ResourceManager.GetString("Name_AndOperator", resourceCulture);
            }
        }
        
        public static string Name_Approximate {
            get {
                return ResourceManager.GetString("Name_Approximate", resourceCulture);
            }
        }
        
        public static string Name_Contains {
            get {
                return ResourceManager.GetString("Name_Contains", resourceCulture);
            }
        }
        
        public static string Name_DataInputConnector {
            get {
                return ResourceManager.GetString("Name_DataInputConnector", resourceCulture);
            }
        }
        
        public static string Name_DataOutputConnector {
            get {
                return ResourceManager.GetString("Name_DataOutputConnector", resourceCulture);
            }
        }
        
        public static string Name_DoesNotContain {
            get {
                return ResourceManager.GetString("Name_DoesNotContain", resourceCulture);
            }
        }
        
        public static string Name_DoesNotMatch {
            get {
                return ResourceManager.GetString("Name_DoesNotMatch", resourceCulture);
            }
        }
        
        public static string Name_Equal {
            get {
                return ResourceManager.GetString("Name_Equal", resourceCulture);
            }
        }
        
        public static string Name_GreaterThan {
            get {
                return ResourceManager.GetString("Name_GreaterThan", resourceCulture);
            }
        }
        
        public static string Name_GreaterThanOrEqual {
            get {
                return ResourceManager.GetString("Name_GreaterThanOrEqual", resourceCulture);
            }
        }
        
        public static string Name_IsNotOfType {
            get {
                return ResourceManager.GetString("Name_IsNotOfType", resourceCulture);
            }
        }
        
        public static string Name_IsOfType {
            get {
                return ResourceManager.GetString("Name_IsOfType", resourceCulture);
            }
        }
        
        public static string Name_LessThan {
            get {
                return ResourceManager.GetString("Name_LessThan", resourceCulture);
            }
        }
        
        public static string Name_LessThanOrEqual {
            get {
                return ResourceManager.GetString("Name_LessThanOrEqual", resourceCulture);
            }
        }
        
        public static string Name_Lookup {
            get {
                return ResourceManager.GetString("Name_Lookup", resourceCulture);
            }
        }
        
        public static string Name_LookupTable {
            get {
                return ResourceManager.GetString("Name_LookupTable", resourceCulture);
            }
        }
        
        public static string Name_Matches {
            get {
                return ResourceManager.GetString("Name_Matches", resourceCulture);
            }
        }
        
        public static string Name_ModulusEqualsZero {
            get {
                return ResourceManager.GetString("Name_ModulusEqualsZero", resourceCulture);
            }
        }
        
        public static string Name_NandOperator {
            get {
                return ResourceManager.GetString("Name_NandOperator", resourceCulture);
            }
        }
        
        public static string Name_NorOperator {
            get {
                return ResourceManager.GetString("Name_NorOperator", resourceCulture);
            }
        }
        
        public static string Name_NotEqual {
            get {
                return ResourceManager.GetString("Name_NotEqual", resourceCulture);
            }
        }
        
        public static string Name_OrOperator {
            get {
                return ResourceManager.GetString("Name_OrOperator", resourceCulture);
            }
        }
        
        public static string Name_SignalInputConnector {
            get {
                return ResourceManager.GetString("Name_SignalInputConnector", resourceCulture);
            }
        }
        
        public static string Name_SignalOutputConnector {
            get {
                return ResourceManager.GetString("Name_SignalOutputConnector", resourceCulture);
            }
        }
        
        public static string Name_XorOperator {
            get {
                return ResourceManager.GetString("Name_XorOperator", resourceCulture);
            }
        }
        
        public static string NextRedoOperation_Name {
            get {
                return ResourceManager.GetString("NextRedoOperation_Name", resourceCulture);
            }
        }
        
        public static string NextUndoOperation_Name {
            get {
                return ResourceManager.GetString("NextUndoOperation_Name", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is the bare word No. Nothing in this class pairs it with any other key.
        /// </summary>
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        public static string NoMatchesFoundText {
            get {
                return ResourceManager.GetString("NoMatchesFoundText", resourceCulture);
            }
        }
        
        public static string NoParameters {
            get {
                return ResourceManager.GetString("NoParameters", resourceCulture);
            }
        }
        
        public static string NoPropertyEditing {
            get {
                return ResourceManager.GetString("NoPropertyEditing", resourceCulture);
            }
        }
        
        public static string NoResourceProviders {
            get {
                return ResourceManager.GetString("NoResourceProviders", resourceCulture);
            }
        }
        
        /// <summary>
        /// This looks up an ordinary key whose name is the word Null. It has nothing to do with a
        /// null reference or a missing value.
        /// </summary>
        public static string Null {
            get {
                return ResourceManager.GetString("Null", resourceCulture);
            }
        }
        
        public static string ObjectFactory_ConstructorN {
            get {
                return ResourceManager.GetString("ObjectFactory_ConstructorN", resourceCulture);
            }
        }
        
        public static string ObjectFactory_DefaultConstructor {
            get {
                return ResourceManager.GetString("ObjectFactory_DefaultConstructor", resourceCulture);
            }
        }
        
        public static string OpenProjectCommandText {
            get {
                return ResourceManager.GetString("OpenProjectCommandText", resourceCulture);
            }
        }
        
        /// <summary>
        /// Operand_ keys start here. Operand_Unknown is kept at the end of the block only because
        /// of alphabetical order.
        /// </summary>
        public static string Operand_AbsoluteValue {
            get {
                return ResourceManager.GetString("Operand_AbsoluteValue", resourceCulture);
            }
        }
        
        public static string Operand_Add {
            get {
                return ResourceManager.GetString("Operand_Add", resourceCulture);
            }
        }
        
        public static string Operand_ArcCosine {
            get {
                return ResourceManager.GetString("Operand_ArcCosine", resourceCulture);
            }
        }
        
        public static string Operand_ArcSine {
            get {
                return ResourceManager.GetString("Operand_ArcSine", resourceCulture);
            }
        }
        
        public static string Operand_ArcTangent {
            get {
                return ResourceManager.GetString("Operand_ArcTangent", resourceCulture);
            }
        }
        
        public static string Operand_Ceiling {
            get {
                return ResourceManager.GetString("Operand_Ceiling", resourceCulture);
            }
        }
        
        public static string Operand_Cosine {
            get {
                return ResourceManager.GetString("Operand_Cosine", resourceCulture);
            }
        }
        
        public static string Operand_DegreesToRadians {
            get {
                return ResourceManager.GetString("Operand_DegreesToRadians", resourceCulture);
            }
        }
        
        public static string Operand_Divide {
            get {
                return ResourceManager.GetString("Operand_Divide", resourceCulture);
            }
        }
        
        public static string Operand_E {
            get {
                return ResourceManager.GetString("Operand_E", resourceCulture);
            }
        }
        
        public static string Operand_Exp {
            get {
                return ResourceManager.GetString("Operand_Exp", resourceCulture);
            }
        }
        
        public static string Operand_Factorial {
            get {
                return ResourceManager.GetString("Operand_Factorial", resourceCulture);
            }
        }
        
        public static string Operand_Floor {
            get {
                return ResourceManager.GetString("Operand_Floor", resourceCulture);
            }
        }
        
        public static string Operand_HyperbolicCosine {
            get {
                return ResourceManager.GetString("Operand_HyperbolicCosine", resourceCulture);
            }
        }
        
        public static string Operand_HyperbolicSine {
            get {
                return ResourceManager.GetString("Operand_HyperbolicSine", resourceCulture);
            }
        }
        
        public static string Operand_HyperbolicTangent {
            get {
                return ResourceManager.GetString("Operand_HyperbolicTangent", resourceCulture);
            }
        }
        
        public static string Operand_Literal {
            get {
                return ResourceManager.GetString("Operand_Literal", resourceCulture);
            }
        }
        
        public static string Operand_Ln {
            get {
                return ResourceManager.GetString("Operand_Ln", resourceCulture);
            }
        }
        
        public static string Operand_Ln10 {
            get {
                return ResourceManager.GetString("Operand_Ln10", resourceCulture);
            }
        }
        
        public static string Operand_Log10 {
            get {
                return ResourceManager.GetString("Operand_Log10", resourceCulture);
            }
        }
        
        public static string Operand_Maximum {
            get {
                return ResourceManager.GetString("Operand_Maximum", resourceCulture);
            }
        }
        
        public static string Operand_Minimum {
            get {
                return ResourceManager.GetString("Operand_Minimum", resourceCulture);
            }
        }
        
        public static string Operand_Modulus {
            get {
                return ResourceManager.GetString("Operand_Modulus", resourceCulture);
            }
        }
        
        public static string Operand_Multiply {
            get {
                return ResourceManager.GetString("Operand_Multiply", resourceCulture);
            }
        }
        
        public static string Operand_Negate {
            get {
                return ResourceManager.GetString("Operand_Negate", resourceCulture);
            }
        }
        
        public static string Operand_Parameter {
            get {
                return ResourceManager.GetString("Operand_Parameter", resourceCulture);
            }
        }
        
        public static string Operand_Pi {
            get {
                return ResourceManager.GetString("Operand_Pi", resourceCulture);
            }
        }
        
        public static string Operand_RadiansToDegrees {
            get {
                return ResourceManager.GetString("Operand_RadiansToDegrees", resourceCulture);
            }
        }
        
        public static string Operand_RaiseToPower {
            get {
                return ResourceManager.GetString("Operand_RaiseToPower", resourceCulture);
            }
        }
        
        public static string Operand_Round {
            get {
                return ResourceManager.GetString("Operand_Round", resourceCulture);
            }
        }
        
        public static string Operand_Sine {
            get {
                return ResourceManager.GetString("Operand_Sine", resourceCulture);
            }
        }
        
        public static string Operand_SquareRoot {
            get {
                return ResourceManager.GetString("Operand_SquareRoot", resourceCulture);
            }
        }
        
        public static string Operand_Subtract {
            get {
                return ResourceManager.GetString("Operand_Subtract", resourceCulture);
            }
        }
        
        public static string Operand_Tangent {
            get {
                return ResourceManager.GetString("Operand_Tangent", resourceCulture);
            }
        }
        
        public static string Operand_Unknown {
            get {
                return ResourceManager.GetString("Operand_Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        /// These OperandTemplateSource_ keys sort after every Operand_ key because an underscore
        /// sorts before a lowercase t.
        /// </summary>
        public static string OperandTemplateSource_BinaryOperatorsName {
            get {
                return ResourceManager.GetString("OperandTemplateSource_BinaryOperatorsName", resourceCulture);
            }
        }
        
        public static string OperandTemplateSource_ConstantsName {
            get {
                return ResourceManager.GetString("OperandTemplateSource_ConstantsName", resourceCulture);
            }
        }
        
        public static string OperandTemplateSource_OperandsName {
            get {
                return ResourceManager.GetString("OperandTemplateSource_OperandsName", resourceCulture);
            }
        }
        
        public static string OperandTemplateSource_OperatorsName {
            get {
                return ResourceManager.GetString("OperandTemplateSource_OperatorsName", resourceCulture);
            }
        }
        
        public static string OperandTemplateSource_ParametersName {
            get {
                return ResourceManager.GetString("OperandTemplateSource_ParametersName", resourceCulture);
            }
        }
        
        public static string OperandTemplateSource_UnaryOperatorsName {
            get {
                return ResourceManager.GetString("OperandTemplateSource_UnaryOperatorsName", resourceCulture);
            }
        }
        
        public static string PrimitiveTypeSourceCategoryName {
            get {
                return ResourceManager.GetString("PrimitiveTypeSourceCategoryName", resourceCulture);
            }
        }
        
        /// <summary>
        /// This accessor returns the text exactly as it is stored, with no parsing or checks here.
        /// Any structure a caller needs from it has to be present in the stored value itself.
        /// </summary>
        public static string ProjectFileSelectorDialog_Filter {
            get {
                return ResourceManager.GetString("ProjectFileSelectorDialog_Filter", resourceCulture);
            }
        }
        
        public static string ProjectSettings_GroupName_Runtime {
            get {
                return ResourceManager.GetString("ProjectSettings_GroupName_Runtime", resourceCulture);
            }
        }
        
        public static string ProjectSettings_GroupName_Signature {
            get {
                return ResourceManager.GetString("ProjectSettings_GroupName_Signature", resourceCulture);
            }
        }
        
        public static string ProjectSettings_GroupName_Startup {
            get {
                return ResourceManager.GetString("ProjectSettings_GroupName_Startup", resourceCulture);
            }
        }
        
        public static string ProjectTemplateSource_NativeTemplatesName {
            get {
                return ResourceManager.GetString("ProjectTemplateSource_NativeTemplatesName", resourceCulture);
            }
        }
        
        public static string ProjectTemplateSource_PlugInTemplatesName {
            get {
                return ResourceManager.GetString("ProjectTemplateSource_PlugInTemplatesName", resourceCulture);
            }
        }
        
        public static string PropertyGrid_DefaultCategoryName {
            get {
                return ResourceManager.GetString("PropertyGrid_DefaultCategoryName", resourceCulture);
            }
        }
        
        /// <summary>
        /// ProviderDescription_ and ProviderName_ are kept as distinct keys for the same provider
        /// names. Renaming a provider means editing both literals and both resource entries.
        /// </summary>
        public static string ProviderDescription_MsJetConfigurationProvider {
            get {
                return ResourceManager.GetString("ProviderDescription_MsJetConfigurationProvider", resourceCulture);
            }
        }
        
        public static string ProviderDescription_SqlConfigurationProvider {
            get {
                return ResourceManager.GetString("ProviderDescription_SqlConfigurationProvider", resourceCulture);
            }
        }
        
        public static string ProviderName_MsJetConfigurationProvider {
            get {
                return ResourceManager.GetString("ProviderName_MsJetConfigurationProvider", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
