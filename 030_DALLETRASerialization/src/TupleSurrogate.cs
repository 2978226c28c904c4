/*
 * Serialization surrogates for System.Tuple with one to eight components. GetObjectData stores
 * each component under the name "Item1", "Item2" and so on, with the eighth under "Rest".
 * SetObjectData reads the same names back and builds a new tuple. The obj it receives is not used;
 * the tuple it returns is what the formatter keeps. The names written and read must match exactly,
 * since SerializationInfo.GetValue throws SerializationException for a missing name.
 */
using System;
using System.Runtime.Serialization;
using DALLETRA.Extensions;

namespace DALLETRA.Serialization
{
    internal sealed class TupleSurrogate<T> : ISerializationSurrogate
    {
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            // The as-cast yields null for any other type, so the next line would throw
            // NullReferenceException.
            var tuple = obj as Tuple<T>;
            info.AddValue("Item1", tuple.Item1);
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            // GetValue converts the stored value to typeof(T). If a null was stored and T is a
            // value type, the cast throws.
            var item1 = (T)info.GetValue("Item1", typeof(T));
            return new Tuple<T>(item1);
        }
    }

    internal sealed class TupleSurrogate<T1,T2> : ISerializationSurrogate
    {
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            // Components are written in order, and each one the formatter meets is serialized as
            // part of the graph.
            var tuple = obj as Tuple<T1, T2>;
            info.AddValue("Item1", tuple.Item1);
            info.AddValue("Item2", tuple.Item2);
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            // Reading by name does not depend on the order in which the values were added.
            var item1 = (T1)info.GetValue("Item1", typeof(T1));
            var item2 = (T2)info.GetValue("Item2", typeof(T2));

            return new Tuple<T1, T2>(item1, item2);
        }
    }

    internal sealed class TupleSurrogate<T1, T2, T3> : ISerializationSurrogate
    {
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            // Three-component form of the same pattern.
            var tuple = obj as Tuple<T1, T2, T3>;
            info.AddValue("Item1", tuple.Item1);
            info.AddValue("Item2", tuple.Item2);
            info.AddValue("Item3", tuple.Item3);
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            var item1 = (T1)info.GetValue("Item1", typeof(T1));
            var item2 = (T2)info.GetValue("Item2", typeof(T2));
            var item3 = (T3)info.GetValue("Item3", typeof(T3));

            return new Tuple<T1, T2, T3>(item1, item2, item3);
        }
    }

    internal sealed class TupleSurrogate<T1, T2, T3, T4> : ISerializationSurrogate
    {
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            // Four-component form. Renaming a key in only one of the two methods breaks the round
            // trip.
            var tuple = obj as Tuple<T1, T2, T3, T4>;

            info.AddValue("Item1", tuple.Item1);
            info.AddValue("Item2", tuple.Item2);
            info.AddValue("Item3", tuple.Item3);
            info.AddValue("Item4", tuple.Item4);
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            var item1 = (T1)info.GetValue("Item1", typeof(T1));
            var item2 = (T2)info.GetValue("Item2", typeof(T2));
            var item3 = (T3)info.GetValue("Item3", typeof(T3));
            var item4 = (T4)info.GetValue("Item4", typeof(T4));

            return new Tuple<T1, T2, T3, T4>(item1, item2, item3, item4);
        }
    }

    internal sealed class TupleSurrogate<T1, T2, T3, T4, T5> : ISerializationSurrogate
    {
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            // Five-component form.
            var tuple = obj as Tuple<T1, T2, T3, T4, T5>;
            info.AddValue("Item1", tuple.Item1);
            info.AddValue("Item2", tuple.Item2);
            info.AddValue("Item3", tuple.Item3);
            info.AddValue("Item4", tuple.Item4);
            info.AddValue("Item5", tuple.Item5);
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            var item1 = (T1)info.GetValue("Item1", typeof(T1));
            var item2 = (T2)info.GetValue("Item2", typeof(T2));
            var item3 = (T3)info.GetValue("Item3", typeof(T3));
            var item4 = (T4)info.GetValue("Item4", typeof(T4));
            var item5 = (T5)info.GetValue("Item5", typeof(T5));

            return new Tuple<T1, T2, T3, T4, T5>(item1, item2, item3, item4, item5);
        }
    }

    internal sealed class TupleSurrogate<T1, T2, T3, T4, T5, T6> : ISerializationSurrogate
    {
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            // Six-component form.
            var tuple = obj as Tuple<T1, T2, T3, T4, T5, T6>;
            info.AddValue("Item1", tuple.Item1);
            info.AddValue("Item2", tuple.Item2);
            info.AddValue("Item3", tuple.Item3);
            info.AddValue("Item4", tuple.Item4);
            info.AddValue("Item5", tuple.Item5);
            info.AddValue("Item6", tuple.Item6);
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            var item1 = (T1)info.GetValue("Item1", typeof(T1));
            var item2 = (T2)info.GetValue("Item2", typeof(T2));
            var item3 = (T3)info.GetValue("Item3", typeof(T3));
            var item4 = (T4)info.GetValue("Item4", typeof(T4));
            var item5 = (T5)info.GetValue("Item5", typeof(T5));
            var item6 = (T6)info.GetValue("Item6", typeof(T6));

            return new Tuple<T1, T2, T3, T4, T5, T6>(item1, item2, item3, item4, item5, item6);
        }
    }

    internal sealed class TupleSurrogate<T1, T2, T3, T4, T5, T6, T7> : ISerializationSurrogate
    {
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            // Seven-component form, the largest with no nested tuple.
            var tuple = obj as Tuple<T1, T2, T3, T4, T5, T6, T7>;
            info.AddValue("Item1", tuple.Item1);
            info.AddValue("Item2", tuple.Item2);
            info.AddValue("Item3", tuple.Item3);
            info.AddValue("Item4", tuple.Item4);
            info.AddValue("Item5", tuple.Item5);
            info.AddValue("Item6", tuple.Item6);
            info.AddValue("Item7", tuple.Item7);
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            var item1 = (T1)info.GetValue("Item1", typeof(T1));
            var item2 = (T2)info.GetValue("Item2", typeof(T2));
            var item3 = (T3)info.GetValue("Item3", typeof(T3));
            var item4 = (T4)info.GetValue("Item4", typeof(T4));
            var item5 = (T5)info.GetValue("Item5", typeof(T5));
            var item6 = (T6)info.GetValue("Item6", typeof(T6));
            var item7 = (T7)info.GetValue("Item7", typeof(T7));

            return new Tuple<T1, T2, T3, T4, T5, T6, T7>(item1, item2, item3, item4, item5, item6, item7);
        }
    }

    /// <summary>
    /// For eight or more components, System.Tuple keeps the first seven in Item1 to Item7 and the
    /// rest in a nested tuple. For example, eight values 1 to 8 give Item1 to Item7 equal to 1 to 7
    /// and a Rest of Tuple&lt;int&gt;(8).
    /// </summary>
    internal sealed class TupleSurrogate<T1, T2, T3, T4, T5, T6, T7, TRest> : ISerializationSurrogate
    {
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            var tuple = obj as Tuple<T1, T2, T3, T4, T5, T6, T7, TRest>;
            info.AddValue("Item1", tuple.Item1);
            info.AddValue("Item2", tuple.Item2);
            info.AddValue("Item3", tuple.Item3);
            info.AddValue("Item4", tuple.Item4);
            info.AddValue("Item5", tuple.Item5);
            info.AddValue("Item6", tuple.Item6);
            info.AddValue("Item7", tuple.Item7);
            // Rest is stored as a single value, so the nested tuple is serialized as an object of
            // its own.
            info.AddValue("Rest", tuple.Rest);
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            var item1 = (T1)info.GetValue("Item1", typeof(T1));
            var item2 = (T2)info.GetValue("Item2", typeof(T2));
            var item3 = (T3)info.GetValue("Item3", typeof(T3));
            var item4 = (T4)info.GetValue("Item4", typeof(T4));
            var item5 = (T5)info.GetValue("Item5", typeof(T5));
            var item6 = (T6)info.GetValue("Item6", typeof(T6));
            var item7 = (T7)info.GetValue("Item7", typeof(T7));
            // TRest must itself be a tuple; otherwise the eight-component constructor below throws
            // ArgumentException.
            var rest = (TRest)info.GetValue("Rest", typeof(TRest));

            return new Tuple<T1, T2, T3, T4, T5, T6, T7, TRest>(item1, item2, item3, item4, item5, item6, item7, rest);
        }
    }
}
