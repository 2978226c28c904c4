/*
 * Exposes localized text entries as static, read-only string properties. Each property is a thin
 * wrapper that looks up one fixed key through ResourceManager.GetString, passing the
 * resourceCulture field. Nothing is cached in these properties, so every read performs a fresh
 * lookup, and the result follows whatever resourceCulture holds at that moment. Callers never pass
 * a key themselves: the property name is their only handle, and the string literal inside each
 * getter ties it to one entry in the resource data. Beyond ResourceManager and resourceCulture,
 * the properties share no state, and they can be read in any order.
 */
namespace DALLETRA.Resources
{
    public partial class TextResources
    {
        /// <summary>
        /// The literal key repeats the property name character for character. Renaming the property
        /// keeps the lookup working, because only the literal is passed to GetString. Editing the
        /// literal instead points the property at a different resource entry, and a typo there
        /// still compiles and only surfaces at run time.
        /// </summary>
        public static string FCD_Gate_Trigger => 
            ResourceManager.GetString("FCD_Gate_Trigger", resourceCulture);

        /// <summary>
        /// FCD_GetRowColValue_Get and FCD_GetRowColValue_Value are separate lookups, so translating
        /// one leaves the other untouched. The same independence holds for every group of keys
        /// sharing a stem in this class, however closely related their texts look.
        /// </summary>
        public static string FCD_GetRowColValue_Get =>
            ResourceManager.GetString("FCD_GetRowColValue_Get", resourceCulture);

        public static string FCD_GetRowColValue_Value =>
            ResourceManager.GetString("FCD_GetRowColValue_Value", resourceCulture);

        /// <summary>
        /// Each getter is expression-bodied, so the GetString call runs on every access rather than
        /// once. Reading this property inside a loop repeats the lookup each time. A caller that
        /// needs the same text many times can hold it in a local, at the cost of not seeing later
        /// culture changes.
        /// </summary>
        public static string FCD_HttpDeleteRequest_Succeeded =>
            ResourceManager.GetString("FCD_HttpDeleteRequest_Succeeded", resourceCulture);

        /// <summary>
        /// The value goes back exactly as GetString yields it. The property adds no fallback,
        /// trimming or formatting, so a null or empty result for this key passes straight through
        /// to the caller.
        /// </summary>
        public static string FCD_HttpGetRequest_Output =>
            ResourceManager.GetString("FCD_HttpGetRequest_Output", resourceCulture);

        /// <summary>
        /// Five keys share the FCD_IndexedSet_ stem: Count, Get, InvalidIndex, Out and Set. They
        /// sit in alphabetical order of suffix, which is why InvalidIndex falls between Get and
        /// Out.
        /// </summary>
        public static string FCD_IndexedSet_Count =>
            ResourceManager.GetString("FCD_IndexedSet_Count", resourceCulture);

        public static string FCD_IndexedSet_Get =>
            ResourceManager.GetString("FCD_IndexedSet_Get", resourceCulture);

        /// <summary>
        /// Like every property here, this one applies no string.Format. If the stored text holds
        /// placeholders, filling them is the caller's job, and a mismatch between placeholders and
        /// arguments shows up only at the call site, not here.
        /// </summary>
        public static string FCD_IndexedSet_InvalidIndex =>
            ResourceManager.GetString("FCD_IndexedSet_InvalidIndex", resourceCulture);

        public static string FCD_IndexedSet_Out =>
            ResourceManager.GetString("FCD_IndexedSet_Out", resourceCulture);

        public static string FCD_IndexedSet_Set =>
            ResourceManager.GetString("FCD_IndexedSet_Set", resourceCulture);

        /// <summary>
        /// The FCD_InOutTest_ keys come after FCD_IndexedSet_Set because the ordering ignores case.
        /// Comparing "inout" with "indexed", the third letters are "o" and "d", so "ind" sorts
        /// first. A plain ordinal sort would reverse them, since capital "O" (code 79) comes before
        /// lowercase "d" (code 100).
        /// </summary>
        public static string FCD_InOutTest_False =>
            ResourceManager.GetString("FCD_InOutTest_False", resourceCulture);

        public static string FCD_InOutTest_True =>
            ResourceManager.GetString("FCD_InOutTest_True", resourceCulture);

        /// <summary>
        /// Worked example: set resourceCulture to one culture and read FCD_Inverter_A, then change
        /// resourceCulture and read it again. The second read calls GetString with the new culture
        /// and can return different text, because nothing from the first read is kept.
        /// </summary>
        public static string FCD_Inverter_A =>
            ResourceManager.GetString("FCD_Inverter_A", resourceCulture);

        public static string FCD_Inverter_Y =>
            ResourceManager.GetString("FCD_Inverter_Y", resourceCulture);

