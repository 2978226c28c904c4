/*
 * Drives a lookup-table test grid in which each row of TestItems carries an input side, an output
 * side or both. Inputs and outputs are each kept packed from the top, so adding or removing one
 * kind shifts the other kind to close the gap and drops a trailing row left empty. Test converts
 * the included input strings to typed values and queries the given table. It then writes the
 * matched outputs back as strings and sets the status image and text. Neutralise resets that
 * status to pending.
 */
using DALLETRA.Lookup;
using DALLETRA.MvvmCore;
using DALLETRA.Resources;
using DALLETRA.TypeConversion;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace DALLETRA.ViewModel
{
    public sealed class LookupTableTestViewModel : ViewModelBase
    {
        internal LookupTableTestViewModel()
            : base()
        {
            // Starts in the pending state, so the status image and text are set before any test
            // runs.
            Neutralise();
        }

        public void AddInput(string name, Type type, int index)
        {
            var item = new LookupTableTestItemViewModel();

            item.SetInput(name, type);

            var items = this.TestItems;

            // An index at or past the end appends the row without disturbing existing outputs. An
            // inserted row has no output, so the outputs below it are pulled up to fill its slot.
            if (index >= items.Count)
            {
                items.Add(item);
            }
            else
            {
                items.Insert(index, item);

                ShiftOutputsUp(index);
            }
        }

        private void ShiftOutputsUp(int index)
        {
            var items = this.TestItems;

            int outputCount = GetOutputCount();

            // Each row from index takes the output of the row below it. Example: with outputs in
            // rows 0–2 (count 3), inserting an input at 1 leaves outputs in rows 0, 2 and 3. Steps
            // i = 1 and 2 copy rows 2 and 3 up, then row 3 is cleared and removed if its input
            // side is empty.
            for (int i = index; i < outputCount; i++)
            {
                items[i].CloneOutput(items[i + 1]);
            }

            items[outputCount].ClearOutput();

            RemoveLastItemIfEmpty();
        }

        private int GetOutputCount()
        {
            return this.TestItems
                .Count(ti => ti.IsOutput);
        }

        public void ChangeInputName(string from, string to)
        {
            var input = FindInput(from);

            input.InputName = to;
        }

        public void ChangeInputType(string name, Type to)
        {
            var input = FindInput(name);

            input.ChangeType(to);
        }

        public void RemoveInput(string name)
        {
            var input = FindInput(name);

            // The input is cleared in place, then the inputs below it move up one row into the
            // gap.
            input.ClearInput();

            int index = this.TestItems.IndexOf(input);

            ShiftInputsUp(index);
        }

        public void AddOutput(string name, int index)
        {
            var item = new LookupTableTestItemViewModel();

            item.SetOutput(name);

            var items = this.TestItems;

            if (index >= items.Count)
            {
                items.Add(item);
            }
            else
            {
                items.Insert(index, item);

                // Mirrors the input case: the new row holds only an output, so the inputs below it
                // shift up.
                ShiftInputsUp(index);
            }
        }

        private void ShiftInputsUp(int index)
        {
            var items = this.TestItems;

            int inputCount = GetInputCount();

            for (int i = index; i < inputCount; i++)
            {
                items[i].CloneInput(items[i + 1]);
            }

            items[inputCount].ClearInput();

            RemoveLastItemIfEmpty();
        }

        private int GetInputCount()
        {
            return this.TestItems
                .Count(ti => ti.IsInput);
        }

        /// <summary>
        /// Only the final row is checked, and it is removed only if it has neither side; an empty
        /// TestItems is left alone.
        /// </summary>
        private void RemoveLastItemIfEmpty()
        {
            var items = this.TestItems;

            var last = items.LastOrDefault();

            if (last != null)
            {
                if (!last.IsInput && !last.IsOutput)
                {
                    items.Remove(last);
                }
            }
        }

        public void ChangeOutputName(string from, string to)
        {
            var output = FindOutput(from);

            output.OutputName = to;
        }

        public void RemoveOutput(string name)
        {
            var output = FindOutput(name);

            output.ClearOutput();

            int index = this.TestItems.IndexOf(output);

            ShiftOutputsUp(index);
        }

        /// <summary>
        /// First throws InvalidOperationException when no row has the name, and with duplicate
        /// names the topmost row wins. FindOutput behaves the same way.
        /// </summary>
        private LookupTableTestItemViewModel FindInput(string name)
        {
            return this.TestItems
                .First(i => i.InputName == name);
        }

        private LookupTableTestItemViewModel FindOutput(string name)
        {
            return this.TestItems
                .First(i => i.OutputName == name);
        }

        public void Clear()
        {
            this.TestItems.Clear();
        }

        public ObservableCollection<LookupTableTestItemViewModel> TestItems
        {
            get
            {
                return m_testItems;
            }
        }

        /// <summary>
        /// Called on construction and when an input fails to convert. It marks the outputs as
        /// unknown, drops any no-match flag and shows the pending status.
        /// </summary>
        public void Neutralise()
        {
            this.OutputsUnknown = true;
            this.NoMatch = false;

            UpdateTestResultState();
        }

        public bool OutputsUnknown
        {
            get
            {
                return m_outputsUnknown;
            }
            private set
            {
                this.SetProperty(ref m_outputsUnknown, value, () => this.OutputsUnknown);
            }
        }

        public bool NoMatch
        {
            get
            {
                return m_noMatch;
            }
            private set
            {
                this.SetProperty(ref m_noMatch, value, () => this.NoMatch);
            }
        }

        public int Test(ILookupTable lookupTable)
        {
            int matchingRowNumber = -1;
            
            // Cleared up front so UpdateTestResultState reports a match or no match instead of
            // pending; a conversion failure below sets it back through Neutralise.
            this.OutputsUnknown = false;

            var inputParameterSet = new InputParameterSet();

            var inputViewModels = GetIncludedInputTestItems();

            foreach (var vm in inputViewModels)
            {
                // AddParameter is generic, so it is closed over each row's runtime type. A type
                // that does not implement IComparable of itself makes MakeGenericMethod throw
                // ArgumentException.
                var method = s_genericAddMethod.MakeGenericMethod(vm.Type);

                bool failed;

                // Any input that fails to convert aborts the whole test: it returns -1, puts the
                // status back to pending and leaves the output values untouched.
                var convertedInputValue = ConverterFactory.Convert(vm.InputValue, vm.Type, out failed);

                if (failed)
                {
                    Neutralise();

                    return matchingRowNumber;
                }

                method.Invoke(null, new object[] { inputParameterSet, vm.InputName, convertedInputValue });
            }

            var outputViewModels = GetOutputTestItems();
            
            var outputParameterSet = lookupTable.Find(inputParameterSet);

            // When no row matches, every output is blanked and -1 is returned.
            if (outputParameterSet == null)
            {
                this.NoMatch = true;

                foreach (var vm in outputViewModels)
                {
                    vm.OutputValue = null;
                }

                UpdateTestResultState();

                return matchingRowNumber;
            }
            else
            {
                this.NoMatch = false;
            }

            matchingRowNumber = outputParameterSet.RowNumber;

            var retrievedOutputs =
                outputParameterSet.GetParameters();
            
            foreach (var vm in outputViewModels)
            {
                // Every output row needs a parameter of the same name in the result, or First
                // throws.
                var outputValue = retrievedOutputs
                    .First(k => k.Key == vm.OutputName)
                    .Value;

                vm.OutputValue = outputValue == null ? null : outputValue.ToString();
            }

            UpdateTestResultState(matchingRowNumber);
            
            return matchingRowNumber;
        }

        private IEnumerable<LookupTableTestItemViewModel> GetIncludedInputTestItems()
        {
            return this.TestItems
                .Where(i => i.IsInput && i.Included);
        }

        private IEnumerable<LookupTableTestItemViewModel> GetOutputTestItems()
        {
            return this.TestItems
                .Where(i => i.IsOutput);
        }

        /// <summary>
        /// Looked up by name among the non-public static members, once for the type. It bridges a
        /// Type known only at run time to the generic Add call.
        /// </summary>
        static readonly MethodInfo s_genericAddMethod =
            typeof(LookupTableTestViewModel)
                .GetMethod("AddParameter", BindingFlags.NonPublic | BindingFlags.Static);

        static void AddParameter<T>(InputParameterSet ips, string name, T value)
            where T : System.IComparable<T>
        {
            ips.Add<T>(name, value);
        }

        public string TestResultImageName
        {
            get
            {
                return m_testResultImageName;
            }
            private set
            {
                this.SetProperty(ref m_testResultImageName, value, () => this.TestResultImageName);
            }
        }

        public string TestResultStatus
        {
            get
            {
                return m_testResultStatus;
            }
            private set
            {
                this.SetProperty(ref m_testResultStatus, value, () => this.TestResultStatus);
            }
        }

        /// <summary>
        /// Pending takes precedence over no match, and no match takes precedence over a match. Row
        /// 0 gets the table-output wording; any other row number, such as 7, is formatted into the
        /// matching-row text.
        /// </summary>
        private void UpdateTestResultState(int matchingRowNumber = -1)
        {
            if (this.OutputsUnknown)
            {
                this.TestResultImageName = "QuestionMark_Small";

                this.TestResultStatus = TextResources.LookupTestResult_Pending;

                return;
            }

            if (this.NoMatch)
            {
                this.TestResultImageName = "NoEntry";

                this.TestResultStatus = TextResources.LookupTestResult_NoMatchFound;

                return;
            }

            this.TestResultImageName = "Tick_Small";

            if (matchingRowNumber == 0)
            {
                this.TestResultStatus = TextResources.LookupTestResult_TableOutputMatched;
            }
            else
            {
                this.TestResultStatus = string.Format(
                    TextResources.LookupTestResult_MatchingRowFound,
                    matchingRowNumber);
            }
        }

        bool m_outputsUnknown;
        bool m_noMatch;
        string m_testResultImageName;
        string m_testResultStatus;

        /// <summary>
        /// Created once and never replaced, and Clear only empties it, so TestItems always returns
        /// the same instance.
        /// </summary>
        ObservableCollection<LookupTableTestItemViewModel> m_testItems =
            new ObservableCollection<LookupTableTestItemViewModel>();
    }
}
