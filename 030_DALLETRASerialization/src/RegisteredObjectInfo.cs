/*
 * Result of registering an object: its id, its type, its type id and whether it is new.
 */
using System;

namespace DALLETRA.Serialization
{
	internal struct RegisteredObjectInfo
	{
		public int ObjectId;
		public Type Type;
		public int TypeId;
		public bool IsNew;
	}
}