        /// <summary>
        /// The five FCD_ItemList_ keys are looked up independently. A new suffix for this stem
        /// needs both a new property placed in alphabetical order here and a matching entry in the
        /// resource data. Without that entry, the property compiles but yields whatever GetString
        /// returns for an unknown key.
        /// </summary>
        public static string FCD_ItemList_Add =>
            ResourceManager.GetString("FCD_ItemList_Add", resourceCulture);

        public static string FCD_ItemList_Clear =>
            ResourceManager.GetString("FCD_ItemList_Clear", resourceCulture);

        public static string FCD_ItemList_GetItems => 
            ResourceManager.GetString("FCD_ItemList_GetItems", resourceCulture);

        public static string FCD_ItemList_Items =>
            ResourceManager.GetString("FCD_ItemList_Items", resourceCulture);

        public static string FCD_ItemList_Remove =>
            ResourceManager.GetString("FCD_ItemList_Remove", resourceCulture);

        /// <summary>
        /// Three keys carry the FCD_Iterator_ stem: EndOfSet, GetNext and NextItem. Keeping them
        /// contiguous and sorted lets a maintainer check a whole stem at a glance before adding or
        /// removing one.
        /// </summary>
        public static string FCD_Iterator_EndOfSet =>
            ResourceManager.GetString("FCD_Iterator_EndOfSet", resourceCulture);

        public static string FCD_Iterator_GetNext =>
            ResourceManager.GetString("FCD_Iterator_GetNext", resourceCulture);

        public static string FCD_Iterator_NextItem =>
            ResourceManager.GetString("FCD_Iterator_NextItem", resourceCulture);

        /// <summary>
        /// FCD_KeyedValuesCollection_ is the largest stem in this stretch, with seven keys from
        /// Clear through Value. Each suffix is a distinct entry, so editing one in the resource
        /// data never alters the others.
        /// </summary>
        public static string FCD_KeyedValuesCollection_Clear =>
            ResourceManager.GetString("FCD_KeyedValuesCollection_Clear", resourceCulture);

        public static string FCD_KeyedValuesCollection_Get =>
            ResourceManager.GetString("FCD_KeyedValuesCollection_Get", resourceCulture);

        public static string FCD_KeyedValuesCollection_GetAll =>
            ResourceManager.GetString("FCD_KeyedValuesCollection_GetAll", resourceCulture);

        public static string FCD_KeyedValuesCollection_Items =>
            ResourceManager.GetString("FCD_KeyedValuesCollection_Items", resourceCulture);

        /// <summary>
        /// KeyNotKnown is returned raw like every other entry here. Any placeholder substitution,
        /// such as inserting the missing key, must happen wherever the text is used.
        /// </summary>
        public static string FCD_KeyedValuesCollection_KeyNotKnown =>
            ResourceManager.GetString("FCD_KeyedValuesCollection_KeyNotKnown", resourceCulture);

        public static string FCD_KeyedValuesCollection_Set =>
            ResourceManager.GetString("FCD_KeyedValuesCollection_Set", resourceCulture);

        public static string FCD_KeyedValuesCollection_Value =>
            ResourceManager.GetString("FCD_KeyedValuesCollection_Value", resourceCulture);

        /// <summary>
        /// FCD_LastOf_In and FCD_LastOf_Out use the same suffixes as several other stems, such as
        /// FCD_Lock_ and FCD_Repeater_. Each stem still names its own resource entry, so they can
        /// carry different text.
        /// </summary>
        public static string FCD_LastOf_In => 
            ResourceManager.GetString("FCD_LastOf_In", resourceCulture);

        public static string FCD_LastOf_Out =>
            ResourceManager.GetString("FCD_LastOf_Out", resourceCulture);

        public static string FCD_LineExtractor_Lines =>
            ResourceManager.GetString("FCD_LineExtractor_Lines", resourceCulture);

        public static string FCD_LineExtractor_Text =>
            ResourceManager.GetString("FCD_LineExtractor_Text", resourceCulture);

        /// <summary>
        /// FCD_Lock_ has three keys: Blocked, In and Out. Removing one of these properties breaks
        /// any caller at compile time, whereas removing only its resource entry breaks nothing
        /// until the property is read.
        /// </summary>
        public static string FCD_Lock_Blocked =>
            ResourceManager.GetString("FCD_Lock_Blocked", resourceCulture);

        public static string FCD_Lock_In =>
            ResourceManager.GetString("FCD_Lock_In", resourceCulture);

        public static string FCD_Lock_Out =>
            ResourceManager.GetString("FCD_Lock_Out", resourceCulture);

        /// <summary>
        /// FCD_LogicGate_A and FCD_Inverter_A end in the same letter but are separate keys.
        /// Changing the text for one does not alter the other, and neither property falls back to
        /// the other's entry.
        /// </summary>
        public static string FCD_LogicGate_A =>
            ResourceManager.GetString("FCD_LogicGate_A", resourceCulture);

