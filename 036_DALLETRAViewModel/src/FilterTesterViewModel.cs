/*
 * Backs a dialog that runs a filter against one test value and reports the outcome as an image
 * name. The image is QuestionMark_Large until a test runs, then Tick_Large when the filter passes
 * or Cross_Large otherwise. Assigning Filter derives the filter's data type, its text and whether
 * null test data is allowed. TestCommand then closes the generic test methods over that runtime
 * type by reflection, converts the entered test data to it and calls Passed. Changing TestData or
 * UseNullTestData puts the question-mark image back, so a result from earlier data is not left on
 * screen.
 */
using System;
using System.Text;
using System.ComponentModel.Composition;
using System.Windows.Input;
using System.Reflection;

using Cinch;

using MEFedMVVM.ViewModelLocator;

using DALLETRA.Common;
using DALLETRA.Extensions;
using DALLETRA.Filters;
using DALLETRA.Filters.Extensions;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TypeConversion;
using DALLETRA.TypeEditor.Wpf;

namespace DALLETRA.ViewModel
{
  [ExportViewModel("DALLETRA.ViewModel.FilterTesterViewModel")]
  [PartCreationPolicy(CreationPolicy.NonShared)]
  internal sealed class FilterTesterViewModel : DialogViewModelBase
  {
    #region Fields
    /// <summary>
    /// Looked up once by name. Test closes it over FilterDataType, which is only known at run time,
    /// so IFilter&lt;T&gt; can be called with the right T.
    /// </summary>
    private static MethodInfo s_testMethod = typeof(FilterTesterViewModel).GetMethod("TestFilter", BindingFlags.NonPublic | BindingFlags.Instance);
    /// <summary>
    /// Closed over both the filter's data type and the runtime type of the test data, so the
    /// converter is picked by the data's actual type.
    /// </summary>
    private static MethodInfo s_testFilterwithDataMethod = typeof(FilterTesterViewModel).GetMethod("TestFilterWithData", BindingFlags.NonPublic | BindingFlags.Instance);
    private static readonly string s_failedTestImageName = @"Cross_Large";

    private object m_filter;
    private Type m_filterDataType;
    private bool m_isStringTypeData;
    private ITypeEditorSource m_typeEditorSource;
    private string m_filterText;
    private object m_testData;
    private bool m_filterDataTypeIsNullable;
    private bool m_useNullTestData;
    private string m_resultImageName;
    private bool m_canTest;
    #endregion

    #region MEF constructor
    [ImportingConstructor]
    public FilterTesterViewModel(ITypeEditorSource typeEditorSource, IViewAwareStatus status, IMediator mediator)
      : base(status, mediator)
    {
      ArgumentValidator.CheckForNullReference(typeEditorSource, "typeEditorSource");
      this.TypeEditorSource = typeEditorSource;
      this.TestData = null;
      this.ResetResultImage();

      this.CreateCommands();
    }
    #endregion

    #region Private kit
    private void CreateCommands()
    {
      this.TestCommand = new RelayCommand(Test, CanTest);
      this.ResetResultImageCommand = new RelayCommand(o => this.ResetResultImage());
    }

    private void ResetResultImage()
    {
      ResultImageName = @"QuestionMark_Large";
    }
    #endregion

    #region Public properties
    public object Filter
    {
      get
      {
        return this.m_filter;
      }
      set
      {
        m_filter = value;
        // Cleared first so that, through its setter, null test data is switched off before the new
        // filter's type is examined.
        FilterDataTypeIsNullable = false;
        if (value != null)
        {
          Type type;
          // IsFilter reports the T of the IFilter<T> the object implements. That T becomes
          // FilterDataType and drives every later conversion.
          if (m_filter.GetType().IsFilter(out type))
          {
            FilterDataType = type;
            FilterText = value.ToString();
            m_canTest = true;
            // Null test data is offered only when GetDefaultValue returns null for the data type,
            // as for a reference type.
            FilterDataTypeIsNullable = type.GetDefaultValue() == null;
          }
          else
          {
            // Objects that implement no IFilter<T> are refused with an exception.
            throw new InvalidOperationException(string.Format(
              "The supplied object does not implement {0}", typeof(IFilter<>).FullName));
          }
        }
        else
        {
          // A null filter clears the type and text and disables TestCommand through m_canTest.
          this.FilterDataType = null;
          this.FilterText = string.Empty;
          this.m_canTest = false;
        }
      }
    }

    public Type FilterDataType
    {
      get
      {
        return m_filterDataType;
      }
      private set
      {
        // IsStringTypeData is recomputed only when the stored type changed. A null type gives
        // false.
        if (base.SetProperty(ref this.m_filterDataType, value, () => FilterDataType))
        {
          IsStringTypeData = typeof(string).IsAssignableFrom(value);
        }
      }
    }

