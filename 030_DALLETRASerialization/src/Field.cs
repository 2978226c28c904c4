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

        private Action<Field, object, Stream, StreamingContext, MetadataCache> GetAction(Type type)
        {
            Action<Field, object, Stream, StreamingContext, MetadataCache> action;
            if (!m_actions.TryGetValue(type, out action))
            {
                var method = s_writeMethod.MakeGenericMethod(type);
                var param1 = Expression.Parameter(typeof(object));
                var param2 = Expression.Convert(param1, type);
                var param3 = Expression.Parameter(typeof(Field));
                var param4 = Expression.Parameter(typeof(Stream));
                var param5 = Expression.Parameter(typeof(StreamingContext));
                var param6 = Expression.Parameter(typeof(MetadataCache));
                var call = Expression.Call(param3, method, param2, param4, param5, param6);
                action = Expression.Lambda<Action<Field, object, Stream, StreamingContext, MetadataCache>>(call, param3, param1, param4, param5, param6).Compile();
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

        private static readonly MethodInfo s_writeMethod = typeof(Field).GetMethod("Write");
    }
}