        public static string FCD_LogicGate_B =>
            ResourceManager.GetString("FCD_LogicGate_B", resourceCulture);

        public static string FCD_LogicGate_Y =>
            ResourceManager.GetString("FCD_LogicGate_Y", resourceCulture);

        public static string FCD_Lookup_NoMatch =>
            ResourceManager.GetString("FCD_Lookup_NoMatch", resourceCulture);

        /// <summary>
        /// FCD_ManualDataRouter_Channel and FCD_ManualRouter_Channel differ only by one word in the
        /// stem and are two distinct entries. Swapping their literals would compile and silently
        /// show the other text. They sort in this order because "D" comes before "R".
        /// </summary>
        public static string FCD_ManualDataRouter_Channel =>
            ResourceManager.GetString("FCD_ManualDataRouter_Channel", resourceCulture);

        public static string FCD_ManualRouter_Channel =>
            ResourceManager.GetString("FCD_ManualRouter_Channel", resourceCulture);

        /// <summary>
        /// FCD_MatchBase_, FCD_MatchCounter_ and FCD_MatchFinder_ sort by the letter after "Match":
        /// B, C, F. The Base stem therefore leads even though its keys are not the first
        /// alphabetically by suffix.
        /// </summary>
        public static string FCD_MatchBase_In =>
            ResourceManager.GetString("FCD_MatchBase_In", resourceCulture);

        public static string FCD_MatchBase_SetExpression =>
            ResourceManager.GetString("FCD_MatchBase_SetExpression", resourceCulture);

        public static string FCD_MatchCounter_Count =>
            ResourceManager.GetString("FCD_MatchCounter_Count", resourceCulture);

        public static string FCD_MatchFinder_Matches => 
            ResourceManager.GetString("FCD_MatchFinder_Matches", resourceCulture);

        public static string FCD_MethodInvoker_Result =>
            ResourceManager.GetString("FCD_MethodInvoker_Result", resourceCulture);

        public static string FCD_MethodInvoker_Target =>
            ResourceManager.GetString("FCD_MethodInvoker_Target", resourceCulture);

        public static string FCD_ObjectEditor_Finish =>
            ResourceManager.GetString("FCD_ObjectEditor_Finish", resourceCulture);

        public static string FCD_ObjectEditor_Output =>
            ResourceManager.GetString("FCD_ObjectEditor_Output", resourceCulture);

        public static string FCD_ObjectEditor_Set =>
            ResourceManager.GetString("FCD_ObjectEditor_Set", resourceCulture);

        public static string FCD_ObjectFactory_Output =>
            ResourceManager.GetString("FCD_ObjectFactory_Output", resourceCulture);

        /// <summary>
        /// Five keys share the FCD_OpenCollectionLoop_ stem: Finished, Out, Set, Start and Stop.
        /// Start and Stop are ordered by their fourth letter, "r" before "p" is false, so "Sta"
        /// precedes "Sto" since "a" comes before "o".
        /// </summary>
        public static string FCD_OpenCollectionLoop_Finished =>
            ResourceManager.GetString("FCD_OpenCollectionLoop_Finished", resourceCulture);

        public static string FCD_OpenCollectionLoop_Out =>
            ResourceManager.GetString("FCD_OpenCollectionLoop_Out", resourceCulture);

        public static string FCD_OpenCollectionLoop_Set =>
            ResourceManager.GetString("FCD_OpenCollectionLoop_Set", resourceCulture);

        public static string FCD_OpenCollectionLoop_Start =>
            ResourceManager.GetString("FCD_OpenCollectionLoop_Start", resourceCulture);

        public static string FCD_OpenCollectionLoop_Stop =>
            ResourceManager.GetString("FCD_OpenCollectionLoop_Stop", resourceCulture);

        public static string FCD_OperationInvoker_Invoke => 
            ResourceManager.GetString("FCD_OperationInvoker_Invoke", resourceCulture); 

        /// <summary>
        /// FCD_Oscillator_Output and FCD_Oscillator_Period are read through the same GetString call
        /// shape as every other property. Only the literal differs, so copying a neighbouring
        /// property to add a new one requires changing both the name and the literal.
        /// </summary>
        public static string FCD_Oscillator_Output =>
            ResourceManager.GetString("FCD_Oscillator_Output", resourceCulture);

        public static string FCD_Oscillator_Period =>
            ResourceManager.GetString("FCD_Oscillator_Period", resourceCulture);

        public static string FCD_Output_Finished =>
            ResourceManager.GetString("FCD_Output_Finished", resourceCulture);

        public static string FCD_Output_Write =>
            ResourceManager.GetString("FCD_Output_Write", resourceCulture);

