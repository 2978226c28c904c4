/*
 * Exposes a set of culture-specific text strings as static read-only properties. Each property
 * fetches its text by a fixed key through the class's ResourceManager, using the class's
 * resourceCulture. No state is kept here beyond those two class members: every read of a property
 * does a fresh lookup and returns the result unchanged. The properties are independent of one
 * another, need no call order, and differ only in their key literal, which in each case is the
 * property's own name.
 */
namespace DALLETRA.Resources {
    public partial class TextResources {
        
        /// <summary>
        /// Every getter below has this same shape: a static property with no setter, whose body is
        /// one GetString call taking a string literal copied from the property name and the shared
        /// resourceCulture. The compiler treats the property name and the key as separate things.
        /// Renaming a property leaves its key unchanged, while editing a key literal alone points
        /// the getter at a different resource entry.
        /// </summary>
        public static string ErrMsg_UnspecifiedFileError {
            get {
                // The result of GetString is returned as is, with no null check, trimming or
                // default, so callers receive whatever the lookup gives for this key and culture.
                return ResourceManager.GetString("ErrMsg_UnspecifiedFileError", resourceCulture);
            }
        }
        
        /// <summary>
        /// No backing field caches the text, so each read of ErrMsg_UriNotSet repeats the lookup.
        /// Code that reads the same property inside a loop of 1,000 iterations performs 1,000
        /// lookups unless it keeps the value in a local.
        /// </summary>
        public static string ErrMsg_UriNotSet {
            get {
                // resourceCulture is read at the moment of each call, not captured once, so the
                // text returned here follows whatever value that member holds when the property is
                // read.
                return ResourceManager.GetString("ErrMsg_UriNotSet", resourceCulture);
            }
        }
        
