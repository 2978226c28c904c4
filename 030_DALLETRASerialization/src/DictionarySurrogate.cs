using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace DALLETRA.Serialization
{
    /// <summary>
    /// Writes any <see cref="Dictionary{TKey,TValue}"/> as a <see cref="DictionaryInfo{TKey,TValue}"/>,
    /// which reads the same on every runtime, and rebuilds the dictionary from it. The pairs may still
    /// wait for objects of the graph being read, so they are handed to the dictionary's own
    /// deserialization constructor, and the dictionary fills itself when the graph is complete
    /// (<see cref="IDeserializationCallback"/>), as with the BinaryFormatter.
    /// </summary>
    internal sealed class DictionarySurrogate : ISerializationSurrogate
    {
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            var method = s_getInfo.MakeGenericMethod(obj.GetType().GetGenericArguments());
            info.AddValue("DictionaryInfo", method.Invoke(null, new[] { obj }));
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            var genArgs = obj.GetType().GetGenericArguments();
            var dictionaryInfo = info.GetValue("DictionaryInfo", typeof(DictionaryInfo<,>).MakeGenericType(genArgs));
            return s_initDictionary.MakeGenericMethod(genArgs).Invoke(null, new[] { obj, dictionaryInfo, context });
        }

        static DictionaryInfo<TKey, TValue> GetInfo<TKey, TValue>(Dictionary<TKey, TValue> dictionary)
        {
            return new DictionaryInfo<TKey, TValue>
            {
                KeyValuePairs = dictionary.ToArray(),
                Comparer = dictionary.Comparer
            };
        }

        static Dictionary<TKey, TValue> InitDictionary<TKey, TValue>(
            Dictionary<TKey, TValue> dictionary, DictionaryInfo<TKey, TValue> info, StreamingContext context)
        {
            var si = new SerializationInfo(typeof(Dictionary<TKey, TValue>), new FormatterConverter());
            si.AddValue("Version", 0);
            si.AddValue("Comparer", info.Comparer, typeof(IEqualityComparer<TKey>));
            si.AddValue("HashSize", info.KeyValuePairs.Length);
            si.AddValue("KeyValuePairs", info.KeyValuePairs, typeof(KeyValuePair<TKey, TValue>[]));

            typeof(Dictionary<TKey, TValue>)
                .GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(SerializationInfo), typeof(StreamingContext) }, null)
                .Invoke(dictionary, new object[] { si, context });
            return dictionary;
        }

        static readonly MethodInfo s_getInfo = typeof(DictionarySurrogate).GetMethod("GetInfo", BindingFlags.NonPublic | BindingFlags.Static);
        static readonly MethodInfo s_initDictionary = typeof(DictionarySurrogate).GetMethod("InitDictionary", BindingFlags.NonPublic | BindingFlags.Static);
    }
}
