/*
 * Abstract base for writers that put one tagged value on a stream: each subclass supplies its
 * Code, how to write its payload and how to read it back. Write<T> puts Code in front of the
 * payload, so whatever reads must take the code first to pick the subclass. WriteObject lets a
 * caller holding only an object reach the generic Write<T> through a delegate compiled per runtime
 * type and cached on this instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;

namespace DALLETRA.Serialization
{
    internal abstract class Field
    {
        public abstract FieldCode Code { get; }

        protected abstract void WriteInternal<T>(T value, Stream stream, StreamingContext context, MetadataCache cache);

        public abstract object Read(Stream stream, StreamingContext context, MetadataCache cache);

        /// <summary>
        /// A null value has no runtime type to dispatch on, so it goes through Write&lt;object&gt;;
        /// the Code is still written before the payload.
        /// </summary>
        public void WriteObject(object value, Stream stream, StreamingContext context, MetadataCache cache)
        {
            if (value == null)
            {
                this.Write((object)null, stream, context, cache);
            }
            else
            {
                var action = GetAction(value.GetType());
                action(this, value, stream, context, cache);
            }
        }

        /// <summary>
        /// Builds and compiles (field, value, stream, context, cache) =&gt;
        /// field.Write&lt;type&gt;((type)value, ...), once per runtime type. For example, a boxed
        /// int becomes a call to Write&lt;int&gt; with the value unboxed, and later ints reuse the
        /// cached delegate from m_actions.
        /// </summary>
        private Action<Field, object, Stream, StreamingContext, MetadataCache> GetAction(Type type)
        {
            Action<Field, object, Stream, StreamingContext, MetadataCache> action;
            if (!m_actions.TryGetValue(type, out action))
            {
                var method = s_writeMethod.MakeGenericMethod(type);
                var valueParameter = Expression.Parameter(typeof(object));
                var typedValue = Expression.Convert(valueParameter, type);
                var fieldParameter = Expression.Parameter(typeof(Field));
                var streamParameter = Expression.Parameter(typeof(Stream));
                var contextParameter = Expression.Parameter(typeof(StreamingContext));
                var cacheParameter = Expression.Parameter(typeof(MetadataCache));
                var call = Expression.Call(fieldParameter, method, typedValue, streamParameter, contextParameter, cacheParameter);
                action = Expression.Lambda<Action<Field, object, Stream, StreamingContext, MetadataCache>>(call, fieldParameter, valueParameter, streamParameter, contextParameter, cacheParameter).Compile();
                m_actions[type]= action;
            }
            return action;
        }

        private Dictionary<Type, Action<Field, object, Stream, StreamingContext, MetadataCache>> m_actions = new Dictionary<Type, Action<Field, object, Stream, StreamingContext, MetadataCache>>();

        public void Write<T>(T value, Stream stream, StreamingContext context, MetadataCache cache)
        {
            stream.Write(this.Code);
            this.WriteInternal(value, stream, context, cache);
        }

        /// <summary>
        /// Looking the method up by name works only while Field has a single public method called
        /// Write; an overload would make GetMethod throw AmbiguousMatchException.
        /// </summary>
        private static readonly MethodInfo s_writeMethod = typeof(Field).GetMethod("Write");
    }
}
