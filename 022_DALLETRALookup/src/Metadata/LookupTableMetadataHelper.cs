/*
 * Converts between lookup tables and their serialisable metadata. CreateMetadataShell numbers each
 * distinct parameter type and each output from 1, then records default values against those output
 * ids. GetOperatorMetadata flattens an operator into one EntryOperator per threshold, and
 * CreateOperator rebuilds an operator from those entries. Stored strings are parsed back through
 * each type's TypeConverter, and CreateLookupTable hands the metadata to a helper chosen by the
 * number of outputs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using DALLETRA.Lookup.Metadata;

namespace DALLETRA.Lookup.Metadata 
{
    internal static class LookupTableMetadataHelper
    {
        /// <summary>
        /// The steps must run in this order: AddTableOutputs reads TypeIds filled by AddTypes, and
        /// AddOutputParameters reads OutputIds filled by AddTableOutputs, so a missing key throws
        /// KeyNotFoundException.
        /// </summary>
        public static LookupTableMetadata CreateMetadataShell(ILookupTable table)
        {
            var metadata = new LookupTableMetadata { Name = table.Name };

            metadata.TypeIds = new Dictionary<Type, int>();
            AddTypes(metadata, table);

            metadata.OutputIds = new Dictionary<string, int>();
            AddTableOutputs(metadata, table);
            AddOutputParameters(metadata, table, metadata.OutputIds);

            return metadata;
        }

        /// <summary>
        /// Ids start at 1 and follow first appearance across inputs then outputs; with input Age:
        /// int and outputs Rate: double and Band: int, int gets 1 and double gets 2, while the
        /// repeat of int is skipped because HashSet.Add returns false.
        /// </summary>
        private static void AddTypes(LookupTableMetadata metadata, ILookupTable table)
        {
            int id = 0;

            var types = new HashSet<Type>();

            foreach (var pair in table.InputParameters.Concat(table.OutputParameters))
            {
                if (types.Add(pair.Value))
                {
                    metadata.Types.Add(new TypeMetadata { Id = ++id, TypeName = pair.Value.FullName });
                    metadata.TypeIds[pair.Value] = id;
                }
            }
        }

        /// <summary>
        /// Output ids also start at 1 in declaration order, so with outputs Rate then Band, Rate is
        /// 1 and Band is 2.
        /// </summary>
        private static void AddTableOutputs(LookupTableMetadata metadata, ILookupTable table)
        {
            int id = 0;

            foreach (var pair in table.OutputParameters)
            {
                metadata.TableOutputs.Add(new TableOutput
                {
                    Id = ++id,
                    TypeId = metadata.TypeIds[pair.Value],
                    Name = pair.Key
                });

                metadata.OutputIds[pair.Key] = id;
            }
        }

        /// <summary>
        /// Stores each default as a string keyed by its output id; a default whose name is not in
        /// outputIds throws KeyNotFoundException, and a null DefaultValues adds nothing.
        /// </summary>
        public static void AddOutputParameters(LookupEntryMetadataContainer container, ILookup lookup, Dictionary<string, int> outputIds)
        {
            var values = lookup.DefaultValues;

            if (values != null)
            {
                foreach (var kvp in values.GetParameters())
                {
                    var name = kvp.Key;
                    // A null value is kept as a null string instead of calling ToString on it.
                    var value = kvp.Value == null ? null : kvp.Value.ToString();

                    container.DefaultValues.Add(new LookupOutputParameter
                    {
                        TableOutputId = outputIds[name],
                        Value = value
                    });
                }
            }
        }

        /// <summary>
        /// As an iterator, this raises ArgumentException for an unknown operator only when the
        /// result is enumerated, not when it is called. A range yields Op1's entries before Op2's,
        /// so a range of two single-threshold operators gives exactly two entries in that order,
        /// which CreateOperator turns back into left and right operands.
        /// </summary>
        public static IEnumerable<EntryOperator> GetOperatorMetadata<T>(Operator<T> op) where T : IComparable<T>    
        {
            if (op is SingleThresholdOperator<T>)
            {
                string threshold = GetThreshold(op);
                OperatorType opType;

                if (op is LessThanOperator<T>)
                {
                    opType = OperatorType.LessThan;
                }
                else if (op is LessThanOrEqualOperator<T>)
                {
                    opType = OperatorType.LessThanOrEqual;
                }
                else if (op is EqualOperator<T>)
                {
                    opType = OperatorType.Equal;
                }
                else if (op is NotEqualOperator<T>)
                {
                    opType = OperatorType.NotEqual;
                }
                else if (op is GreaterThanOrEqualOperator<T>)
                {
                    opType = OperatorType.GreaterThanOrEqual;
                }
                else if (op is GreaterThanOperator<T>)
                {
                    opType = OperatorType.GreaterThan;
                }
                else
                {
                    throw new ArgumentException("Operator is not recognised.");
                }

                yield return new EntryOperator
                {
                    Type = opType,
                    Threshold = threshold
                };
            }
            else if (op is RangeOperator<T>)
            {
                var rangeOp = (RangeOperator<T>)op;

                foreach (var eo in GetOperatorMetadata(rangeOp.Op1).Concat(GetOperatorMetadata(rangeOp.Op2)))
                {
                    yield return eo;
                }
            }
            else
            {
                throw new ArgumentException("Operator is not recognised.");
            }
        }

        /// <summary>
        /// The threshold is saved as ToString text and parsed back later by ConvertFromString.
        /// </summary>
        private static string GetThreshold<T>(Operator<T> op) where T : IComparable<T>
        {
            var sto = (SingleThresholdOperator<T>)op;

            return sto.Threshold.ToString();
        }

        /// <summary>
        /// Parses the stored string at the given position as O; an index outside the list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static O GetDefaultValue<O>(List<LookupOutputParameter> list, int index)
        {
            var param = list[index];

            return ConvertFromString<O>(param.Value);
        }

        /// <summary>
        /// The entry count decides the shape: one entry gives a single-threshold operator, two give
        /// a range with the first entry as its left operand, and any other count, including zero,
        /// throws.
        /// </summary>
        public static Operator<T> CreateOperator<T>(LookupTableMetadata metadata, LookupEntryMetadata entry) where T : IComparable<T>
        {
            var eos = entry.Operators;

            switch (eos.Count)
            {
                case 1:
                    return CreateSingleThresholdOperator<T>(eos[0]);
                case 2:
                    return CreateRangeOperator<T>(eos[0], eos[1]);
                default:
                    throw new InvalidOperationException("Cannot create an operator from more than two constituent operators.");
            }
        }

        private static SingleThresholdOperator<T> CreateSingleThresholdOperator<T>(EntryOperator eo) where T : IComparable<T>
        {
            // The threshold is parsed before the type is checked, and OperatorType.None or any
            // unlisted value reaches the default case and throws.
            T threshold = ConvertFromString<T>(eo.Threshold);

            switch (eo.Type)
            {
                case OperatorType.LessThan:
                    return new LessThanOperator<T>(threshold);
                case OperatorType.LessThanOrEqual:
                    return new LessThanOrEqualOperator<T>(threshold);
                case OperatorType.Equal:
                    return new EqualOperator<T>(threshold);
                case OperatorType.NotEqual:
                    return new NotEqualOperator<T>(threshold);
                case OperatorType.GreaterThan:
                    return new GreaterThanOperator<T>(threshold);
                case OperatorType.GreaterThanOrEqual:
                    return new GreaterThanOrEqualOperator<T>(threshold);
                default:
                    throw new InvalidOperationException("The operator metadata is incorrect.");
            }
        }

        private static Operator<T> CreateRangeOperator<T>(EntryOperator eo1, EntryOperator eo2) where T : IComparable<T>
        {
            var leftOperator = CreateSingleThresholdOperator<T>(eo1);
            var rightOperator = CreateSingleThresholdOperator<T>(eo2);

            return new RangeOperator<T>(leftOperator, rightOperator);
        }

        /// <summary>
        /// T needs a TypeConverter that accepts strings; the converted object is cast to T.
        /// </summary>
        public static T ConvertFromString<T>(string value)
        {
            var tc = TypeDescriptor.GetConverter(typeof(T));

            return (T)tc.ConvertFromString(value);
        }

        /// <summary>
        /// Only one, two or three outputs are supported; zero outputs also throws.
        /// </summary>
        public static ILookupTable CreateLookupTable(LookupTableMetadata metadata)
        {
            switch (metadata.TableOutputs.Count)
            {
                case 1:
                    return OneOutputLookupTableMetadataHelper.CreateLookupTable(metadata);
                case 2:
                    return TwoOutputLookupTableMetadataHelper.CreateLookupTable(metadata);
                case 3:
                    return ThreeOutputLookupTableMetadataHelper.CreateLookupTable(metadata);
                default:
                    throw new InvalidOperationException("Cannot create a lookup table with more than three outputs.");
            }
        }
    }
}