        public static string FCD_Output_WriteLine =>
            ResourceManager.GetString("FCD_Output_WriteLine", resourceCulture);

        public static string FCD_ParameterInitialiser_Set => 
            ResourceManager.GetString("FCD_ParameterInitialiser_Set", resourceCulture);

        /// <summary>
        /// FCD_ParametersPrompt_ has three keys: Cancelled, Committed and Show. It follows
        /// FCD_ParameterInitialiser_ because "ParameterI" and "Parameters" differ at "i" versus
        /// "s", and "i" sorts first.
        /// </summary>
        public static string FCD_ParametersPrompt_Cancelled =>
            ResourceManager.GetString("FCD_ParametersPrompt_Cancelled", resourceCulture);

        public static string FCD_ParametersPrompt_Committed =>
            ResourceManager.GetString("FCD_ParametersPrompt_Committed", resourceCulture);

        public static string FCD_ParametersPrompt_Show =>
            ResourceManager.GetString("FCD_ParametersPrompt_Show", resourceCulture);

        public static string FCD_PathBuilder_BasePath =>
            ResourceManager.GetString("FCD_PathBuilder_BasePath", resourceCulture);

        public static string FCD_PathBuilder_Combine =>
            ResourceManager.GetString("FCD_PathBuilder_Combine", resourceCulture);

        public static string FCD_PathBuilder_Result =>
            ResourceManager.GetString("FCD_PathBuilder_Result", resourceCulture);

        /// <summary>
        /// FCD_PathInfoExtractor_ holds five keys: Directory, Extension, FileName, Path and Root.
        /// Each is fetched on demand, and none depends on another being read first.
        /// </summary>
        public static string FCD_PathInfoExtractor_Directory =>
            ResourceManager.GetString("FCD_PathInfoExtractor_Directory", resourceCulture);

        public static string FCD_PathInfoExtractor_Extension =>
            ResourceManager.GetString("FCD_PathInfoExtractor_Extension", resourceCulture);

        public static string FCD_PathInfoExtractor_FileName =>
            ResourceManager.GetString("FCD_PathInfoExtractor_FileName", resourceCulture);

        public static string FCD_PathInfoExtractor_Path =>
            ResourceManager.GetString("FCD_PathInfoExtractor_Path", resourceCulture);

        public static string FCD_PathInfoExtractor_Root =>
            ResourceManager.GetString("FCD_PathInfoExtractor_Root", resourceCulture);

        /// <summary>
        /// FCD_ProgramLauncher_ holds seven keys. Kill and KillAll are separate entries: KillAll
        /// sorts after Kill only because it is longer with an identical prefix.
        /// </summary>
        public static string FCD_ProgramLauncher_Arguments =>
            ResourceManager.GetString("FCD_ProgramLauncher_Arguments", resourceCulture);

        public static string FCD_ProgramLauncher_Close =>
            ResourceManager.GetString("FCD_ProgramLauncher_Close", resourceCulture);

        public static string FCD_ProgramLauncher_FileName =>
            ResourceManager.GetString("FCD_ProgramLauncher_FileName", resourceCulture);

        public static string FCD_ProgramLauncher_Kill =>
            ResourceManager.GetString("FCD_ProgramLauncher_Kill", resourceCulture);

        public static string FCD_ProgramLauncher_KillAll =>
            ResourceManager.GetString("FCD_ProgramLauncher_KillAll", resourceCulture);

        public static string FCD_ProgramLauncher_Launch =>
            ResourceManager.GetString("FCD_ProgramLauncher_Launch", resourceCulture);

        public static string FCD_ProgramLauncher_ProcessId =>
            ResourceManager.GetString("FCD_ProgramLauncher_ProcessId", resourceCulture);

        /// <summary>
        /// FCD_ProjectBase_ and FCD_ProjectHostBase_ both have Entry and Exit suffixes but name
        /// four distinct entries. Only the host stem adds Load.
        /// </summary>
        public static string FCD_ProjectBase_Entry => 
            ResourceManager.GetString("FCD_ProjectBase_Entry", resourceCulture);

        public static string FCD_ProjectBase_Exit =>
            ResourceManager.GetString("FCD_ProjectBase_Exit", resourceCulture);

        public static string FCD_ProjectHostBase_Entry =>
            ResourceManager.GetString("FCD_ProjectHostBase_Entry", resourceCulture);

        public static string FCD_ProjectHostBase_Exit =>
            ResourceManager.GetString("FCD_ProjectHostBase_Exit", resourceCulture);

        public static string FCD_ProjectHostBase_Load =>
            ResourceManager.GetString("FCD_ProjectHostBase_Load", resourceCulture);

        public static string FCD_ProjectSignature_Get => 
            ResourceManager.GetString("FCD_ProjectSignature_Get", resourceCulture);

