using System;
using System.Runtime.Serialization;

namespace DALLETRA.Serialization
{
    /// <summary>
    /// Maps values and <see cref="FieldCode"/>s to the <see cref="Field"/> that writes and reads them.
    /// Each thread has its own fields, as a field caches its compiled writers.
    /// </summary>
    internal static class FieldFactory
    {
        public static Field GetField(object value)
        {
            // Null is tested first, as a null value has no type to test. Arrays are caught before
            // the NonPrimitive default.
            if (value == null)
                return GetField(FieldCode.Null);
            if (value is string)
                return GetField(FieldCode.String);
            if (value is Array)
                return GetField(FieldCode.Array);
            if (value.GetType().IsPrimitive)
                return GetField(FieldCode.Primitive);
            return GetField(FieldCode.NonPrimitive);
        }

        public static Field GetField(FieldCode code)
        {
            // Built lazily, since a [ThreadStatic] field initializer would run on one thread only.
            var fields = s_fields ?? (s_fields = new Field[]
                {
                    new NullField(),
                    new StringField(),
                    new PrimitiveField(),
                    new ArrayField(),
                    new NonPrimitiveField()
                });

            if ((int)code >= fields.Length)
                throw new SerializationException(string.Format("Unknown field code: {0}", (int)code));

            // The code is the index, so the order of this array must match the FieldCode values.
            return fields[(int)code];
        }

        public static void CheckIsSerializable(Type type)
        {
            if (!type.IsSerializable)
            {
                throw new SerializationException(string.Format(
                    "Type '{0}' in assembly '{1}' is not marked as serializable.",
                    type.FullName, type.Assembly.FullName));
            }
        }

        [ThreadStatic]
        private static Field[] s_fields;
    }
}
