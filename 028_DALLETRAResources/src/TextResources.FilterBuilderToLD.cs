namespace DALLETRA.Resources
{
    public partial class TextResources
    {
        /// <summary>
        /// Each getter looks up the entry whose key is the property name. ResourceManager.GetString
        /// returns null for a key missing from the resources, so a mismatch shows up as a null
        /// string at run time.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string FilterBuilder_DataTypeNotSet
        {
            get { return ResourceManager.GetString("FilterBuilder_DataTypeNotSet", resourceCulture); }
        }

        /// <summary>
        /// The instruction text is kept as three separate entries, and each is looked up on its
        /// own.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string FilterBuilder_Instruction_Part1
        {
            get { return ResourceManager.GetString("FilterBuilder_Instruction_Part1", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string FilterBuilder_Instruction_Part2
        {
            get { return ResourceManager.GetString("FilterBuilder_Instruction_Part2", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string FilterBuilder_Instruction_Part3
        {
            get { return ResourceManager.GetString("FilterBuilder_Instruction_Part3", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string FilterTemplateSource_FilterElementsName
        {
            get { return ResourceManager.GetString("FilterTemplateSource_FilterElementsName", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string FilterTemplateSource_FilterGroupsName
        {
            get { return ResourceManager.GetString("FilterTemplateSource_FilterGroupsName", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GlobalNamespace
        {
            get { return ResourceManager.GetString("GlobalNamespace", resourceCulture); }
        }

        /// <summary>
        /// GPD_ entries follow &lt;class&gt;_&lt;type parameter&gt;. Some are also referred to by
        /// plain string, such as Constants.GPD_DataInputProjectHost_T, so renaming a property here
        /// does not rename the key those strings use.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_AdaptedFeature_T
        {
            get { return ResourceManager.GetString("GPD_AdaptedFeature_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_Aggregator_T
        {
            get { return ResourceManager.GetString("GPD_Aggregator_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_AttachedPropertyCoordinator_T
        {
            get { return ResourceManager.GetString("GPD_AttachedPropertyCoordinator_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_Cast_TIn
        {
            get { return ResourceManager.GetString("GPD_Cast_TIn", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_Cast_TOut
        {
            get { return ResourceManager.GetString("GPD_Cast_TOut", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_ChangeIndicator_T
        {
            get { return ResourceManager.GetString("GPD_ChangeIndicator_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_ColDisaggregator_T
        {
            get { return ResourceManager.GetString("GPD_ColDisaggregator_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_Collection_T
        {
            get { return ResourceManager.GetString("GPD_Collection_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_CollectionLoop_T
        {
            get { return ResourceManager.GetString("GPD_CollectionLoop_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_Comparer_T
        {
            get { return ResourceManager.GetString("GPD_Comparer_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_ConverterBase_TFrom
        {
            get { return ResourceManager.GetString("GPD_ConverterBase_TFrom", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_ConverterBase_TTo
        {
            get { return ResourceManager.GetString("GPD_ConverterBase_TTo", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_DataExpander_T
        {
            get { return ResourceManager.GetString("GPD_DataExpander_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_DataInputProject_T
        {
            get { return ResourceManager.GetString("GPD_DataInputProject_T", resourceCulture); }
        }

        /// <summary>
        /// Constants.GPD_DataInputProjectHost_T holds this key as a string, so both must keep the
        /// same spelling.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_DataInputProjectHost_T
        {
            get { return ResourceManager.GetString("GPD_DataInputProjectHost_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_DataLock_T
        {
            get { return ResourceManager.GetString("GPD_DataLock_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_DataOutputProject_T
        {
            get { return ResourceManager.GetString("GPD_DataOutputProject_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_DataOutputProjectHost_T
        {
            get { return ResourceManager.GetString("GPD_DataOutputProjectHost_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_DataProject_TIn
        {
            get { return ResourceManager.GetString("GPD_DataProject_TIn", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_DataProject_TOut
        {
            get { return ResourceManager.GetString("GPD_DataProject_TOut", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_DataProjectHost_TIn
        {
            get { return ResourceManager.GetString("GPD_DataProjectHost_TIn", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_DataProjectHost_TOut
        {
            get { return ResourceManager.GetString("GPD_DataProjectHost_TOut", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_DataPropagationDelay_T
        {
            get { return ResourceManager.GetString("GPD_DataPropagationDelay_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_DataRepeater_T
        {
            get { return ResourceManager.GetString("GPD_DataRepeater_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_DataRouter_T
        {
            get { return ResourceManager.GetString("GPD_DataRouter_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_DataSwitch_T
        {
            get { return ResourceManager.GetString("GPD_DataSwitch_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_DataSynchroniser_T
        {
            get { return ResourceManager.GetString("GPD_DataSynchroniser_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_EditableGate_T
        {
            get { return ResourceManager.GetString("GPD_EditableGate_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_EditableItemList_T
        {
            get { return ResourceManager.GetString("GPD_EditableItemList_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_EnumDataRouter_TData
        {
            get { return ResourceManager.GetString("GPD_EnumDataRouter_TData", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_EnumDataRouter_TEnum
        {
            get { return ResourceManager.GetString("GPD_EnumDataRouter_TEnum", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_EnumerableBase_T
        {
            get { return ResourceManager.GetString("GPD_EnumerableBase_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_EnumerableCalculationBase_T
        {
            get { return ResourceManager.GetString("GPD_EnumerableCalculationBase_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_EnumerableCast_T
        {
            get { return ResourceManager.GetString("GPD_EnumerableCast_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_EnumerableEqual_T
        {
            get { return ResourceManager.GetString("GPD_EnumerableEqual_T", resourceCulture); }
        }

        /// <summary>
        /// Constants.GPD_EnumerableMinMaxBase_T holds this key as a string, so both must keep the
        /// same spelling.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_EnumerableMinMaxBase_T
        {
            get { return ResourceManager.GetString("GPD_EnumerableMinMaxBase_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_EnumRouter_T
        {
            get { return ResourceManager.GetString("GPD_EnumRouter_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_Filter_T
        {
            get { return ResourceManager.GetString("GPD_Filter_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_FilterEditableConditionalPauseBehaviour_T
        {
            get { return ResourceManager.GetString("GPD_FilterEditableConditionalPauseBehaviour_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_FilterTest_TData
        {
            get { return ResourceManager.GetString("GPD_FilterTest_TData", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_FilterTest_TOperand
        {
            get { return ResourceManager.GetString("GPD_FilterTest_TOperand", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_FirstOrLastOf_T
        {
            get { return ResourceManager.GetString("GPD_FirstOrLastOf_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_FixedQueue_T
        {
            get { return ResourceManager.GetString("GPD_FixedQueue_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_FunctionFeatureGroup_TIn
        {
            get { return ResourceManager.GetString("GPD_FunctionFeatureGroup_TIn", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_FunctionFeatureGroup_TOut
        {
            get { return ResourceManager.GetString("GPD_FunctionFeatureGroup_TOut", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_Gate_T
        {
            get { return ResourceManager.GetString("GPD_Gate_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_IndexedSet_T
        {
            get { return ResourceManager.GetString("GPD_IndexedSet_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_IndexedValue_T
        {
            get { return ResourceManager.GetString("GPD_IndexedValue_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_InputParameterType_T
        {
            get { return ResourceManager.GetString("GPD_InputParameterType_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_ItemList_T
        {
            get { return ResourceManager.GetString("GPD_ItemList_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_Iterator_T
        {
            get { return ResourceManager.GetString("GPD_Iterator_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_KeyedValuesCollection_TKey
        {
            get { return ResourceManager.GetString("GPD_KeyedValuesCollection_TKey", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_KeyedValuesCollection_TValue
        {
            get { return ResourceManager.GetString("GPD_KeyedValuesCollection_TValue", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_MethodInvoker_T
        {
            get { return ResourceManager.GetString("GPD_MethodInvoker_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_ObjectEditor_T
        {
            get { return ResourceManager.GetString("GPD_ObjectEditor_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_ObjectFactory_T
        {
            get { return ResourceManager.GetString("GPD_ObjectFactory_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_OutputParameterType_T
        {
            get { return ResourceManager.GetString("GPD_OutputParameterType_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_PropertyFilterTest_TSource
        {
            get { return ResourceManager.GetString("GPD_PropertyFilterTest_TSource", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_PropertyGetter_T
        {
            get { return ResourceManager.GetString("GPD_PropertyGetter_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_PropertyGetter_U
        {
            get { return ResourceManager.GetString("GPD_PropertyGetter_U", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_PropertySetter_T
        {
            get { return ResourceManager.GetString("GPD_PropertySetter_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_PropertySetter_U
        {
            get { return ResourceManager.GetString("GPD_PropertySetter_U", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_Queue_T
        {
            get { return ResourceManager.GetString("GPD_Queue_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_ResourceBase_T
        {
            get { return ResourceManager.GetString("GPD_ResourceBase_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_RowDisaggregator_T
        {
            get { return ResourceManager.GetString("GPD_RowDisaggregator_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_SettingsClientBase_K
        {
            get { return ResourceManager.GetString("GPD_SettingsClientBase_K", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_SettingsClientBase_T
        {
            get { return ResourceManager.GetString("GPD_SettingsClientBase_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_SettingsClientBase_V
        {
            get { return ResourceManager.GetString("GPD_SettingsClientBase_V", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_SettingsStoreBase_K
        {
            get { return ResourceManager.GetString("GPD_SettingsStoreBase_K", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_SettingsStoreBase_T
        {
            get { return ResourceManager.GetString("GPD_SettingsStoreBase_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_SettingsStoreBase_V
        {
            get { return ResourceManager.GetString("GPD_SettingsStoreBase_V", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_Store_T
        {
            get { return ResourceManager.GetString("GPD_Store_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_TestBase_T
        {
            get { return ResourceManager.GetString("GPD_TestBase_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_TestBase_U
        {
            get { return ResourceManager.GetString("GPD_TestBase_U", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_TestGate_T
        {
            get { return ResourceManager.GetString("GPD_TestGate_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_TestGate_U
        {
            get { return ResourceManager.GetString("GPD_TestGate_U", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_Unique_T
        {
            get { return ResourceManager.GetString("GPD_Unique_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_Unit_TBaseUnit
        {
            get { return ResourceManager.GetString("GPD_Unit_TBaseUnit", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_UnitConverter_TBaseUnit
        {
            get { return ResourceManager.GetString("GPD_UnitConverter_TBaseUnit", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_UnitsEnumerableCalculationBase_TBaseUnit
        {
            get { return ResourceManager.GetString("GPD_UnitsEnumerableCalculationBase_TBaseUnit", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_UnitsSumBase_T
        {
            get { return ResourceManager.GetString("GPD_UnitsSumBase_T", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_UnitsSumBase_TBaseUnit
        {
            get { return ResourceManager.GetString("GPD_UnitsSumBase_TBaseUnit", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string GPD_VariableDataInputTransform_T
        {
            get { return ResourceManager.GetString("GPD_VariableDataInputTransform_T", resourceCulture); }
        }

        /// <summary>
        /// IB_ entries come in description and display-name pairs for each pause behaviour.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IB_Desc_FilterEditableConditionalPauseBehaviour
        {
            get { return ResourceManager.GetString("IB_Desc_FilterEditableConditionalPauseBehaviour", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IB_Desc_HitCountPauseBehaviour
        {
            get { return ResourceManager.GetString("IB_Desc_HitCountPauseBehaviour", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IB_DisplayName_FilterEditableConditionalPauseBehaviour
        {
            get { return ResourceManager.GetString("IB_DisplayName_FilterEditableConditionalPauseBehaviour", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IB_DisplayName_HitCountPauseBehaviour
        {
            get { return ResourceManager.GetString("IB_DisplayName_HitCountPauseBehaviour", resourceCulture); }
        }

        /// <summary>
        /// One entry per kind of interrupt behaviour description, each looked up by its own key.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string InterruptBehaviourDescription_Always
        {
            get { return ResourceManager.GetString("InterruptBehaviourDescription_Always", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string InterruptBehaviourDescription_And
        {
            get { return ResourceManager.GetString("InterruptBehaviourDescription_And", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string InterruptBehaviourDescription_HitCountEquals
        {
            get { return ResourceManager.GetString("InterruptBehaviourDescription_HitCountEquals", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string InterruptBehaviourDescription_HitCountGTE
        {
            get { return ResourceManager.GetString("InterruptBehaviourDescription_HitCountGTE", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string InterruptBehaviourDescription_HitCountMultipleOf
        {
            get { return ResourceManager.GetString("InterruptBehaviourDescription_HitCountMultipleOf", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string InterruptBehaviourDescription_Never
        {
            get { return ResourceManager.GetString("InterruptBehaviourDescription_Never", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string InterruptBehaviourDescription_Once
        {
            get { return ResourceManager.GetString("InterruptBehaviourDescription_Once", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string InterruptBehaviourDescription_When
        {
            get { return ResourceManager.GetString("InterruptBehaviourDescription_When", resourceCulture); }
        }

        /// <summary>
        /// LabelText_ entries are label captions, each looked up under its own key.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_AvailableInterruptBehaviours
        {
            get { return ResourceManager.GetString("LabelText_AvailableInterruptBehaviours", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_ClientId
        {
            get { return ResourceManager.GetString("LabelText_ClientId", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_Completed
        {
            get { return ResourceManager.GetString("LabelText_Completed", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_ConfirmPassword
        {
            get { return ResourceManager.GetString("LabelText_ConfirmPassword", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_ConfirmRegistrationName
        {
            get { return ResourceManager.GetString("LabelText_ConfirmRegistrationName", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_ConnectionString
        {
            get { return ResourceManager.GetString("LabelText_ConnectionString", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_Directory
        {
            get { return ResourceManager.GetString("LabelText_Directory", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_EnableVisualFeedback
        {
            get { return ResourceManager.GetString("LabelText_EnableVisualFeedback", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_EntryData
        {
            get { return ResourceManager.GetString("LabelText_EntryData", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_FileName
        {
            get { return ResourceManager.GetString("LabelText_FileName", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_FindWhat
        {
            get { return ResourceManager.GetString("LabelText_FindWhat", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_IncludedInterruptBehaviours
        {
            get { return ResourceManager.GetString("LabelText_IncludedInterruptBehaviours", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_LicenceKey
        {
            get { return ResourceManager.GetString("LabelText_LicenceKey", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_Licensee
        {
            get { return ResourceManager.GetString("LabelText_Licensee", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_MatchCase
        {
            get { return ResourceManager.GetString("LabelText_MatchCase", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_MatchWholeWord
        {
            get { return ResourceManager.GetString("LabelText_MatchWholeWord", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_New
        {
            get { return ResourceManager.GetString("LabelText_New", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_NewPassword
        {
            get { return ResourceManager.GetString("LabelText_NewPassword", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_OldPassword
        {
            get { return ResourceManager.GetString("LabelText_OldPassword", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_Password
        {
            get { return ResourceManager.GetString("LabelText_Password", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_Path
        {
            get { return ResourceManager.GetString("LabelText_Path", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_Precision
        {
            get { return ResourceManager.GetString("LabelText_Precision", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_SearchScope
        {
            get { return ResourceManager.GetString("LabelText_SearchScope", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_Source
        {
            get { return ResourceManager.GetString("LabelText_Source", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_TimesTenToThePower
        {
            get { return ResourceManager.GetString("LabelText_TimesTenToThePower", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_Type
        {
            get { return ResourceManager.GetString("LabelText_Type", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_UseNullTestData
        {
            get { return ResourceManager.GetString("LabelText_UseNullTestData", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_Value
        {
            get { return ResourceManager.GetString("LabelText_Value", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LabelText_Version
        {
            get { return ResourceManager.GetString("LabelText_Version", resourceCulture); }
        }

        /// <summary>
        /// LD_ entries follow &lt;class&gt;_&lt;property&gt; and are looked up by string from
        /// LocalizedDescription attributes, so the key must stay as it is even if the property is
        /// renamed.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_Aggregator_Collection
        {
            get { return ResourceManager.GetString("LD_Aggregator_Collection", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_Aggregator_Strict
        {
            get { return ResourceManager.GetString("LD_Aggregator_Strict", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_Approximate_Delta
        {
            get { return ResourceManager.GetString("LD_Approximate_Delta", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_AssemblyBasedNamedResourceProvider_ResourceName
        {
            get { return ResourceManager.GetString("LD_AssemblyBasedNamedResourceProvider_ResourceName", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_AssemblyBasedProjectProvider_FilePath
        {
            get { return ResourceManager.GetString("LD_AssemblyBasedProjectProvider_FilePath", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_AttachedPropertyCoordinator_PropertyName
        {
            get { return ResourceManager.GetString("LD_AttachedPropertyCoordinator_PropertyName", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_AttachedPropertyTest_PropertyName
        {
            get { return ResourceManager.GetString("LD_AttachedPropertyTest_PropertyName", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_BlindUnitConverter_Symbol
        {
            get { return ResourceManager.GetString("LD_BlindUnitConverter_Symbol", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_Calculator_A
        {
            get { return ResourceManager.GetString("LD_Calculator_A", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_Calculator_B
        {
            get { return ResourceManager.GetString("LD_Calculator_B", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_Calculator_Operator
        {
            get { return ResourceManager.GetString("LD_Calculator_Operator", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_Clock_Interval
        {
            get { return ResourceManager.GetString("LD_Clock_Interval", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_ColDisaggregator_Collection
        {
            get { return ResourceManager.GetString("LD_ColDisaggregator_Collection", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_ColDisaggregator_Strict
        {
            get { return ResourceManager.GetString("LD_ColDisaggregator_Strict", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_CompositeFilterViewModel_FilterDataType
        {
            get { return ResourceManager.GetString("LD_CompositeFilterViewModel_FilterDataType", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_CompositeFilterViewModel_FilterDescription
        {
            get { return ResourceManager.GetString("LD_CompositeFilterViewModel_FilterDescription", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_CompositeFilterViewModel_Name
        {
            get { return ResourceManager.GetString("LD_CompositeFilterViewModel_Name", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_Connection_ConnectionNumber
        {
            get { return ResourceManager.GetString("LD_Connection_ConnectionNumber", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_Connection_Plug
        {
            get { return ResourceManager.GetString("LD_Connection_Plug", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_Connection_Socket
        {
            get { return ResourceManager.GetString("LD_Connection_Socket", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_Connection_TransmissionGuaranteed
        {
            get { return ResourceManager.GetString("LD_Connection_TransmissionGuaranteed", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_Connector_DataType
        {
            get { return ResourceManager.GetString("LD_Connector_DataType", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_Connector_Description
        {
            get { return ResourceManager.GetString("LD_Connector_Description", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_Connector_Host
        {
            get { return ResourceManager.GetString("LD_Connector_Host", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_Connector_UserName
        {
            get { return ResourceManager.GetString("LD_Connector_UserName", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_ConnectorHost_IncludeEnablePlug
        {
            get { return ResourceManager.GetString("LD_ConnectorHost_IncludeEnablePlug", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_ConnectorHost_IncludeErrorSocket
        {
            get { return ResourceManager.GetString("LD_ConnectorHost_IncludeErrorSocket", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_ConverterBase_ConversionsImpossible
        {
            get { return ResourceManager.GetString("LD_ConverterBase_ConversionsImpossible", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_Counter_MaxValue
        {
            get { return ResourceManager.GetString("LD_Counter_MaxValue", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_CoupledUpdateInstruction_TableName
        {
            get { return ResourceManager.GetString("LD_CoupledUpdateInstruction_TableName", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_Curve_Points
        {
            get { return ResourceManager.GetString("LD_Curve_Points", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_Curve_ProviderAndType
        {
            get { return ResourceManager.GetString("LD_Curve_ProviderAndType", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_Curve_State
        {
            get { return ResourceManager.GetString("LD_Curve_State", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_DatabaseQuery_ConfigurationProvider
        {
            get { return ResourceManager.GetString("LD_DatabaseQuery_ConfigurationProvider", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_DataInstructionBase_InstructionName
        {
            get { return ResourceManager.GetString("LD_DataInstructionBase_InstructionName", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_DataRequestBuilder_TransactionRequirement
        {
            get { return ResourceManager.GetString("LD_DataRequestBuilder_TransactionRequirement", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_DataSource_ConfigurationProvider
        {
            get { return ResourceManager.GetString("LD_DataSource_ConfigurationProvider", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_DirectoryCopier_OverwriteFiles
        {
            get { return ResourceManager.GetString("LD_DirectoryCopier_OverwriteFiles", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_DirectoryCopier_SourceDirectoryName
        {
            get { return ResourceManager.GetString("LD_DirectoryCopier_SourceDirectoryName", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_DirectoryDeleter_DeleteIfNotEmpty
        {
            get { return ResourceManager.GetString("LD_DirectoryDeleter_DeleteIfNotEmpty", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_DirectoryListing_IgnoreUnauthorisedAccessErrors
        {
            get { return ResourceManager.GetString("LD_DirectoryListing_IgnoreUnauthorisedAccessErrors", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_DirectoryListing_Path
        {
            get { return ResourceManager.GetString("LD_DirectoryListing_Path", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_EditableGate_Constraints
        {
            get { return ResourceManager.GetString("LD_EditableGate_Constraints", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_EditableGate_Data
        {
            get { return ResourceManager.GetString("LD_EditableGate_Data", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_EditableGate_Exposed
        {
            get { return ResourceManager.GetString("LD_EditableGate_Exposed", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_EditableGate_ParameterDescription
        {
            get { return ResourceManager.GetString("LD_EditableGate_ParameterDescription", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_EditableGate_ParameterName
        {
            get { return ResourceManager.GetString("LD_EditableGate_ParameterName", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_EditableItemList_Items
        {
            get { return ResourceManager.GetString("LD_EditableItemList_Items", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_EnumerableSkip_SkipCount
        {
            get { return ResourceManager.GetString("LD_EnumerableSkip_SkipCount", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_EnumerableSort_SortAscending
        {
            get { return ResourceManager.GetString("LD_EnumerableSort_SortAscending", resourceCulture); }
        }

        /// <summary>
        /// Constants.LD_EnumerableSortOnBase_DeferExecution holds this key as a string.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_EnumerableSortOnBase_DeferExecution
        {
            get { return ResourceManager.GetString("LD_EnumerableSortOnBase_DeferExecution", resourceCulture); }
        }

        /// <summary>
        /// Constants.LD_EnumerableSortOnBase_SortAscending holds this key as a string.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_EnumerableSortOnBase_SortAscending
        {
            get { return ResourceManager.GetString("LD_EnumerableSortOnBase_SortAscending", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_EnumerableTake_TakeCount
        {
            get { return ResourceManager.GetString("LD_EnumerableTake_TakeCount", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_Feature_Enabled
        {
            get { return ResourceManager.GetString("LD_Feature_Enabled", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_Feature_Name
        {
            get { return ResourceManager.GetString("LD_Feature_Name", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_Feature_Parent
        {
            get { return ResourceManager.GetString("LD_Feature_Parent", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_Feature_TemplateName
        {
            get { return ResourceManager.GetString("LD_Feature_TemplateName", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_FileBasedResourceProvider_FilePath
        {
            get { return ResourceManager.GetString("LD_FileBasedResourceProvider_FilePath", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_FileCopier_SourceFileName
        {
            get { return ResourceManager.GetString("LD_FileCopier_SourceFileName", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_FileExtractor_FilePath
        {
            get { return ResourceManager.GetString("LD_FileExtractor_FilePath", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_FileWriter_OverwriteIfExists
        {
            get { return ResourceManager.GetString("LD_FileWriter_OverwriteIfExists", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_FillInstruction_ParameterValues
        {
            get { return ResourceManager.GetString("LD_FillInstruction_ParameterValues", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_FillInstruction_TableNames
        {
            get { return ResourceManager.GetString("LD_FillInstruction_TableNames", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_FilterEditableConditionalPauseBehaviour_Filter
        {
            get { return ResourceManager.GetString("LD_FilterEditableConditionalPauseBehaviour_Filter", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_FilterGroup_Name
        {
            get { return ResourceManager.GetString("LD_FilterGroup_Name", resourceCulture); }
        }

        /// <summary>
        /// FilterTest.Name names this key in its LocalizedDescription attribute.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_FilterTest_Name
        {
            get { return ResourceManager.GetString("LD_FilterTest_Name", resourceCulture); }
        }

        /// <summary>
        /// FilterTest.TestOperand names this key in its LocalizedDescription attribute.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_FilterTest_TestOperand
        {
            get { return ResourceManager.GetString("LD_FilterTest_TestOperand", resourceCulture); }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string LD_FirstOrLastOf_FilterAndType
        {
            get { return ResourceManager.GetString("LD_FirstOrLastOf_FilterAndType", resourceCulture); }
        }
    }
}