        public static string FCD_ProjectSignature_Out =>
            ResourceManager.GetString("FCD_ProjectSignature_Out", resourceCulture);

        /// <summary>
        /// The FCD_PropagationDelay_ keys come before FCD_PropagationDelayBase_Delay because,
        /// ignoring case, the underscore (code 95) sorts ahead of the letter "b" (code 98). Keep
        /// that rule in mind when inserting a key whose stem extends another.
        /// </summary>
        public static string FCD_PropagationDelay_In =>
            ResourceManager.GetString("FCD_PropagationDelay_In", resourceCulture);

        public static string FCD_PropagationDelay_Out =>
            ResourceManager.GetString("FCD_PropagationDelay_Out", resourceCulture);

        public static string FCD_PropagationDelayBase_Delay =>
            ResourceManager.GetString("FCD_PropagationDelayBase_Delay", resourceCulture);

        /// <summary>
        /// FCD_PropertyGetter_ and FCD_PropertySetter_ each have an Error key. These are two
        /// separate entries, so one cannot stand in for the other.
        /// </summary>
        public static string FCD_PropertyGetter_Error =>
            ResourceManager.GetString("FCD_PropertyGetter_Error", resourceCulture);

        public static string FCD_PropertyGetter_Input =>
            ResourceManager.GetString("FCD_PropertyGetter_Input", resourceCulture);

        public static string FCD_PropertyGetter_PropertyValue =>
            ResourceManager.GetString("FCD_PropertyGetter_PropertyValue", resourceCulture);

        public static string FCD_PropertySetter_Error =>
            ResourceManager.GetString("FCD_PropertySetter_Error", resourceCulture);

        public static string FCD_PropertySetter_Set =>
            ResourceManager.GetString("FCD_PropertySetter_Set", resourceCulture);

        public static string FCD_PropertySetter_Target =>
            ResourceManager.GetString("FCD_PropertySetter_Target", resourceCulture);

        public static string FCD_PropertyTest_PropertyName =>
            ResourceManager.GetString("FCD_PropertyTest_PropertyName", resourceCulture);

        public static string FCD_RandomBase_Get =>
            ResourceManager.GetString("FCD_RandomBase_Get", resourceCulture);

        public static string FCD_RandomFloat_Out =>
            ResourceManager.GetString("FCD_RandomFloat_Out", resourceCulture);

        public static string FCD_RandomInt_Out =>
            ResourceManager.GetString("FCD_RandomInt_Out", resourceCulture);

        /// <summary>
        /// FCD_RemoteFeatureGroup_ holds five keys: Load, Loaded, SetUri, Unload and Unloaded. Load
        /// and Loaded are separate entries with a shared prefix, and so are Unload and Unloaded, so
        /// each pair must be edited one entry at a time.
        /// </summary>
        public static string FCD_RemoteFeatureGroup_Load =>
            ResourceManager.GetString("FCD_RemoteFeatureGroup_Load", resourceCulture);

        public static string FCD_RemoteFeatureGroup_Loaded =>
            ResourceManager.GetString("FCD_RemoteFeatureGroup_Loaded", resourceCulture);

        public static string FCD_RemoteFeatureGroup_SetUri =>
            ResourceManager.GetString("FCD_RemoteFeatureGroup_SetUri", resourceCulture);

        public static string FCD_RemoteFeatureGroup_Unload =>
            ResourceManager.GetString("FCD_RemoteFeatureGroup_Unload", resourceCulture);

        public static string FCD_RemoteFeatureGroup_Unloaded =>
            ResourceManager.GetString("FCD_RemoteFeatureGroup_Unloaded", resourceCulture);

        public static string FCD_Repeater_In =>
            ResourceManager.GetString("FCD_Repeater_In", resourceCulture);

        public static string FCD_Repeater_Out =>
            ResourceManager.GetString("FCD_Repeater_Out", resourceCulture);

        public static string FCD_Resource_Fetch => 
            ResourceManager.GetString("FCD_Resource_Fetch", resourceCulture);

        public static string FCD_Resource_Out =>
            ResourceManager.GetString("FCD_Resource_Out", resourceCulture);

        public static string FCD_ResourceBase_Provider =>
            ResourceManager.GetString("FCD_ResourceBase_Provider", resourceCulture);

        /// <summary>
        /// FCD_ResourceExists_ holds DoesNotExist, Exists and Test. Every one goes through
        /// resourceCulture in the same way, so all three switch language together when the culture
        /// changes.
        /// </summary>
        public static string FCD_ResourceExists_DoesNotExist =>
            ResourceManager.GetString("FCD_ResourceExists_DoesNotExist", resourceCulture);

        public static string FCD_ResourceExists_Exists =>
            ResourceManager.GetString("FCD_ResourceExists_Exists", resourceCulture);