        /// <summary>
        /// With no setter, the text behind ErrMsg_ValueTypesNotAllowed can change only through the
        /// resource data for this key or the culture passed with the lookup. Calling code can never
        /// assign it.
        /// </summary>
        public static string ErrMsg_ValueTypesNotAllowed {
            get {
                return ResourceManager.GetString("ErrMsg_ValueTypesNotAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        /// FailedTransmissionErrorText carries neither the ErrMsg_ nor the FCD_ prefix used around
        /// it, but its lookup works the same way. The key is exactly the property name, so the
        /// resource entry must carry that unprefixed name.
        /// </summary>
        public static string FailedTransmissionErrorText {
            get {
                return ResourceManager.GetString("FailedTransmissionErrorText", resourceCulture);
            }
        }
        
        /// <summary>
        /// The FCD_AdvancedItemList_ entries, from here through FCD_AdvancedItemList_Value, share
        /// one prefix but no state. Each is looked up on its own, so adding or removing one member
        /// of the group affects no other.
        /// </summary>
        public static string FCD_AdvancedItemList_GetIndex {
            get {
                return ResourceManager.GetString("FCD_AdvancedItemList_GetIndex", resourceCulture);
            }
        }
        
        public static string FCD_AdvancedItemList_GetValue {
            get {
                return ResourceManager.GetString("FCD_AdvancedItemList_GetValue", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_AdvancedItemList_Index and FCD_AdvancedItemList_GetIndex are distinct keys despite
        /// sharing the word Index. Swapping the two literals would swap the texts callers see, with
        /// no compile error.
        /// </summary>
        public static string FCD_AdvancedItemList_Index {
            get {
                return ResourceManager.GetString("FCD_AdvancedItemList_Index", resourceCulture);
            }
        }
        
        public static string FCD_AdvancedItemList_Insert {
            get {
                return ResourceManager.GetString("FCD_AdvancedItemList_Insert", resourceCulture);
            }
        }
        
        /// <summary>
        /// As with the other entries, FCD_AdvancedItemList_RemoveAt resolves only when a resource
        /// entry with exactly this name exists for the lookup to find.
        /// </summary>
        public static string FCD_AdvancedItemList_RemoveAt {
            get {
                return ResourceManager.GetString("FCD_AdvancedItemList_RemoveAt", resourceCulture);
            }
        }
        
        public static string FCD_AdvancedItemList_SetList {
            get {
                return ResourceManager.GetString("FCD_AdvancedItemList_SetList", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_AdvancedItemList_SetValue and FCD_AdvancedItemList_Value differ only by the Set
        /// prefix in the key. The lookup is by whole name, so neither can stand in for the other.
        /// </summary>
        public static string FCD_AdvancedItemList_SetValue {
            get {
                return ResourceManager.GetString("FCD_AdvancedItemList_SetValue", resourceCulture);
            }
        }
        
        public static string FCD_AdvancedItemList_Value {
            get {
                return ResourceManager.GetString("FCD_AdvancedItemList_Value", resourceCulture);
            }
        }
        
        /// <summary>
        /// The FCD_Aggregator_ pair is the first of many groups that pair an action or input name
        /// with an _Out name. The shape creates no link between the two, and each key is fetched
        /// separately.
        /// </summary>
        public static string FCD_Aggregator_Collate {
            get {
                return ResourceManager.GetString("FCD_Aggregator_Collate", resourceCulture);
            }
        }
        
        public static string FCD_Aggregator_Out {
            get {
                return ResourceManager.GetString("FCD_Aggregator_Out", resourceCulture);
            }
        }
        
        /// <summary>
        /// The FCD_AttachedPropertyCoordinator_, FCD_AttachedPropertyGetter_,
        /// FCD_AttachedPropertySetter_ and FCD_AttachedPropertyTest_ entries share a stem but are
        /// separate prefixes. Nothing here maps one prefix onto another, so the Getter text is
        /// reached only through a Getter property.
        /// </summary>
        public static string FCD_AttachedPropertyCoordinator_PropertyName {
            get {
                return ResourceManager.GetString("FCD_AttachedPropertyCoordinator_PropertyName", resourceCulture);
            }
        }
        
        public static string FCD_AttachedPropertyCoordinator_Target {
            get {
                return ResourceManager.GetString("FCD_AttachedPropertyCoordinator_Target", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_AttachedPropertyGetter_NotFound returns text only. The getter itself performs no
        /// search, and its result does not depend on any target or property name.
        /// </summary>
        public static string FCD_AttachedPropertyGetter_NotFound {
            get {
                return ResourceManager.GetString("FCD_AttachedPropertyGetter_NotFound", resourceCulture);
            }
        }
        
        public static string FCD_AttachedPropertyGetter_Out {
            get {
                return ResourceManager.GetString("FCD_AttachedPropertyGetter_Out", resourceCulture);
            }
        }
        
        public static string FCD_AttachedPropertySetter_Set {
            get {
                return ResourceManager.GetString("FCD_AttachedPropertySetter_Set", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_AttachedPropertyTest_PropertyName and FCD_AttachedPropertyCoordinator_PropertyName
        /// end alike but are separate keys, so each resource entry can hold different text.
        /// </summary>
        public static string FCD_AttachedPropertyTest_PropertyName {
            get {
                return ResourceManager.GetString("FCD_AttachedPropertyTest_PropertyName", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_BlindUnitConverter_Symbol is the only entry with its prefix in this set. A lone key
        /// is looked up exactly like a grouped one.
        /// </summary>
        public static string FCD_BlindUnitConverter_Symbol {
            get {
                return ResourceManager.GetString("FCD_BlindUnitConverter_Symbol", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_Calculator_A through FCD_Calculator_Result are five separate lookups. Reading all
        /// five for one display makes five GetString calls, and the texts come from one culture
        /// only if resourceCulture does not change between those reads.
        /// </summary>
        public static string FCD_Calculator_A {
            get {
                return ResourceManager.GetString("FCD_Calculator_A", resourceCulture);
            }
        }
        
        public static string FCD_Calculator_B {
            get {
                return ResourceManager.GetString("FCD_Calculator_B", resourceCulture);
            }
        }
        
        public static string FCD_Calculator_Calculate {
            get {
                return ResourceManager.GetString("FCD_Calculator_Calculate", resourceCulture);
            }
        }
        
        public static string FCD_Calculator_Operator {
            get {
                return ResourceManager.GetString("FCD_Calculator_Operator", resourceCulture);
            }
        }
        
        public static string FCD_Calculator_Result {
            get {
                return ResourceManager.GetString("FCD_Calculator_Result", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_Cast_ and FCD_EnumerableCast_ both have Failed, In and Out entries. The keys differ
        /// by the Enumerable stem, so each name resolves to its own text, even where two of them
        /// read alike in a given culture.
        /// </summary>
        public static string FCD_Cast_Failed {
            get {
                return ResourceManager.GetString("FCD_Cast_Failed", resourceCulture);
            }
        }
        
        public static string FCD_Cast_In {
            get {
                return ResourceManager.GetString("FCD_Cast_In", resourceCulture);
            }
        }
        
        public static string FCD_Cast_Out {
            get {
                return ResourceManager.GetString("FCD_Cast_Out", resourceCulture);
            }
        }
        
        /// <summary>
        /// The two FCD_ChangeIndicator_ keys are fetched independently. Nothing here compares or
        /// tracks values between reads, and each property is a single lookup.
        /// </summary>
        public static string FCD_ChangeIndicator_Changed {
            get {
                return ResourceManager.GetString("FCD_ChangeIndicator_Changed", resourceCulture);
            }
        }
        
        public static string FCD_ChangeIndicator_Input {
            get {
                return ResourceManager.GetString("FCD_ChangeIndicator_Input", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_Clock_Interval, like its neighbour FCD_Clock_Fired, returns text only. The getter
        /// performs no parsing or conversion of that text into a number or time span.
        /// </summary>
        public static string FCD_Clock_Fired {
            get {
                return ResourceManager.GetString("FCD_Clock_Fired", resourceCulture);
            }
        }
        
        public static string FCD_Clock_Interval {
            get {
                return ResourceManager.GetString("FCD_Clock_Interval", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_ColDisaggregator_In and FCD_Collection_Set are each single-member groups. Their keys
        /// are used exactly as written, including the abbreviated stem in the first.
        /// </summary>
        public static string FCD_ColDisaggregator_In {
            get {
                return ResourceManager.GetString("FCD_ColDisaggregator_In", resourceCulture);
            }
        }
        
        public static string FCD_Collection_Set {
            get {
                return ResourceManager.GetString("FCD_Collection_Set", resourceCulture);
            }
        }
        
        /// <summary>
        /// The six FCD_Comparer_ keys include FCD_Comparer_A_EQ_B, FCD_Comparer_A_GT_B and
        /// FCD_Comparer_A_LT_B. In these, the inner underscores and capitals are part of the key,
        /// and the literal copies the property name character for character, casing included.
        /// </summary>
        public static string FCD_Comparer_A {
            get {
                return ResourceManager.GetString("FCD_Comparer_A", resourceCulture);
            }
        }
        
        public static string FCD_Comparer_A_EQ_B {
            get {
                return ResourceManager.GetString("FCD_Comparer_A_EQ_B", resourceCulture);
            }
        }
        
        public static string FCD_Comparer_A_GT_B {
            get {
                return ResourceManager.GetString("FCD_Comparer_A_GT_B", resourceCulture);
            }
        }
        
        public static string FCD_Comparer_A_LT_B {
            get {
                return ResourceManager.GetString("FCD_Comparer_A_LT_B", resourceCulture);
            }
        }
        
        public static string FCD_Comparer_B {
            get {
                return ResourceManager.GetString("FCD_Comparer_B", resourceCulture);
            }
        }
        
        public static string FCD_Comparer_Compare {
            get {
                return ResourceManager.GetString("FCD_Comparer_Compare", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_ConnectorAdapter_In and FCD_ConnectorAdapter_Out share their In and Out suffixes
        /// with many other groups. The prefix alone keeps each key distinct, so removing the prefix
        /// from a literal would make it collide with nothing here but would match a different
        /// resource entry name.
        /// </summary>
        public static string FCD_ConnectorAdapter_In {
            get {
                return ResourceManager.GetString("FCD_ConnectorAdapter_In", resourceCulture);
            }
        }
        
        public static string FCD_ConnectorAdapter_Out {
            get {
                return ResourceManager.GetString("FCD_ConnectorAdapter_Out", resourceCulture);
            }
        }
        
        /// <summary>
        /// The FCD_ConnectorHost_ entries Enable and Error are read independently. Changing
        /// resourceCulture between the two reads can return them in different cultures.
        /// </summary>
        public static string FCD_ConnectorHost_Enable {
            get {
                return ResourceManager.GetString("FCD_ConnectorHost_Enable", resourceCulture);
            }
        }
        
        public static string FCD_ConnectorHost_Error {
            get {
                return ResourceManager.GetString("FCD_ConnectorHost_Error", resourceCulture);
            }
        }
        
        /// <summary>
        /// The three FCD_ContinuousLoop_ keys, Out, Start and Stop, are plain lookups. Reading them
        /// starts, stops or runs nothing.
        /// </summary>
        public static string FCD_ContinuousLoop_Out {
            get {
                return ResourceManager.GetString("FCD_ContinuousLoop_Out", resourceCulture);
            }
        }
        
        public static string FCD_ContinuousLoop_Start {
            get {
                return ResourceManager.GetString("FCD_ContinuousLoop_Start", resourceCulture);
            }
        }
        
        public static string FCD_ContinuousLoop_Stop {
            get {
                return ResourceManager.GetString("FCD_ContinuousLoop_Stop", resourceCulture);
            }
        }
        
        /// <summary>
        /// The FCD_ConverterBase_ entries carry a Base stem in the key. Here the key is only a name
        /// used for lookup, and nothing in these getters ties it to any type.
        /// </summary>
        public static string FCD_ConverterBase_Convert {
            get {
                return ResourceManager.GetString("FCD_ConverterBase_Convert", resourceCulture);
            }
        }
        
        public static string FCD_ConverterBase_Failed {
            get {
                return ResourceManager.GetString("FCD_ConverterBase_Failed", resourceCulture);
            }
        }
        
        public static string FCD_ConverterBase_Out {
            get {
                return ResourceManager.GetString("FCD_ConverterBase_Out", resourceCulture);
            }
        }
        
        /// <summary>
        /// Four FCD_Counter_ lookups follow. Count, Increment, Max and MaxReached each cost one
        /// lookup per read, and none shares a cache with the others.
        /// </summary>
        public static string FCD_Counter_Count {
            get {
                return ResourceManager.GetString("FCD_Counter_Count", resourceCulture);
            }
        }
        
        public static string FCD_Counter_Increment {
            get {
                return ResourceManager.GetString("FCD_Counter_Increment", resourceCulture);
            }
        }
        
        public static string FCD_Counter_Max {
            get {
                return ResourceManager.GetString("FCD_Counter_Max", resourceCulture);
            }
        }
        
        public static string FCD_Counter_MaxReached {
            get {
                return ResourceManager.GetString("FCD_Counter_MaxReached", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_CoupledUpdateInstruction_TableName is the only key with its prefix. It returns label
        /// text and performs no table access of any kind.
        /// </summary>
        public static string FCD_CoupledUpdateInstruction_TableName {
            get {
                return ResourceManager.GetString("FCD_CoupledUpdateInstruction_TableName", resourceCulture);
            }
        }
        
        /// <summary>
        /// The three FCD_CurrentDateTime_ getters read no clock. GetNow, GetToday and Output are
        /// only keys into the resources, and their results depend solely on the stored text and
        /// resourceCulture.
        /// </summary>
        public static string FCD_CurrentDateTime_GetNow {
            get {
                return ResourceManager.GetString("FCD_CurrentDateTime_GetNow", resourceCulture);
            }
        }
        
        public static string FCD_CurrentDateTime_GetToday {
            get {
                return ResourceManager.GetString("FCD_CurrentDateTime_GetToday", resourceCulture);
            }
        }
        
        public static string FCD_CurrentDateTime_Output {
            get {
                return ResourceManager.GetString("FCD_CurrentDateTime_Output", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_Curve_GetX and FCD_Curve_X are separate keys, as are FCD_Curve_GetY and FCD_Curve_Y.
        /// Changing one literal to match its partner would make both properties return the same
        /// text.
        /// </summary>
        public static string FCD_Curve_GetX {
            get {
                return ResourceManager.GetString("FCD_Curve_GetX", resourceCulture);
            }
        }
        
        public static string FCD_Curve_GetY {
            get {
                return ResourceManager.GetString("FCD_Curve_GetY", resourceCulture);
            }
        }
        
        public static string FCD_Curve_Points {
            get {
                return ResourceManager.GetString("FCD_Curve_Points", resourceCulture);
            }
        }
        
        public static string FCD_Curve_X {
            get {
                return ResourceManager.GetString("FCD_Curve_X", resourceCulture);
            }
        }
        
        public static string FCD_Curve_Y {
            get {
                return ResourceManager.GetString("FCD_Curve_Y", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_DatabaseQuery_Result and FCD_DataSource_Result further down end alike. They remain
        /// two keys, each with its own resource entry.
        /// </summary>
        public static string FCD_DatabaseQuery_Result {
            get {
                return ResourceManager.GetString("FCD_DatabaseQuery_Result", resourceCulture);
            }
        }
        
        public static string FCD_DataExpander_In {
            get {
                return ResourceManager.GetString("FCD_DataExpander_In", resourceCulture);
            }
        }
        
        /// <summary>
        /// The three FCD_DataInstructionBase_ entries, Create, Instruction and Name, create nothing
        /// when read. Each is a single lookup whose result passes straight to the caller.
        /// </summary>
        public static string FCD_DataInstructionBase_Create {
            get {
                return ResourceManager.GetString("FCD_DataInstructionBase_Create", resourceCulture);
            }
        }
        
        public static string FCD_DataInstructionBase_Instruction {
            get {
                return ResourceManager.GetString("FCD_DataInstructionBase_Instruction", resourceCulture);
            }
        }
        
        public static string FCD_DataInstructionBase_Name {
            get {
                return ResourceManager.GetString("FCD_DataInstructionBase_Name", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_DataLock_Blocked is one of three DataLock keys. The getters take no lock and hold no
        /// synchronisation of their own: each is a single call whose result is returned directly.
        /// </summary>
        public static string FCD_DataLock_Blocked {
            get {
                return ResourceManager.GetString("FCD_DataLock_Blocked", resourceCulture);
            }
        }
        
        public static string FCD_DataLock_In {
            get {
                return ResourceManager.GetString("FCD_DataLock_In", resourceCulture);
            }
        }
        
        public static string FCD_DataLock_Out {
            get {
                return ResourceManager.GetString("FCD_DataLock_Out", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_DataPropagationDelay_In and FCD_DataPropagationDelay_Out involve no waiting. The
        /// lookup runs at the moment the property is read.
        /// </summary>
        public static string FCD_DataPropagationDelay_In {
            get {
                return ResourceManager.GetString("FCD_DataPropagationDelay_In", resourceCulture);
            }
        }
        
        public static string FCD_DataPropagationDelay_Out {
            get {
                return ResourceManager.GetString("FCD_DataPropagationDelay_Out", resourceCulture);
            }
        }
        
        public static string FCD_DataRepeater_In {
            get {
                return ResourceManager.GetString("FCD_DataRepeater_In", resourceCulture);
            }
        }
        
        public static string FCD_DataRepeater_Out {
            get {
                return ResourceManager.GetString("FCD_DataRepeater_Out", resourceCulture);
            }
        }
        
        /// <summary>
        /// The four FCD_DataRequestBuilder_ keys are independent. Reading
        /// FCD_DataRequestBuilder_Create before or after FCD_DataRequestBuilder_AddInstruction
        /// gives the same texts, because no call order matters here.
        /// </summary>
        public static string FCD_DataRequestBuilder_AddInstruction {
            get {
                return ResourceManager.GetString("FCD_DataRequestBuilder_AddInstruction", resourceCulture);
            }
        }
        
        public static string FCD_DataRequestBuilder_Create {
            get {
                return ResourceManager.GetString("FCD_DataRequestBuilder_Create", resourceCulture);
            }
        }
        
        public static string FCD_DataRequestBuilder_DataSet {
            get {
                return ResourceManager.GetString("FCD_DataRequestBuilder_DataSet", resourceCulture);
            }
        }
        
        public static string FCD_DataRequestBuilder_Output {
            get {
                return ResourceManager.GetString("FCD_DataRequestBuilder_Output", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_DataRouter_I has a single-letter suffix. Like every key here it is used exactly as
        /// written, so its resource entry must end in that same single capital letter.
        /// </summary>
        public static string FCD_DataRouter_I {
            get {
                return ResourceManager.GetString("FCD_DataRouter_I", resourceCulture);
            }
        }
        
        public static string FCD_DataRowCollection_Set {
            get {
                return ResourceManager.GetString("FCD_DataRowCollection_Set", resourceCulture);
            }
        }
        
        /// <summary>
        /// The FCD_DataSource_ pair, Request and Result, is fetched one key at a time, with the
        /// same resourceCulture argument as all other entries.
        /// </summary>
        public static string FCD_DataSource_Request {
            get {
                return ResourceManager.GetString("FCD_DataSource_Request", resourceCulture);
            }
        }
        
        public static string FCD_DataSource_Result {
            get {
                return ResourceManager.GetString("FCD_DataSource_Result", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_DataSwitch_In and FCD_DataSwitch_Out switch nothing. Both are plain text lookups
        /// that share no state.
        /// </summary>
        public static string FCD_DataSwitch_In {
            get {
                return ResourceManager.GetString("FCD_DataSwitch_In", resourceCulture);
            }
        }
        
        public static string FCD_DataSwitch_Out {
            get {
                return ResourceManager.GetString("FCD_DataSwitch_Out", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_DataSynchroniser_ uses that spelling in both the property names and the keys. A
        /// resource entry spelled any other way is not the one these getters read.
        /// </summary>
        public static string FCD_DataSynchroniser_DataIn {
            get {
                return ResourceManager.GetString("FCD_DataSynchroniser_DataIn", resourceCulture);
            }
        }
        
        public static string FCD_DataSynchroniser_DataOut {
            get {
                return ResourceManager.GetString("FCD_DataSynchroniser_DataOut", resourceCulture);
            }
        }
        
        /// <summary>
        /// The seven FCD_DataTableExtractor_ keys, from DataSet through TableCount, are each looked
        /// up by their full name. NoTableIndex and NoTableName are separate entries from
        /// GetTableByIndex and GetTableByName.
        /// </summary>
        public static string FCD_DataTableExtractor_DataSet {
            get {
                return ResourceManager.GetString("FCD_DataTableExtractor_DataSet", resourceCulture);
            }
        }
        
        public static string FCD_DataTableExtractor_GetTableByIndex {
            get {
                return ResourceManager.GetString("FCD_DataTableExtractor_GetTableByIndex", resourceCulture);
            }
        }
        
        public static string FCD_DataTableExtractor_GetTableByName {
            get {
                return ResourceManager.GetString("FCD_DataTableExtractor_GetTableByName", resourceCulture);
            }
        }
        
        public static string FCD_DataTableExtractor_NoTableIndex {
            get {
                return ResourceManager.GetString("FCD_DataTableExtractor_NoTableIndex", resourceCulture);
            }
        }
        
        public static string FCD_DataTableExtractor_NoTableName {
            get {
                return ResourceManager.GetString("FCD_DataTableExtractor_NoTableName", resourceCulture);
            }
        }
        
        public static string FCD_DataTableExtractor_Table {
            get {
                return ResourceManager.GetString("FCD_DataTableExtractor_Table", resourceCulture);
            }
        }
        
        public static string FCD_DataTableExtractor_TableCount {
            get {
                return ResourceManager.GetString("FCD_DataTableExtractor_TableCount", resourceCulture);
            }
        }
        
        /// <summary>
        /// The FCD_DirectoryCopier_ keys Copied, CopyTo and Source share their suffixes with the
        /// FCD_FileCopier_ group further down. The prefixes keep the two sets of entries apart.
        /// </summary>
        public static string FCD_DirectoryCopier_Copied {
            get {
                return ResourceManager.GetString("FCD_DirectoryCopier_Copied", resourceCulture);
            }
        }
        
        public static string FCD_DirectoryCopier_CopyTo {
            get {
                return ResourceManager.GetString("FCD_DirectoryCopier_CopyTo", resourceCulture);
            }
        }
        
        public static string FCD_DirectoryCopier_Source {
            get {
                return ResourceManager.GetString("FCD_DirectoryCopier_Source", resourceCulture);
            }
        }
        
        /// <summary>
        /// Group sizes vary, for example two keys for FCD_DirectoryCreator_ and three for
        /// FCD_DirectoryDeleter_. The lookup needs no fixed set of members per group.
        /// </summary>
        public static string FCD_DirectoryCreator_Create {
            get {
                return ResourceManager.GetString("FCD_DirectoryCreator_Create", resourceCulture);
            }
        }
        
        public static string FCD_DirectoryCreator_Created {
            get {
                return ResourceManager.GetString("FCD_DirectoryCreator_Created", resourceCulture);
            }
        }
        
        public static string FCD_DirectoryDeleter_Delete {
            get {
                return ResourceManager.GetString("FCD_DirectoryDeleter_Delete", resourceCulture);
            }
        }
        
        public static string FCD_DirectoryDeleter_Deleted {
            get {
                return ResourceManager.GetString("FCD_DirectoryDeleter_Deleted", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_DirectoryDeleter_NotDeleted and FCD_DirectoryDeleter_Deleted are distinct keys. The
        /// getters touch no directory and report no outcome, only stored text.
        /// </summary>
        public static string FCD_DirectoryDeleter_NotDeleted {
            get {
                return ResourceManager.GetString("FCD_DirectoryDeleter_NotDeleted", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_DirectoryListing_ holds six keys, the largest directory group here. Reading
        /// Directories, Files or Path lists nothing and only returns resource text.
        /// </summary>
        public static string FCD_DirectoryListing_Directories {
            get {
                return ResourceManager.GetString("FCD_DirectoryListing_Directories", resourceCulture);
            }
        }
        
        public static string FCD_DirectoryListing_Error {
            get {
                return ResourceManager.GetString("FCD_DirectoryListing_Error", resourceCulture);
            }
        }
        
        public static string FCD_DirectoryListing_Files {
            get {
                return ResourceManager.GetString("FCD_DirectoryListing_Files", resourceCulture);
            }
        }
        
        public static string FCD_DirectoryListing_GetDirectories {
            get {
                return ResourceManager.GetString("FCD_DirectoryListing_GetDirectories", resourceCulture);
            }
        }
        
        public static string FCD_DirectoryListing_GetFiles {
            get {
                return ResourceManager.GetString("FCD_DirectoryListing_GetFiles", resourceCulture);
            }
        }
        
        public static string FCD_DirectoryListing_Path {
            get {
                return ResourceManager.GetString("FCD_DirectoryListing_Path", resourceCulture);
            }
        }
        
        /// <summary>
        /// The FCD_DirectoryMover_ keys Moved, MoveTo and Source parallel those of FCD_FileMover_.
        /// Each property still names its own entry, so the texts of the two groups can differ.
        /// </summary>
        public static string FCD_DirectoryMover_Moved {
            get {
                return ResourceManager.GetString("FCD_DirectoryMover_Moved", resourceCulture);
            }
        }
        
        public static string FCD_DirectoryMover_MoveTo {
            get {
                return ResourceManager.GetString("FCD_DirectoryMover_MoveTo", resourceCulture);
            }
        }
        
        public static string FCD_DirectoryMover_Source {
            get {
                return ResourceManager.GetString("FCD_DirectoryMover_Source", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_EnumDataRouter_ and FCD_EnumRouter_ each have In and Set keys. The two groups use
        /// distinct names, so their entries can hold different text.
        /// </summary>
        public static string FCD_EnumDataRouter_In {
            get {
                return ResourceManager.GetString("FCD_EnumDataRouter_In", resourceCulture);
            }
        }
        
        public static string FCD_EnumDataRouter_Set {
            get {
                return ResourceManager.GetString("FCD_EnumDataRouter_Set", resourceCulture);
            }
        }
        
        /// <summary>
        /// The FCD_EnumerableAll_ and FCD_EnumerableAny_ groups each have False, Result and True
        /// keys. That makes six lookups in all, differing only in the All or Any stem of the key.
        /// </summary>
        public static string FCD_EnumerableAll_False {
            get {
                return ResourceManager.GetString("FCD_EnumerableAll_False", resourceCulture);
            }
        }
        
        public static string FCD_EnumerableAll_Result {
            get {
                return ResourceManager.GetString("FCD_EnumerableAll_Result", resourceCulture);
            }
        }
        
        public static string FCD_EnumerableAll_True {
            get {
                return ResourceManager.GetString("FCD_EnumerableAll_True", resourceCulture);
            }
        }
        
        public static string FCD_EnumerableAny_False {
            get {
                return ResourceManager.GetString("FCD_EnumerableAny_False", resourceCulture);
            }
        }
        
        public static string FCD_EnumerableAny_Result {
            get {
                return ResourceManager.GetString("FCD_EnumerableAny_Result", resourceCulture);
            }
        }
        
        public static string FCD_EnumerableAny_True {
            get {
                return ResourceManager.GetString("FCD_EnumerableAny_True", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_EnumerableBase_In, FCD_EnumerableBase_Other and FCD_EnumerableBase_Out are separate
        /// from the similarly named In, Other and Out keys of FCD_EnumerableEqual_. No fallback
        /// from one prefix to another takes place here.
        /// </summary>
        public static string FCD_EnumerableBase_In {
            get {
                return ResourceManager.GetString("FCD_EnumerableBase_In", resourceCulture);
            }
        }
        
        public static string FCD_EnumerableBase_Other {
            get {
                return ResourceManager.GetString("FCD_EnumerableBase_Other", resourceCulture);
            }
        }
        
        public static string FCD_EnumerableBase_Out {
            get {
                return ResourceManager.GetString("FCD_EnumerableBase_Out", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_EnumerableCalculationBase_Result and FCD_EnumerableCalculationBase_Values return
        /// text only. No values are computed when these properties are read.
        /// </summary>
        public static string FCD_EnumerableCalculationBase_Result {
            get {
                return ResourceManager.GetString("FCD_EnumerableCalculationBase_Result", resourceCulture);
            }
        }
        
        public static string FCD_EnumerableCalculationBase_Values {
            get {
                return ResourceManager.GetString("FCD_EnumerableCalculationBase_Values", resourceCulture);
            }
        }
        
        public static string FCD_EnumerableCast_Failed {
            get {
                return ResourceManager.GetString("FCD_EnumerableCast_Failed", resourceCulture);
            }
        }
        
        public static string FCD_EnumerableCast_In {
            get {
                return ResourceManager.GetString("FCD_EnumerableCast_In", resourceCulture);
            }
        }
        
        public static string FCD_EnumerableCast_Out {
            get {
                return ResourceManager.GetString("FCD_EnumerableCast_Out", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_EnumerableCount_Count repeats its stem in the suffix, and the doubled word is part
        /// of the key the resource entry must match.
        /// </summary>
        public static string FCD_EnumerableCount_Count {
            get {
                return ResourceManager.GetString("FCD_EnumerableCount_Count", resourceCulture);
            }
        }
        
        public static string FCD_EnumerableCount_In {
            get {
                return ResourceManager.GetString("FCD_EnumerableCount_In", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_EnumerableEqual_ holds five keys: False, In, Other, Result and True.
        /// FCD_EqualityTest_ further down holds six, and despite the related stems the two groups
        /// share no key.
        /// </summary>
        public static string FCD_EnumerableEqual_False {
            get {
                return ResourceManager.GetString("FCD_EnumerableEqual_False", resourceCulture);
            }
        }
        
        public static string FCD_EnumerableEqual_In {
            get {
                return ResourceManager.GetString("FCD_EnumerableEqual_In", resourceCulture);
            }
        }
        
        public static string FCD_EnumerableEqual_Other {
            get {
                return ResourceManager.GetString("FCD_EnumerableEqual_Other", resourceCulture);
            }
        }
        
        public static string FCD_EnumerableEqual_Result {
            get {
                return ResourceManager.GetString("FCD_EnumerableEqual_Result", resourceCulture);
            }
        }
        
        public static string FCD_EnumerableEqual_True {
            get {
                return ResourceManager.GetString("FCD_EnumerableEqual_True", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_EnumerableFunctionFeatureGroupBase_In is the longest prefix in the set, yet it is
        /// looked up like any other key, by the exact literal.
        /// </summary>
        public static string FCD_EnumerableFunctionFeatureGroupBase_In {
            get {
                return ResourceManager.GetString("FCD_EnumerableFunctionFeatureGroupBase_In", resourceCulture);
            }
        }
        
        /// <summary>
        /// A key that is missing from the resources is not detected here.
        /// FCD_EnumerableMinMaxBase_Empty hands back whatever GetString yields for that name, with
        /// no substitute text.
        /// </summary>
        public static string FCD_EnumerableMinMaxBase_Empty {
            get {
                return ResourceManager.GetString("FCD_EnumerableMinMaxBase_Empty", resourceCulture);
            }
        }
        
        public static string FCD_EnumerableMinMaxBase_In {
            get {
                return ResourceManager.GetString("FCD_EnumerableMinMaxBase_In", resourceCulture);
            }
        }
        
        public static string FCD_EnumerableMinMaxBase_Out {
            get {
                return ResourceManager.GetString("FCD_EnumerableMinMaxBase_Out", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_EnumerableSelect_Out and FCD_EnumerableSelectMany_Out differ by the Many suffix on
        /// the stem. They are two lookups, each with its own entry.
        /// </summary>
        public static string FCD_EnumerableSelect_Out {
            get {
                return ResourceManager.GetString("FCD_EnumerableSelect_Out", resourceCulture);
            }
        }
        
        public static string FCD_EnumerableSelectMany_Out {
            get {
                return ResourceManager.GetString("FCD_EnumerableSelectMany_Out", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_EnumerableSkip_SkipCount, like FCD_EnumerableTake_TakeCount further down, repeats
        /// the stem in the suffix, and the resource entry name must include the doubled word.
        /// </summary>
        public static string FCD_EnumerableSkip_SkipCount {
            get {
                return ResourceManager.GetString("FCD_EnumerableSkip_SkipCount", resourceCulture);
            }
        }
        
        public static string FCD_EnumerableSkipWhile_Out {
            get {
                return ResourceManager.GetString("FCD_EnumerableSkipWhile_Out", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_EnumerableSort_SortAscending and FCD_EnumerableSortOnBase_SortAscending end alike
        /// but are two keys, so each can be given different text.
        /// </summary>
        public static string FCD_EnumerableSort_SortAscending {
            get {
                return ResourceManager.GetString("FCD_EnumerableSort_SortAscending", resourceCulture);
            }
        }
        
        public static string FCD_EnumerableSortOn_In {
            get {
                return ResourceManager.GetString("FCD_EnumerableSortOn_In", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_EnumerableSortOnBase_Deferred, FCD_EnumerableSortOnBase_Out and
        /// FCD_EnumerableSortOnBase_SortAscending sit under one prefix. FCD_EnumerableSortOn_In
        /// above and FCD_EnumerableThenSortOn_In below use other prefixes and are looked up
        /// separately.
        /// </summary>
        public static string FCD_EnumerableSortOnBase_Deferred {
            get {
                return ResourceManager.GetString("FCD_EnumerableSortOnBase_Deferred", resourceCulture);
            }
        }
        
        public static string FCD_EnumerableSortOnBase_Out {
            get {
                return ResourceManager.GetString("FCD_EnumerableSortOnBase_Out", resourceCulture);
            }
        }
        
        public static string FCD_EnumerableSortOnBase_SortAscending {
            get {
                return ResourceManager.GetString("FCD_EnumerableSortOnBase_SortAscending", resourceCulture);
            }
        }
        
        public static string FCD_EnumerableTake_TakeCount {
            get {
                return ResourceManager.GetString("FCD_EnumerableTake_TakeCount", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_EnumerableTakeWhile_Out, FCD_EnumerableSkipWhile_Out and FCD_EnumerableWhere_Out all
        /// end in _Out. Only their distinct stems keep the three keys apart.
        /// </summary>
        public static string FCD_EnumerableTakeWhile_Out {
            get {
                return ResourceManager.GetString("FCD_EnumerableTakeWhile_Out", resourceCulture);
            }
        }
        
        public static string FCD_EnumerableThenSortOn_In {
            get {
                return ResourceManager.GetString("FCD_EnumerableThenSortOn_In", resourceCulture);
            }
        }
        
        public static string FCD_EnumerableWhere_Out {
            get {
                return ResourceManager.GetString("FCD_EnumerableWhere_Out", resourceCulture);
            }
        }
        
        public static string FCD_EnumRouter_In {
            get {
                return ResourceManager.GetString("FCD_EnumRouter_In", resourceCulture);
            }
        }
        
        public static string FCD_EnumRouter_Set {
            get {
                return ResourceManager.GetString("FCD_EnumRouter_Set", resourceCulture);
            }
        }
        
        /// <summary>
        /// The six FCD_EqualityTest_ keys, A, B, Equal, NotEqual, Result and Test, perform no
        /// comparison. Each returns one stored string for the current resourceCulture.
        /// </summary>
        public static string FCD_EqualityTest_A {
            get {
                return ResourceManager.GetString("FCD_EqualityTest_A", resourceCulture);
            }
        }
        
        public static string FCD_EqualityTest_B {
            get {
                return ResourceManager.GetString("FCD_EqualityTest_B", resourceCulture);
            }
        }
        
        public static string FCD_EqualityTest_Equal {
            get {
                return ResourceManager.GetString("FCD_EqualityTest_Equal", resourceCulture);
            }
        }
        
        public static string FCD_EqualityTest_NotEqual {
            get {
                return ResourceManager.GetString("FCD_EqualityTest_NotEqual", resourceCulture);
            }
        }
        
        public static string FCD_EqualityTest_Result {
            get {
                return ResourceManager.GetString("FCD_EqualityTest_Result", resourceCulture);
            }
        }
        
        public static string FCD_EqualityTest_Test {
            get {
                return ResourceManager.GetString("FCD_EqualityTest_Test", resourceCulture);
            }
        }
        
        /// <summary>
        /// The FCD_FileCopier_ keys Copied, CopyTo and Source reuse the suffixes of
        /// FCD_DirectoryCopier_. The File prefix is what makes each key distinct.
        /// </summary>
        public static string FCD_FileCopier_Copied {
            get {
                return ResourceManager.GetString("FCD_FileCopier_Copied", resourceCulture);
            }
        }
        
        public static string FCD_FileCopier_CopyTo {
            get {
                return ResourceManager.GetString("FCD_FileCopier_CopyTo", resourceCulture);
            }
        }
        
        public static string FCD_FileCopier_Source {
            get {
                return ResourceManager.GetString("FCD_FileCopier_Source", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_FileDeleter_ has two keys, Delete and Deleted, and unlike FCD_DirectoryDeleter_ it
        /// has no NotDeleted entry among these properties.
        /// </summary>
        public static string FCD_FileDeleter_Delete {
            get {
                return ResourceManager.GetString("FCD_FileDeleter_Delete", resourceCulture);
            }
        }
        
        public static string FCD_FileDeleter_Deleted {
            get {
                return ResourceManager.GetString("FCD_FileDeleter_Deleted", resourceCulture);
            }
        }
        
        /// <summary>
        /// The five FCD_FileExtractor_ keys, Directory, FileName, FilePath, Open and Out, open no
        /// file. Each read is a lookup of one stored string.
        /// </summary>
        public static string FCD_FileExtractor_Directory {
            get {
                return ResourceManager.GetString("FCD_FileExtractor_Directory", resourceCulture);
            }
        }
        
        public static string FCD_FileExtractor_FileName {
            get {
                return ResourceManager.GetString("FCD_FileExtractor_FileName", resourceCulture);
            }
        }
        
        public static string FCD_FileExtractor_FilePath {
            get {
                return ResourceManager.GetString("FCD_FileExtractor_FilePath", resourceCulture);
            }
        }
        
        public static string FCD_FileExtractor_Open {
            get {
                return ResourceManager.GetString("FCD_FileExtractor_Open", resourceCulture);
            }
        }
        
        public static string FCD_FileExtractor_Out {
            get {
                return ResourceManager.GetString("FCD_FileExtractor_Out", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_FileMover_Moved, FCD_FileMover_MoveTo and FCD_FileMover_Source mirror the
        /// FCD_DirectoryMover_ keys name for name, apart from the prefix.
        /// </summary>
        public static string FCD_FileMover_Moved {
            get {
                return ResourceManager.GetString("FCD_FileMover_Moved", resourceCulture);
            }
        }
        
        public static string FCD_FileMover_MoveTo {
            get {
                return ResourceManager.GetString("FCD_FileMover_MoveTo", resourceCulture);
            }
        }
        
        public static string FCD_FileMover_Source {
            get {
                return ResourceManager.GetString("FCD_FileMover_Source", resourceCulture);
            }
        }
        
        /// <summary>
        /// The FCD_FileWriter_ group holds Close and Closed, and Write and WriteLine, as distinct
        /// keys. Trimming a literal to its shorter neighbour would make two properties return the
        /// same text.
        /// </summary>
        public static string FCD_FileWriter_Close {
            get {
                return ResourceManager.GetString("FCD_FileWriter_Close", resourceCulture);
            }
        }
        
        public static string FCD_FileWriter_Closed {
            get {
                return ResourceManager.GetString("FCD_FileWriter_Closed", resourceCulture);
            }
        }
        
        public static string FCD_FileWriter_Open {
            get {
                return ResourceManager.GetString("FCD_FileWriter_Open", resourceCulture);
            }
        }
        
        public static string FCD_FileWriter_Write {
            get {
                return ResourceManager.GetString("FCD_FileWriter_Write", resourceCulture);
            }
        }
        
        public static string FCD_FileWriter_WriteLine {
            get {
                return ResourceManager.GetString("FCD_FileWriter_WriteLine", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_FillInstruction_ParamValues and FCD_FillInstruction_TableNames return label text.
        /// They hold no parameter values or table names of their own.
        /// </summary>
        public static string FCD_FillInstruction_ParamValues {
            get {
                return ResourceManager.GetString("FCD_FillInstruction_ParamValues", resourceCulture);
            }
        }
        
        public static string FCD_FillInstruction_TableNames {
            get {
                return ResourceManager.GetString("FCD_FillInstruction_TableNames", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_FirstOf_In and FCD_FirstOf_Out are followed by FCD_FirstOrLastOf_NotFound, which
        /// uses a different prefix. The not-found text is reached through that property, not
        /// through one under FCD_FirstOf_.
        /// </summary>
        public static string FCD_FirstOf_In {
            get {
                return ResourceManager.GetString("FCD_FirstOf_In", resourceCulture);
            }
        }
        
        public static string FCD_FirstOf_Out {
            get {
                return ResourceManager.GetString("FCD_FirstOf_Out", resourceCulture);
            }
        }
        
        public static string FCD_FirstOrLastOf_NotFound {
            get {
                return ResourceManager.GetString("FCD_FirstOrLastOf_NotFound", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_FixedQueue_Capacity returns text, not a number. Nothing in the getter parses or
        /// limits a capacity value.
        /// </summary>
        public static string FCD_FixedQueue_Capacity {
            get {
                return ResourceManager.GetString("FCD_FixedQueue_Capacity", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_Formula_Calculate and FCD_Formula_Result evaluate nothing. Both are single lookups
        /// with the shared resourceCulture.
        /// </summary>
        public static string FCD_Formula_Calculate {
            get {
                return ResourceManager.GetString("FCD_Formula_Calculate", resourceCulture);
            }
        }
        
        public static string FCD_Formula_Result {
            get {
                return ResourceManager.GetString("FCD_Formula_Result", resourceCulture);
            }
        }
        
        /// <summary>
        /// The seven FCD_ForNextLoop_ keys, from Finished through To, are read one by one. A
        /// display that shows From, To and Step together performs three lookups against the same
        /// resourceCulture.
        /// </summary>
        public static string FCD_ForNextLoop_Finished {
            get {
                return ResourceManager.GetString("FCD_ForNextLoop_Finished", resourceCulture);
            }
        }
        
        public static string FCD_ForNextLoop_From {
            get {
                return ResourceManager.GetString("FCD_ForNextLoop_From", resourceCulture);
            }
        }
        
        public static string FCD_ForNextLoop_Index {
            get {
                return ResourceManager.GetString("FCD_ForNextLoop_Index", resourceCulture);
            }
        }
        
        public static string FCD_ForNextLoop_Start {
            get {
                return ResourceManager.GetString("FCD_ForNextLoop_Start", resourceCulture);
            }
        }
        
        public static string FCD_ForNextLoop_Step {
            get {
                return ResourceManager.GetString("FCD_ForNextLoop_Step", resourceCulture);
            }
        }
        
        public static string FCD_ForNextLoop_Stop {
            get {
                return ResourceManager.GetString("FCD_ForNextLoop_Stop", resourceCulture);
            }
        }
        
        public static string FCD_ForNextLoop_To {
            get {
                return ResourceManager.GetString("FCD_ForNextLoop_To", resourceCulture);
            }
        }
        
        /// <summary>
        /// FCD_Gate_DataIn and FCD_Gate_DataOut close the set. A new string is added by creating a
        /// resource entry and a property of this same shape whose literal equals its name.
        /// </summary>
        public static string FCD_Gate_DataIn {
            get {
                return ResourceManager.GetString("FCD_Gate_DataIn", resourceCulture);
            }
        }
        
        /// <summary>
        /// As with FCD_Gate_DataIn, this key carries the Data stem after the Gate prefix, and the
        /// resource entry must use that full name.
        /// </summary>
        public static string FCD_Gate_DataOut {
            get {
                return ResourceManager.GetString("FCD_Gate_DataOut", resourceCulture);
            }
        }
    }
}
