using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace DALLETRA.Serialization
{
    /// <summary>
    /// Writes any <see cref="HashSet{T}"/> as a <see cref="HashSetInfo{T}"/>, which reads the same
    /// on every runtime, and rebuilds the set from it; like <see cref="DictionarySurrogate"/>, through
    /// the set's own deserialization constructor, so the set fills itself when the graph is complete.
    /// </summary>
    internal sealed class HashSetSurrogate : ISerializationSurrogate
    {
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            // For example, a HashSet<string> calls GetInfo<string>.
            var method = s_getInfo.MakeGenericMethod(obj.GetType().GetGenericArguments());
            info.AddValue("HashSetInfo", method.Invoke(null, new[] { obj }));
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            var genArgs = obj.GetType().GetGenericArguments();
            var hashSetInfo = info.GetValue("HashSetInfo", typeof(HashSetInfo<>).MakeGenericType(genArgs));
            // obj is the set the formatter already created; it is filled in place and returned.
            return s_initHashSet.MakeGenericMethod(genArgs).Invoke(null, new[] { obj, hashSetInfo, context });
        }

        static HashSetInfo<T> GetInfo<T>(HashSet<T> set)
        {
            return new HashSetInfo<T>
            {
                Items = set.ToArray(),
                Comparer = set.Comparer
            };
        }

        static HashSet<T> InitHashSet<T>(HashSet<T> set, HashSetInfo<T> info, StreamingContext context)
        {
            var si = new SerializationInfo(typeof(HashSet<T>), new FormatterConverter());
            // These are the names the set's own deserialization constructor reads. Capacity is the
            // item count.
            si.AddValue("Version", 0);
            si.AddValue("Comparer", info.Comparer, typeof(IEqualityComparer<T>));
            si.AddValue("Capacity", info.Items.Length);
            si.AddValue("Elements", info.Items, typeof(T[]));

            // The constructor runs on the existing instance, so references already handed out
            // still point at this set.
            typeof(HashSet<T>)
                .GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(SerializationInfo), typeof(StreamingContext) }, null)
                .Invoke(set, new object[] { si, context });
            return set;
        }

        /// <summary>
        /// Looked up by name, so renaming GetInfo or InitHashSet leaves these null.
        /// </summary>
        static readonly MethodInfo s_getInfo = typeof(HashSetSurrogate).GetMethod("GetInfo", BindingFlags.NonPublic | BindingFlags.Static);
        static readonly MethodInfo s_initHashSet = typeof(HashSetSurrogate).GetMethod("InitHashSet", BindingFlags.NonPublic | BindingFlags.Static);
    }
}