        public static string FCD_ResourceExists_Test =>
            ResourceManager.GetString("FCD_ResourceExists_Test", resourceCulture);

        /// <summary>
        /// The literal keeps HTML in capitals exactly as the property name does. Any new key should
        /// copy its literal letter for letter from the resource data rather than retyping it.
        /// </summary>
        public static string FCD_RootNodeAcquirer_HTML =>
            ResourceManager.GetString("FCD_RootNodeAcquirer_HTML", resourceCulture);

        public static string FCD_RootNodeAcquirer_RootNode =>
            ResourceManager.GetString("FCD_RootNodeAcquirer_RootNode", resourceCulture);

        public static string FCD_RowColValue_Index =>
            ResourceManager.GetString("FCD_RowColValue_Index", resourceCulture);

        public static string FCD_RowColValue_Row =>
            ResourceManager.GetString("FCD_RowColValue_Row", resourceCulture);

        public static string FCD_RowCreator_AddRow =>
            ResourceManager.GetString("FCD_RowCreator_AddRow", resourceCulture);

        public static string FCD_RowCreator_Row =>
            ResourceManager.GetString("FCD_RowCreator_Row", resourceCulture);

        public static string FCD_RowCreator_Table =>
            ResourceManager.GetString("FCD_RowCreator_Table", resourceCulture);

        public static string FCD_RowDeleter_Delete =>
            ResourceManager.GetString("FCD_RowDeleter_Delete", resourceCulture);

        public static string FCD_RowDisaggregator_In =>
            ResourceManager.GetString("FCD_RowDisaggregator_In", resourceCulture);

        public static string FCD_RowDisaggregator_Rows =>
            ResourceManager.GetString("FCD_RowDisaggregator_Rows", resourceCulture);

        /// <summary>
        /// FCD_RuntimeMode_ has three keys. Batch and Interactive bracket In because the suffixes
        /// are sorted: "B", then "In", then "Int".
        /// </summary>
        public static string FCD_RuntimeMode_Batch =>
            ResourceManager.GetString("FCD_RuntimeMode_Batch", resourceCulture);

        public static string FCD_RuntimeMode_In =>
            ResourceManager.GetString("FCD_RuntimeMode_In", resourceCulture);

        public static string FCD_RuntimeMode_Interactive =>
            ResourceManager.GetString("FCD_RuntimeMode_Interactive", resourceCulture);

        public static string FCD_SeriesTest_Clear =>
            ResourceManager.GetString("FCD_SeriesTest_Clear", resourceCulture);

        public static string FCD_SeriesTest_False =>
            ResourceManager.GetString("FCD_SeriesTest_False", resourceCulture);

        public static string FCD_SeriesTest_Trigger =>
            ResourceManager.GetString("FCD_SeriesTest_Trigger", resourceCulture);

        public static string FCD_SeriesTest_True =>
            ResourceManager.GetString("FCD_SeriesTest_True", resourceCulture);

        public static string FCD_SetRowColValue_Set =>
            ResourceManager.GetString("FCD_SetRowColValue_Set", resourceCulture);

        /// <summary>
        /// FCD_SettingsClientBase_ and FCD_SettingsStoreBase_ both carry Request and Setting. They
        /// are four distinct entries, and the store stem sorts after FCD_SettingsStore_ because of
        /// the same underscore-before-letter rule.
        /// </summary>
        public static string FCD_SettingsClientBase_Request =>
            ResourceManager.GetString("FCD_SettingsClientBase_Request", resourceCulture);

        public static string FCD_SettingsClientBase_Setting =>
            ResourceManager.GetString("FCD_SettingsClientBase_Setting", resourceCulture);

        public static string FCD_SettingsStore_Add =>
            ResourceManager.GetString("FCD_SettingsStore_Add", resourceCulture);

        public static string FCD_SettingsStore_Append =>
            ResourceManager.GetString("FCD_SettingsStore_Append", resourceCulture);

        public static string FCD_SettingsStore_Clear =>
            ResourceManager.GetString("FCD_SettingsStore_Clear", resourceCulture);

        public static string FCD_SettingsStore_Remove =>
            ResourceManager.GetString("FCD_SettingsStore_Remove", resourceCulture);

        public static string FCD_SettingsStore_Set =>
            ResourceManager.GetString("FCD_SettingsStore_Set", resourceCulture);

        public static string FCD_SettingsStoreBase_Request =>
            ResourceManager.GetString("FCD_SettingsStoreBase_Request", resourceCulture);

        public static string FCD_SettingsStoreBase_Setting =>
            ResourceManager.GetString("FCD_SettingsStoreBase_Setting", resourceCulture);

        public static string FCD_SignalRouter_I =>
            ResourceManager.GetString("FCD_SignalRouter_I", resourceCulture);

        public static string FCD_Sound_Play =>
            ResourceManager.GetString("FCD_Sound_Play", resourceCulture);

