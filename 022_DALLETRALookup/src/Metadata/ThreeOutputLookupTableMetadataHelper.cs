/*
 * Converts a three-output lookup table to and from LookupTableMetadata. Export starts from a shell
 * made by LookupTableMetadataHelper and walks nested lookups depth first. Each LookupEntry<T, O1,
 * O2, O3> becomes a LookupEntryMetadata with output parameters, operator and children. Import
 * resolves the three output types by id, closes a generic creator over them, and rebuilds the tree
 * entry by entry. One LookupTableCreatorHelper is shared through the call and caches each id it
 * resolves. T and the output types are known only at run time, so the generic methods are closed
 * and invoked through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DALLETRA.Extensions;

namespace DALLETRA.Lookup.Metadata
{
    static class ThreeOutputLookupTableMetadataHelper
    {
        /// <summary>
        /// Both methods are looked up by their name as a string, so renaming GetLookupEntryMetadata
        /// or CreateThreeOutputLookupTable, or making either public or an instance method, leaves
        /// the field null.
        /// </summary>
        private static readonly System.Reflection.MethodInfo s_getMetadataMethod = typeof(ThreeOutputLookupTableMetadataHelper).GetMethod("GetLookupEntryMetadata", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
        private static readonly System.Reflection.MethodInfo s_createLookupMethod = typeof(ThreeOutputLookupTableMetadataHelper).GetMethod("CreateThreeOutputLookupTable", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);

        public static LookupTableMetadata CreateMetadata<O1, O2, O3>(LookupTable<O1, O2, O3> lt)
        {
            LookupTableMetadata metadata = LookupTableMetadataHelper.CreateMetadataShell(lt);

            foreach (Lookup<O1, O2, O3> nested in lt.GetNestedLookups())
            {
                LookupEntryMetadata nestedMetadata = GetLookupMetadata<O1, O2, O3>(metadata, nested);
                metadata.LookupEntries.Add(nestedMetadata);
            }

            return metadata;
        }

        private static LookupEntryMetadata GetLookupMetadata<O1, O2, O3>(LookupTableMetadata metadata, Lookup<O1, O2, O3> lookup)
        {
            // The lookup is typed only as Lookup<O1, O2, O3>; the runtime type's four
            // LookupEntry<,,,> arguments, T first, are read to close the generic method below.
            var parms = lookup.GetType().GetBaseGenericArguments(typeof(LookupEntry<,,,>));
            System.Reflection.MethodInfo mi = s_getMetadataMethod.MakeGenericMethod(parms);
            return (LookupEntryMetadata)mi.Invoke(null, new object[] { metadata, lookup });
        }

        private static LookupEntryMetadata GetLookupEntryMetadata<T, O1, O2, O3>(LookupTableMetadata metadata, LookupEntry<T, O1, O2, O3> entry) where T : IComparable<T>
        {
            // The value type is recorded as its id from the metadata's TypeIds map, not by name.
            LookupEntryMetadata entryMetadata = new LookupEntryMetadata()
            {
                Name = entry.Name,
                TypeId = metadata.TypeIds[typeof(T)]
            };

            LookupTableMetadataHelper.AddOutputParameters(entryMetadata, entry, metadata.OutputIds);
            entryMetadata.Operators.AddRange(GetOperatorMetadata<T, O1, O2, O3>(entry));

            // Children go through the same reflective dispatch, so the metadata tree mirrors the
            // lookup tree.
            foreach (Lookup<O1, O2, O3> nested in entry.GetNestedLookups())
            {
                LookupEntryMetadata nestedMetadata = GetLookupMetadata<O1, O2, O3>(metadata, nested);
                entryMetadata.LookupEntries.Add(nestedMetadata);
            }

            return entryMetadata;
        }

        private static IEnumerable<EntryOperator> GetOperatorMetadata<T, O1, O2, O3>(LookupEntry<T, O1, O2, O3> entry) where T : IComparable<T>
        {
            Operator<T> op = entry.Operator;
            return LookupTableMetadataHelper.GetOperatorMetadata<T>(op);
        }

        public static ILookupTable CreateLookupTable(LookupTableMetadata metadata)
        {
            LookupTableCreatorHelper helper = new LookupTableCreatorHelper();

            // Type ids are taken in TableOutputs order, which fixes which output becomes O1, O2
            // and O3. At least three outputs are needed, and any beyond the third are ignored.
            int[] types = (from o in metadata.TableOutputs select o.TypeId).ToArray();
            Type o1Type = helper.GetTypeForId(metadata, types[0]);
            Type o2Type = helper.GetTypeForId(metadata, types[1]);
            Type o3Type = helper.GetTypeForId(metadata, types[2]);

            // Closing the generic method is what turns the three run-time Types into the
            // compile-time O1, O2 and O3 the creator needs.
            System.Reflection.MethodInfo mi = s_createLookupMethod.MakeGenericMethod(new Type[] { o1Type, o2Type, o3Type });
            return (ILookupTable)mi.Invoke(null, new object[] { metadata, helper });
        }

        private static ILookupTable CreateThreeOutputLookupTable<O1, O2, O3>(LookupTableMetadata metadata, LookupTableCreatorHelper helper)
        {
            LookupTableCreator<O1, O2, O3> creator = new LookupTableCreator<O1, O2, O3>();
            return creator.Create(metadata, helper);
        }

        private sealed class LookupTableCreator<O1, O2, O3>
        {
            /// <summary>
            /// Caches the closed AddLookupEntryToParent for each entry value type, so repeated
            /// types skip MakeGenericMethod.
            /// </summary>
            private Dictionary<Type, System.Reflection.MethodInfo> m_addLookupEntryMethods = new Dictionary<Type, System.Reflection.MethodInfo>();
            private static readonly System.Reflection.MethodInfo s_createEntryMethod = typeof(LookupTableCreator<O1, O2, O3>).GetMethod("AddLookupEntryToParent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

            public LookupTable<O1, O2, O3> Create(LookupTableMetadata metadata, LookupTableCreatorHelper helper)
            {
                LookupTable<O1, O2, O3> lt;
                // Without table-level defaults, the names-only constructor is used; otherwise
                // DefaultValues indices 0, 1 and 2 are read for O1, O2 and O3 in turn.
                if (metadata.DefaultValues.Count == 0)
                {
                    lt = new LookupTable<O1, O2, O3>(metadata.Name, metadata.TableOutputs[0].Name, metadata.TableOutputs[1].Name, metadata.TableOutputs[2].Name);
                }
                else
                {
                    O1 o1Value = LookupTableMetadataHelper.GetDefaultValue<O1>(metadata.DefaultValues, 0);
                    O2 o2Value = LookupTableMetadataHelper.GetDefaultValue<O2>(metadata.DefaultValues, 1);
                    O3 o3Value = LookupTableMetadataHelper.GetDefaultValue<O3>(metadata.DefaultValues, 2);
                    lt = new LookupTable<O1, O2, O3>(metadata.Name, metadata.TableOutputs[0].Name, metadata.TableOutputs[1].Name, metadata.TableOutputs[2].Name, o1Value, o2Value, o3Value);
                }

                AddLookupEntries(lt, metadata.LookupEntries, metadata, helper);

                // Row numbers are assigned once, after every entry has been added.
                lt.AssignRowNumbers();

                return lt;
            }

            private void AddLookupEntries(Lookup<O1, O2, O3> parent, List<LookupEntryMetadata> entries, LookupTableMetadata metadata, LookupTableCreatorHelper helper)
            {
                // Entries are added in list order, so sibling order in the rebuilt table matches
                // the metadata.
                for (int i = 0; i < entries.Count; i++)
                {
                    AddLookupEntry(parent, entries[i], metadata, helper);
                }
            }

            private void AddLookupEntry(Lookup<O1, O2, O3> parent, LookupEntryMetadata entry, LookupTableMetadata metadata, LookupTableCreatorHelper helper)
            {
                // The entry's type id, e.g. one mapped to String, selects the T for the closed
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
                    mi = s_createEntryMethod.MakeGenericMethod(new Type[] { type });
                    m_addLookupEntryMethods[type] = mi;
                }
                return mi;
            }

            private void AddLookupEntryToParent<T>(Lookup<O1, O2, O3> parent, LookupEntryMetadata entry, LookupTableMetadata metadata, LookupTableCreatorHelper helper) where T : IComparable<T>
            {
                LookupEntry<T, O1, O2, O3> newEntry;
                // The operator comes from the entry's stored operator metadata and must exist
                // before parent.Add can create the entry.
                Operator<T> newOperator = LookupTableMetadataHelper.CreateOperator<T>(metadata, entry);
                // Entry defaults follow the table's rule: either none, or indices 0 to 2 matched
                // to O1 to O3.
                if (entry.DefaultValues.Count == 0)
                {
                    newEntry = parent.Add<T>(entry.Name, newOperator);
                }
                else
                {
                    O1 o1Value = LookupTableMetadataHelper.GetDefaultValue<O1>(entry.DefaultValues, 0);
                    O2 o2Value = LookupTableMetadataHelper.GetDefaultValue<O2>(entry.DefaultValues, 1);
                    O3 o3Value = LookupTableMetadataHelper.GetDefaultValue<O3>(entry.DefaultValues, 2);
                    newEntry = parent.Add<T>(entry.Name, newOperator, o1Value, o2Value, o3Value);
                }

                // Recursing with the new entry as parent rebuilds its subtree beneath it, depth
                // first.
                AddLookupEntries(newEntry, entry.LookupEntries, metadata, helper);
            }
        }
    }
}