    public bool IsStringTypeData
    {
      get
      {
        return this.m_isStringTypeData;
      }
      private set
      {
        SetProperty(ref this.m_isStringTypeData, value, () => IsStringTypeData);
      }
    }

    public ITypeEditorSource TypeEditorSource
    {
      get
      {
        return m_typeEditorSource;
      }
      private set
      {
        m_typeEditorSource = value;
      }
    }

    public string FilterText
    {
      get
      {
        return m_filterText;
      }
      private set
      {
        SetProperty(ref this.m_filterText, value, () => FilterText);
      }
    }

    public object TestData
    {
      get
      {
        // While null test data is chosen, the entered value stays in m_testData but is hidden, so
        // switching back restores it.
        if (!UseNullTestData)
        {
          return this.m_testData;
        }
        return null;
      }
      set
      {
        SetProperty(ref this.m_testData, value, () => this.TestData);
        // New data invalidates the previous result, so the image returns to the question mark.
        ResetResultImage();
      }
    }

    public bool FilterDataTypeIsNullable
    {
      get
      {
        return m_filterDataTypeIsNullable;
      }
      private set
      {
        SetProperty(ref this.m_filterDataTypeIsNullable, value, () => FilterDataTypeIsNullable);
        // A type whose default is not null cannot take null data, so that choice is turned off
        // with it.
        if (!value)
        {
          this.UseNullTestData = false;
        }
      }
    }

    public bool UseNullTestData
    {
      get
      {
        return this.m_useNullTestData;
      }
      set
      {
        // Turning the option on is ignored unless the data type is nullable. Turning it off always
        // goes through.
        if (this.FilterDataTypeIsNullable || !value)
        {
          if (SetProperty(ref this.m_useNullTestData, value, () => UseNullTestData))
          {
            ResetResultImage();
            // TestData's getter depends on this flag, so bindings must re-read it.
            this.OnPropertyChanged(() => TestData);
          }
        }
      }
    }

    public string ResultImageName
    {
      get
      {
        return this.m_resultImageName;
      }
      private set
      {
        SetProperty(ref this.m_resultImageName, value, () => ResultImageName);
      }
    }

    public ICommand TestCommand { get; private set; }
    private bool CanTest(object param)
    {
      return m_canTest;
    }

    private void Test(object param)
    {
      // Closes TestFilter over FilterDataType and passes the stored filter as its IFilter<T>
      // argument.
      var mi = s_testMethod.MakeGenericMethod(FilterDataType);
      mi.Invoke(this, new object[] { m_filter });
    }

    public ICommand ResetResultImageCommand { get; private set; }
    #endregion

    #region Test private kit
    private void TestFilter<T>(IFilter<T> filter)
    {
      // The cross is the result for every path that never reaches Passed, such as a reference-type
      // T with no test data.
      var imageName = s_failedTestImageName;
      if (UseNullTestData)
      {
        // Null data goes straight to the filter as default(T), with no conversion.
        imageName = GetTestFilterResultImageName(filter, default(T));
      }
      else
      {
        // When nothing was entered, a value-type T is still tested with its boxed default, for
        // example 0 for int. A reference-type T leaves testData null, so the cross stands.
        var testData = TestData ?? default(T);
        if (testData != null)
        {
          var dataType = testData.GetType();
          // Closing over the data's runtime type lets the converter match it. For example, string
          // text entered for an IFilter<int> selects a string-to-int converter.
          var mi = s_testFilterwithDataMethod.MakeGenericMethod(typeof(T), dataType);
          imageName = (string)mi.Invoke(this, new object[] { filter, testData });
        }
      }
      ResultImageName = imageName;
    }

    private string TestFilterWithData<T, U>(IFilter<T> filter, U testData)
    {
      var result = s_failedTestImageName;
      // Without a converter the data cannot reach the filter, so the cross is returned.
      var converter = ConverterFactory.GetConverter<U, T>();
      if (converter != null)
      {
        // A conversion that throws is treated as a failed test rather than an error.
        try
        {
          var data = converter.Convert(testData);
          result = GetTestFilterResultImageName(filter, data);
        }
        catch
        { }
      }
      return result;
    }

    private string GetTestFilterResultImageName<T>(IFilter<T> filter, T data)
    {
      var result = s_failedTestImageName;
      try
      {
        // Only a true result gives the tick. A false result, or any exception thrown by Passed,
        // leaves the cross.
        if (filter.Passed(data))
        {
          result = @"Tick_Large";
        }
      }
      catch
      { }
      return result;
    }
    #endregion
  }
}