        /// <summary>
        /// FCD_Stopwatch_ precedes FCD_Store_ because the first difference is the fifth letter, "p"
        /// against "r", and "p" comes first. Stopwatch has five keys: Lap, Reset, Start, Stop and
        /// Time.
        /// </summary>
        public static string FCD_Stopwatch_Lap =>
            ResourceManager.GetString("FCD_Stopwatch_Lap", resourceCulture);

        public static string FCD_Stopwatch_Reset =>
            ResourceManager.GetString("FCD_Stopwatch_Reset", resourceCulture);

        public static string FCD_Stopwatch_Start =>
            ResourceManager.GetString("FCD_Stopwatch_Start", resourceCulture);

        public static string FCD_Stopwatch_Stop =>
            ResourceManager.GetString("FCD_Stopwatch_Stop", resourceCulture);

        public static string FCD_Stopwatch_Time =>
            ResourceManager.GetString("FCD_Stopwatch_Time", resourceCulture);

        /// <summary>
        /// FCD_Store_ holds six keys: Add, Empty, Out, Peek, Pending and Remove. Peek sorts before
        /// Pending because "e" ties and "e" then comes before "n".
        /// </summary>
        public static string FCD_Store_Add =>
            ResourceManager.GetString("FCD_Store_Add", resourceCulture);

        public static string FCD_Store_Empty => 
            ResourceManager.GetString("FCD_Store_Empty", resourceCulture);

        public static string FCD_Store_Out =>
            ResourceManager.GetString("FCD_Store_Out", resourceCulture);

        public static string FCD_Store_Peek =>
            ResourceManager.GetString("FCD_Store_Peek", resourceCulture);

        public static string FCD_Store_Pending =>
            ResourceManager.GetString("FCD_Store_Pending", resourceCulture);

        public static string FCD_Store_Remove =>
            ResourceManager.GetString("FCD_Store_Remove", resourceCulture);

        public static string FCD_StringBuilder_Append =>
            ResourceManager.GetString("FCD_StringBuilder_Append", resourceCulture);

        public static string FCD_StringBuilder_Clear =>
            ResourceManager.GetString("FCD_StringBuilder_Clear", resourceCulture);

        public static string FCD_StringBuilder_Get =>
            ResourceManager.GetString("FCD_StringBuilder_Get", resourceCulture);

        public static string FCD_StringBuilder_Output =>
            ResourceManager.GetString("FCD_StringBuilder_Output", resourceCulture);

        public static string FCD_Switch_In => 
            ResourceManager.GetString("FCD_Switch_In", resourceCulture); 

        public static string FCD_Switch_Out =>
            ResourceManager.GetString("FCD_Switch_Out", resourceCulture);

        /// <summary>
        /// FCD_Switch_ and FCD_SwitchBase_ are separate stems. The base stem holds Close, Open and
        /// Toggle, so a caller needing one of those must use the SwitchBase property, not a Switch
        /// one.
        /// </summary>
        public static string FCD_SwitchBase_Close =>
            ResourceManager.GetString("FCD_SwitchBase_Close", resourceCulture);

        public static string FCD_SwitchBase_Open =>
            ResourceManager.GetString("FCD_SwitchBase_Open", resourceCulture);

        public static string FCD_SwitchBase_Toggle =>
            ResourceManager.GetString("FCD_SwitchBase_Toggle", resourceCulture);

        public static string FCD_Synchroniser_Signalled =>
            ResourceManager.GetString("FCD_Synchroniser_Signalled", resourceCulture);

        public static string FCD_TestBase_In =>
            ResourceManager.GetString("FCD_TestBase_In", resourceCulture);

        public static string FCD_TestBase_Result =>
            ResourceManager.GetString("FCD_TestBase_Result", resourceCulture);

        public static string FCD_TestBase_SetFilter =>
            ResourceManager.GetString("FCD_TestBase_SetFilter", resourceCulture);

        /// <summary>
        /// FCD_TestGate_ holds DataIn, False, Trigger and True, while FCD_TestBase_ holds In,
        /// Result and SetFilter. The two stems share no key, even where suffixes look alike.
        /// </summary>
        public static string FCD_TestGate_DataIn =>
            ResourceManager.GetString("FCD_TestGate_DataIn", resourceCulture);

        public static string FCD_TestGate_False =>
            ResourceManager.GetString("FCD_TestGate_False", resourceCulture);

        public static string FCD_TestGate_Trigger =>
            ResourceManager.GetString("FCD_TestGate_Trigger", resourceCulture);

        public static string FCD_TestGate_True =>
            ResourceManager.GetString("FCD_TestGate_True", resourceCulture);

        public static string FCD_Transform_Reset =>
            ResourceManager.GetString("FCD_Transform_Reset", resourceCulture);

