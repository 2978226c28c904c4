/*
 * Sends a value read from an incoming object: ExtractAndSend reads the configured field, property
 * or parameterless method of a TParam and passes the result to the base socket's Send. The reader
 * is a delegate compiled from an expression tree on first use, under the base SyncLock with a
 * double-checked null test. The delegate field is not serialized, so after deserialization it is
 * null and gets rebuilt from m_dataMember. With no member configured, default(TData) is sent.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace DALLETRA.TransformFramework.Connections
{
	[Serializable]
    public class IndirectDataSocket<TParam, TData> : DataSocket<TData>
    {
        /// <summary>
        /// The member to read from each TParam. It must be a field, property or method, or GetFunc
        /// throws.
        /// </summary>
        private MemberInfo m_dataMember;
        [NonSerialized]
        private volatile Func<TParam, TData> m_func;

        public IndirectDataSocket(string socketName, MemberInfo dataMember)
            : base(socketName)
        {
            m_dataMember = dataMember;
        }

        /// <summary>
        /// Sends even when no reader exists, so a null member still produces a send of
        /// default(TData).
        /// </summary>
        public void ExtractAndSend(TParam data)
        {
            TData dataToSend = default(TData);

            Func<TParam, TData> func = GetFunc();
            if (func != null)
            {   
                dataToSend = func(data);
            }

            Send(dataToSend);
        }

        private Func<TParam, TData> GetFunc()
        {
            MemberInfo dataMember = m_dataMember;
            if ((m_func == null) && (dataMember != null))
            {
                lock (SyncLock)
                {
                    // Checked again inside the lock, so racing threads compile only once.
                    if (m_func == null)
                    {
                        ParameterExpression param = Expression.Parameter(typeof(TParam));
                        Expression expression;
                        switch (dataMember.MemberType)
                        {
                            case MemberTypes.Field:
                                expression = Expression.Field(param, (FieldInfo)dataMember); break;
                            case MemberTypes.Method:
                                // Passes no arguments, so the method must be an instance method
                                // without parameters.
                                expression = Expression.Call(param, (MethodInfo)dataMember); break;
                            case MemberTypes.Property:
                                expression = Expression.Property(param, (PropertyInfo)dataMember); break;
                            default:
                                throw new InvalidOperationException();
                        }

                        // The member's type must fit TData, or building the lambda throws.
                        m_func = Expression.Lambda<Func<TParam, TData>>(expression, param).Compile();
                    }
                }
            }

            return m_func;
        }
    }
}
