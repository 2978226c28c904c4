/*
 * Kinds of field encoding; each field class reports its own kind through Code.
 */
using System;

namespace DALLETRA.Serialization
{
	internal enum FieldCode
	{
		Null,
		String,
		Primitive,
		Array,
		NonPrimitive
	}
}