        /// <summary>
        /// The three FCD_UncoupledUpdateInstruction_ literals are the longest keys here. Each
        /// differs only in its first word, Delete, Insert or Update, so a copy-paste slip in that
        /// word would fetch a sibling's text without any compile error.
        /// </summary>
        public static string FCD_UncoupledUpdateInstruction_DeleteParamValues =>
            ResourceManager.GetString("FCD_UncoupledUpdateInstruction_DeleteParamValues", resourceCulture);

        public static string FCD_UncoupledUpdateInstruction_InsertParamValues =>
            ResourceManager.GetString("FCD_UncoupledUpdateInstruction_InsertParamValues", resourceCulture);

        public static string FCD_UncoupledUpdateInstruction_UpdateParamValues =>
            ResourceManager.GetString("FCD_UncoupledUpdateInstruction_UpdateParamValues", resourceCulture);

        public static string FCD_Unique_In =>
            ResourceManager.GetString("FCD_Unique_In", resourceCulture);

        public static string FCD_Unique_Out =>
            ResourceManager.GetString("FCD_Unique_Out", resourceCulture);

        public static string FCD_Unique_Repeated =>
            ResourceManager.GetString("FCD_Unique_Repeated", resourceCulture);

        /// <summary>
        /// FCD_UnitsCalculator_ holds four keys: A, B, Calculate and Result. A and B are single
        /// letters, but they are independent entries like any other.
        /// </summary>
        public static string FCD_UnitsCalculator_A =>
            ResourceManager.GetString("FCD_UnitsCalculator_A", resourceCulture);

        public static string FCD_UnitsCalculator_B =>
            ResourceManager.GetString("FCD_UnitsCalculator_B", resourceCulture);

        public static string FCD_UnitsCalculator_Calculate =>
            ResourceManager.GetString("FCD_UnitsCalculator_Calculate", resourceCulture);

        public static string FCD_UnitsCalculator_Result =>
            ResourceManager.GetString("FCD_UnitsCalculator_Result", resourceCulture);

        public static string FCD_VariableInputTransform_Iterate =>
            ResourceManager.GetString("FCD_VariableInputTransform_Iterate", resourceCulture);

        public static string FCD_Wait_In =>
            ResourceManager.GetString("FCD_Wait_In", resourceCulture);

        public static string FCD_Wait_Out =>
            ResourceManager.GetString("FCD_Wait_Out", resourceCulture);

        public static string FCD_Wait_Signal =>
            ResourceManager.GetString("FCD_Wait_Signal", resourceCulture);

        public static string FCD_Wait_TimedOut =>
            ResourceManager.GetString("FCD_Wait_TimedOut", resourceCulture);

        public static string FCD_WebPageViewer_InvalidUri =>
            ResourceManager.GetString("FCD_WebPageViewer_InvalidUri", resourceCulture);

        public static string FCD_WebPageViewer_Show =>
            ResourceManager.GetString("FCD_WebPageViewer_Show", resourceCulture);

        /// <summary>
        /// FCD_WebRequestBase_ holds six keys. URI is in capitals in both the property name and the
        /// literal, unlike Uri in FCD_WebPageViewer_InvalidUri and FCD_RemoteFeatureGroup_SetUri,
        /// so the spelling must match the resource data exactly.
        /// </summary>
        public static string FCD_WebRequestBase_Failed =>
            ResourceManager.GetString("FCD_WebRequestBase_Failed", resourceCulture);

        public static string FCD_WebRequestBase_Invoke =>
            ResourceManager.GetString("FCD_WebRequestBase_Invoke", resourceCulture);

        public static string FCD_WebRequestBase_NoResponse =>
            ResourceManager.GetString("FCD_WebRequestBase_NoResponse", resourceCulture);

        public static string FCD_WebRequestBase_Password =>
            ResourceManager.GetString("FCD_WebRequestBase_Password", resourceCulture);

        public static string FCD_WebRequestBase_URI =>
            ResourceManager.GetString("FCD_WebRequestBase_URI", resourceCulture);

        public static string FCD_WebRequestBase_UserName =>
            ResourceManager.GetString("FCD_WebRequestBase_UserName", resourceCulture);

        public static string FCD_WindowBase_Close =>
            ResourceManager.GetString("FCD_WindowBase_Close", resourceCulture);

        /// <summary>
        /// This last key has no FCD_ prefix yet still follows the ordering. Ignoring case, "FCD_"
        /// against "Fea" differs at the second letter, where "c" (code 99) precedes "e" (code 101),
        /// so every FCD_ key sorts ahead of it.
        /// </summary>
        public static string FeatureAdaptableAttribute_Name_NotSpecified =>
            ResourceManager.GetString("FeatureAdaptableAttribute_Name_NotSpecified", resourceCulture);
    }
}
