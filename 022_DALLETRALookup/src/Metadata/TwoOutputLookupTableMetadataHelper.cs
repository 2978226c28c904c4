/*
 * Converts a two-output lookup table to metadata and back. Going out, CreateMetadata walks the
 * entry tree recursively; because an entry's input type is known only at run time,
 * GetLookupMetadata reads it from the entry's LookupEntry<,,> base and invokes the generic
 * GetLookupEntryMetadata by reflection. Coming back, CreateLookupTable resolves the two output
 * types from the table outputs' type ids. A generic LookupTableCreator then rebuilds the table,
 * adds entries recursively through reflected per-type methods and numbers the rows once at the
 * end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DALLETRA.Extensions;

namespace DALLETRA.Lookup.Metadata {

    internal static class TwoOutputLookupTableMetadataHelper {

        /// <summary>
        /// Found by name once; renaming GetLookupEntryMetadata or making it public would leave this
        /// null and break every conversion.
        /// </summary>
        private static readonly MethodInfo s_getMetadataMethod = typeof(TwoOutputLookupTableMetadataHelper)
            .GetMethod("GetLookupEntryMetadata", BindingFlags.Static | BindingFlags.NonPublic);

        private static readonly MethodInfo s_createLookupMethod = typeof(TwoOutputLookupTableMetadataHelper)
            .GetMethod("CreateTwoOutputLookupTable", BindingFlags.Static | BindingFlags.NonPublic);
        
        public static LookupTableMetadata CreateMetadata<O1, O2>(LookupTable<O1, O2> lt) {
            
            var metadata = LookupTableMetadataHelper.CreateMetadataShell(lt);

            // Top-level entries are appended in insertion order, so the metadata keeps the order
            // in which Find tries them.
            foreach (var l in lt.GetNestedLookups()) {
                var m = GetLookupMetadata(metadata, l);
                metadata.LookupEntries.Add(m);
            }

            return metadata;

        }

        private static LookupEntryMetadata GetLookupMetadata<O1, O2>(LookupTableMetadata metadata, Lookup<O1, O2> lookup) {
            // The three arguments are used as T, O1, O2 of GetLookupEntryMetadata, matching the
            // order of LookupEntry<T, O1, O2>.
            var types = lookup.GetType().GetBaseGenericArguments(typeof(LookupEntry<,,>));

            var method = s_getMetadataMethod.MakeGenericMethod(types);

            // Invoke wraps any exception thrown inside the target in a TargetInvocationException.
            return (LookupEntryMetadata) method.Invoke(null, new object[] { metadata, lookup });    
        }

        private static LookupEntryMetadata GetLookupEntryMetadata<T, O1, O2>(LookupTableMetadata metadata, LookupEntry<T, O1, O2> entry) where T : IComparable<T> {

            var entryMetadata = new LookupEntryMetadata {
                                                            Name = entry.Name,
                                                            TypeId = metadata.TypeIds[typeof (T)]
                                                        };

            LookupTableMetadataHelper.AddOutputParameters(entryMetadata, entry, metadata.OutputIds);

            entryMetadata.Operators.AddRange(GetOperatorMetadata(entry));

            // Recursion mirrors the entry tree depth-first, placing each child under its parent's
            // LookupEntries.
            foreach (var l in entry.GetNestedLookups()) {
                var m = GetLookupMetadata(metadata, l);
                entryMetadata.LookupEntries.Add(m);
            }

            return entryMetadata;

        }

        private static IEnumerable<EntryOperator> GetOperatorMetadata<T, O1, O2>(LookupEntry<T, O1, O2> entry) where T : IComparable<T> {

            var op = entry.Operator;

            return LookupTableMetadataHelper.GetOperatorMetadata(op);

        }

        public static ILookupTable CreateLookupTable(LookupTableMetadata metadata) {

            var helper = new LookupTableCreatorHelper();

            // Type ids are taken in TableOutputs order, so the first listed output becomes O1;
            // fewer than two outputs makes ids[1] throw.
            var ids = metadata.TableOutputs.Select(o => o.TypeId).ToArray();

            var type1 = helper.GetTypeForId(metadata, ids[0]);
            var type2 = helper.GetTypeForId(metadata, ids[1]);

            var method = s_createLookupMethod.MakeGenericMethod(type1, type2);

            return (ILookupTable) method.Invoke(null, new object[] { metadata, helper });
        }

        private static ILookupTable CreateTwoOutputLookupTable<O1, O2>(LookupTableMetadata metadata, LookupTableCreatorHelper helper) {
            var creator = new LookupTableCreator<O1, O2>();
            return creator.Create(metadata, helper);
        }

        private sealed class LookupTableCreator<O1, O2> {

            /// <summary>
            /// Caches one closed AddLookupEntryToParent per input type for this creator, so many
            /// entries of the same input type reuse one method.
            /// </summary>
            private Dictionary<Type, MethodInfo> m_addLookupEntryMethods = new Dictionary<Type, MethodInfo>();

            private static readonly MethodInfo s_createEntryMethod = typeof(LookupTableCreator<O1, O2>)
                                                                        .GetMethod("AddLookupEntryToParent", BindingFlags.Instance | BindingFlags.NonPublic);

            public LookupTable<O1, O2> Create(LookupTableMetadata metadata, LookupTableCreatorHelper helper) {

                LookupTable<O1, O2> lt;

                // With no default values the table gets none, so its DefaultValues returns null
                // rather than a set of default(O1) and default(O2).
                if (metadata.DefaultValues.Count == 0) {
                    lt = new LookupTable<O1, O2>(metadata.Name, metadata.TableOutputs[0].Name, metadata.TableOutputs[1].Name);
                }
                else {

                    var defaultValue1 = LookupTableMetadataHelper.GetDefaultValue<O1>(metadata.DefaultValues, 0);
                    var defaultValue2 = LookupTableMetadataHelper.GetDefaultValue<O2>(metadata.DefaultValues, 1);

                    lt = new LookupTable<O1, O2>(metadata.Name, metadata.TableOutputs[0].Name, metadata.TableOutputs[1].Name, defaultValue1, defaultValue2);
                }

                // Entries are added after the table exists because each Add registers its input
                // name in the table's register.
                AddLookupEntries(lt, metadata.LookupEntries, metadata, helper);

                // Numbers are assigned once after the whole tree is built, since AssignRowNumbers
                // only numbers entries already present.
                lt.AssignRowNumbers();

                return lt;

            }

            private void AddLookupEntries(Lookup<O1, O2> parent, List<LookupEntryMetadata> entries, LookupTableMetadata metadata, LookupTableCreatorHelper helper) {
                
                for (int i = 0; i < entries.Count; i++) {
                    AddLookupEntry(parent, entries[i], metadata, helper);
                }

            }

            private void AddLookupEntry(Lookup<O1, O2> parent, LookupEntryMetadata entry, LookupTableMetadata metadata, LookupTableCreatorHelper helper) {

                var type = helper.GetTypeForId(metadata, entry.TypeId);

                var method = GetAddLookupEntryMethod(type);

                method.Invoke(this, new object[] { parent, entry, metadata, helper });

            }

            private MethodInfo GetAddLookupEntryMethod(Type type) {

                MethodInfo method;

                if (!m_addLookupEntryMethods.TryGetValue(type, out method)) {
                    method = s_createEntryMethod.MakeGenericMethod(type);
                    m_addLookupEntryMethods[type] = method;
                }

                return method;

            }

            private void AddLookupEntryToParent<T>(Lookup<O1, O2> parent, LookupEntryMetadata entry, LookupTableMetadata metadata, LookupTableCreatorHelper helper) where T : IComparable<T> {

                LookupEntry<T, O1, O2> le;

                // The operator is built before the entry, so a failure here stops this branch
                // before anything is added to the parent.
                var op = LookupTableMetadataHelper.CreateOperator<T>(metadata, entry);

                if (entry.DefaultValues.Count == 0) {
                    // Add formats and registers the name, so a name already registered with
                    // another type throws InvalidOperationException here, wrapped by the
                    // reflection call.
                    le = parent.Add(entry.Name, op);
                }
                else {

                    var defaultValue1 = LookupTableMetadataHelper.GetDefaultValue<O1>(entry.DefaultValues, 0);
                    var defaultValue2 = LookupTableMetadataHelper.GetDefaultValue<O2>(entry.DefaultValues, 1);

                    le = parent.Add(entry.Name, op, defaultValue1, defaultValue2);
                }

                AddLookupEntries(le, entry.LookupEntries, metadata, helper);

            }

        }

    }

}
