/*
 * Converts a one-output lookup table to and from LookupTableMetadata. Export starts from a shell
 * built by LookupTableMetadataHelper and walks the nested lookups depth first. Each LookupEntry<T,
 * O> becomes a LookupEntryMetadata with its output parameters, operator and children. Import
 * resolves the output type by id, closes a generic creator over it, and rebuilds the tree the same
 * way. One LookupTableCreatorHelper is shared through the whole import, so each type id is
 * resolved once. Because T and O are known only at run time, both directions call generic methods
 * through reflection.
 */
using System;
using System.Collections.Generic;

using DALLETRA.Extensions;

namespace DALLETRA.Lookup.Metadata
{
    static class OneOutputLookupTableMetadataHelper
    {
        /// <summary>
        /// Both methods are found by their name as a string, so renaming GetLookupEntryMetadata or
        /// CreateOneOutputLookupTable, or making either public or an instance method, leaves the
        /// field null.
        /// </summary>
        private static readonly System.Reflection.MethodInfo s_getMetadataMethod = typeof(OneOutputLookupTableMetadataHelper).GetMethod("GetLookupEntryMetadata", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
        private static readonly System.Reflection.MethodInfo s_createLookupMethod = typeof(OneOutputLookupTableMetadataHelper).GetMethod("CreateOneOutputLookupTable", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);

        public static LookupTableMetadata CreateMetadata<O>(LookupTable<O> lt)
        {
            LookupTableMetadata metadata = LookupTableMetadataHelper.CreateMetadataShell(lt);

            foreach (Lookup<O> nested in lt.GetNestedLookups())
            {
                LookupEntryMetadata nestedMetadata = GetLookupMetadata<O>(metadata, nested);
                metadata.LookupEntries.Add(nestedMetadata);
            }

            return metadata;
        }

        private static LookupEntryMetadata GetLookupMetadata<O>(LookupTableMetadata metadata, Lookup<O> lookup)
        {
            // Nested lookups arrive typed only as Lookup<O>, so the runtime type's LookupEntry<,>
            // arguments, T and O, are read to close the generic method below over them.
            var parms = lookup.GetType().GetBaseGenericArguments(typeof(LookupEntry<,>));
            System.Reflection.MethodInfo mi = s_getMetadataMethod.MakeGenericMethod(parms);
            return (LookupEntryMetadata)mi.Invoke(null, new object[] { metadata, lookup });
        }

        private static LookupEntryMetadata GetLookupEntryMetadata<T, O>(LookupTableMetadata metadata, LookupEntry<T, O> entry) where T : IComparable<T>
        {
            // The entry's value type is stored as its id from the metadata's TypeIds map, not by
            // name.
            LookupEntryMetadata entryMetadata = new LookupEntryMetadata()
            {
                Name = entry.Name,
                TypeId = metadata.TypeIds[typeof(T)]
            };

            LookupTableMetadataHelper.AddOutputParameters(entryMetadata, entry, metadata.OutputIds);
            entryMetadata.Operators.AddRange(GetOperatorMetadata<T, O>(entry));

            // Children go through the same reflective dispatch, so the metadata nests exactly as
            // the lookups do.
            foreach (Lookup<O> nested in entry.GetNestedLookups())
            {
                LookupEntryMetadata nestedMetadata = GetLookupMetadata<O>(metadata, nested);
                entryMetadata.LookupEntries.Add(nestedMetadata);
            }

            return entryMetadata;
        }

        private static IEnumerable<EntryOperator> GetOperatorMetadata<T, O>(LookupEntry<T, O> entry) where T : IComparable<T>
        {
            Operator<T> op = entry.Operator;
            return LookupTableMetadataHelper.GetOperatorMetadata<T>(op);
        }

        public static ILookupTable CreateLookupTable(LookupTableMetadata metadata)
        {
            LookupTableCreatorHelper helper = new LookupTableCreatorHelper();

            // Only the first table output is read; its type id picks the O the table is rebuilt
            // with.
            int outputTypeId = metadata.TableOutputs[0].TypeId;
            Type outputType = helper.GetTypeForId(metadata, outputTypeId);

            // Closing the generic method here turns the run-time Type into the compile-time O the
            // creator needs.
            System.Reflection.MethodInfo mi = s_createLookupMethod.MakeGenericMethod(new Type[] { outputType });
            return (ILookupTable)mi.Invoke(null, new object[] { metadata, helper });
        }

        private static ILookupTable CreateOneOutputLookupTable<O>(LookupTableMetadata metadata, LookupTableCreatorHelper helper)
        {
            LookupTableCreator<O> creator = new LookupTableCreator<O>();
            return creator.Create(metadata, helper);
        }

        private sealed class LookupTableCreator<O>
        {
            /// <summary>
            /// Caches the closed AddLookupEntryToParent for each entry value type, so a table with
            /// many int entries builds that method once.
            /// </summary>
            private Dictionary<Type, System.Reflection.MethodInfo> m_addLookupEntryMethods = new Dictionary<Type, System.Reflection.MethodInfo>();
            private static readonly System.Reflection.MethodInfo s_createEntryMethod = typeof(LookupTableCreator<O>).GetMethod("AddLookupEntryToParent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

            public LookupTable<O> Create(LookupTableMetadata metadata, LookupTableCreatorHelper helper)
            {
                LookupTable<O> lt;
                // With no table-level defaults, the constructor without a default output is used;
                // otherwise only index 0 of DefaultValues is read.
                if (metadata.DefaultValues.Count == 0)
                {
                    lt = new LookupTable<O>(metadata.Name, metadata.TableOutputs[0].Name);
                }
                else
                {
                    O o1Value = LookupTableMetadataHelper.GetDefaultValue<O>(metadata.DefaultValues, 0);
                    lt = new LookupTable<O>(metadata.Name, metadata.TableOutputs[0].Name, o1Value);
                }

                AddLookupEntries(lt, metadata.LookupEntries, metadata, helper);

                // Row numbers are assigned once, after the whole tree has been added.
                lt.AssignRowNumbers();

                return lt;
            }

            private void AddLookupEntries(Lookup<O> parent, List<LookupEntryMetadata> entries, LookupTableMetadata metadata, LookupTableCreatorHelper helper)
            {
                // Entries are added in list order, so sibling order in the rebuilt table matches
                // the metadata.
                for (int i = 0; i < entries.Count; i++)
                {
                    AddLookupEntry(parent, entries[i], metadata, helper);
                }
            }

            private void AddLookupEntry(Lookup<O> parent, LookupEntryMetadata entry, LookupTableMetadata metadata, LookupTableCreatorHelper helper)
            {
                // The entry's type id, e.g. one mapped to Int32, selects the T for the closed
                // method invoked next.
                Type type = helper.GetTypeForId(metadata, entry.TypeId);

                System.Reflection.MethodInfo mi = GetAddLookupEntryMethod(type);
                mi.Invoke(this, new object[] { parent, entry, metadata, helper });
            }

            private System.Reflection.MethodInfo GetAddLookupEntryMethod(Type type)
            {
                System.Reflection.MethodInfo mi;
                if (!(m_addLookupEntryMethods.TryGetValue(type, out mi)))
                {
                    mi = s_createEntryMethod.MakeGenericMethod(new Type[] {type });
                    m_addLookupEntryMethods[type] = mi;
                }
                return mi;
            }

            private void AddLookupEntryToParent<T>(Lookup<O> parent, LookupEntryMetadata entry, LookupTableMetadata metadata, LookupTableCreatorHelper helper) where T : IComparable<T>
            {
                LookupEntry<T, O> newEntry;
                // The operator is built from the entry's stored operator metadata before the entry
                // exists, because parent.Add needs it.
                Operator<T> newOperator = LookupTableMetadataHelper.CreateOperator<T>(metadata, entry);
                if (entry.DefaultValues.Count == 0)
                {
                    newEntry = parent.Add<T>(entry.Name, newOperator);
                }
                else
                {
                    O o1Value = LookupTableMetadataHelper.GetDefaultValue<O>(entry.DefaultValues, 0);
                    newEntry = parent.Add<T>(entry.Name, newOperator, o1Value);
                }

                // Recursing with the new entry as parent rebuilds its children beneath it, depth
                // first.
                AddLookupEntries(newEntry, entry.LookupEntries, metadata, helper);
            }
        }
    }
}
