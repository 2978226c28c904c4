/*
 * Writes and reads reference-tracked objects. Writing registers the object in MetadataCache. An
 * object that was already written is stored only as its id plus a false flag. A new object gets a
 * FieldSource marker, a type id and member data, which come from a surrogate, from
 * ISerializable.GetObjectData, or from reflected fields grouped by declaring type. Reading mirrors
 * that layout: it builds an uninitialized instance and fills it. A member whose decoded value is a
 * PendingObjectTicket is set later through the ticket's callback, and monitors count those
 * outstanding values before the object is stored under its id.
 */
using System.Runtime.Serialization;
using System.Reflection;
using System.IO;
using System.Linq;
using DALLETRA.Extensions;
using System;

namespace DALLETRA.Serialization
{
	internal sealed class NonPrimitiveField : Field
	{
		/// <summary>
		/// DeclaredOnly means a name is found only on the type that declares it, which is why
		/// written fields carry their declaring type id.
		/// </summary>
		const BindingFlags fieldFlags = BindingFlags.DeclaredOnly
			| BindingFlags.Instance
			| BindingFlags.Public
			| BindingFlags.NonPublic;

		public override FieldCode Code
		{
			get
			{
				return FieldCode.NonPrimitive;
			}
		}

		protected override void WriteInternal<T>(
			T value, Stream stream, StreamingContext context, MetadataCache cache)
		{
			// When the same object is met a second time, only its id and false are written, so
			// shared and cyclic references are not written twice.
			var regInfo = cache.Register(value, true);

			stream.Write(regInfo.ObjectId);
			stream.Write(regInfo.IsNew);

			if (!regInfo.IsNew)
				return;

			cache.InvokeOnSerializingCallbacks(value);

			// A surrogate takes precedence over ISerializable, which takes precedence over
			// reflection; the marker written before each path tells Read which layout follows.
			var surrogate = cache.GetSurrogate(regInfo.Type);
			var iserializable = value as ISerializable;

			if (surrogate != null)
			{
				stream.Write(FieldSource.Surrogate);
				WriteSurrogateFieldValues(
					surrogate, value, stream, context, cache);
			}
			else if (iserializable != null)
			{
				stream.Write(FieldSource.SerializableInterface);
				WriteISerializableFields(
					iserializable, stream, context, cache);
			}
			else
			{
				stream.Write(FieldSource.Reflection);
				WriteSerializableFields(value, stream, context, cache);
			}

			cache.InvokeOnSerializedCallbacks(value);
		}

		static void WriteSerializableFields<T>(
			T value, Stream stream, StreamingContext context, MetadataCache cache)
		{
			// This type id is the one Read reads back and passes to GetSafeUninitializedObject.
			var type = typeof(T);
			int typeId = cache.Register(type);
			stream.Write(typeId);

			// The layout is the group count, then for each group its declaring type id, its field
			// count and (name id, encoded value) pairs, matching DeserializeFields.
			var fieldGroups = cache.GetSerializableFieldsGroupedByType(type);

			var fieldGroupCount = fieldGroups.Count();
			stream.Write(fieldGroupCount);

			foreach (var typeGrouping in fieldGroups)
			{
				typeId = cache.Register(typeGrouping.Key);
				stream.Write(typeId);

				var groupCount = typeGrouping.Count();
				stream.Write(groupCount);

				foreach (var f in typeGrouping)
				{
					var fieldName = NormaliseFieldName(f.Name);
					var stringId = cache.Register(fieldName);
					stream.Write(stringId);

					cache.Encode(f.GetValue(value), stream);
				}
			}
		}

		private static string NormaliseFieldName(string compositeName)
		{
			// Keeps the text after the last '+': "Outer+value" becomes "value", and a name without
			// '+' is returned unchanged.
			return compositeName.Split('+').Last();
		}

		static void WriteISerializableFields(
			ISerializable s, Stream stream, StreamingContext context, MetadataCache cache)
		{
			Type type = s.GetType();
			var info = new SerializationInfo(type, formatterConverter);

			s.GetObjectData(info, context);

			// If GetObjectData substituted another type through SerializationInfo, this true flag
			// makes Read allocate info.ObjectType instead of the object's own type.
			var typeNameIsDifferent = info.FullTypeName != type.FullName;
			stream.Write(typeNameIsDifferent);

			var typeAllocating = typeNameIsDifferent ? info.ObjectType : type;
			var typeId = cache.Register(typeAllocating);

			stream.Write(typeId);

			// Member data is written only when the allocated type is ISerializable, and Read skips
			// reading it under the same condition, so both sides must stay aligned.
			if (typeof(ISerializable).IsAssignableFrom(typeAllocating))
				WriteSerializationInfo(info, stream, cache);
		}

		static void WriteSerializationInfo(
			SerializationInfo info, Stream stream, MetadataCache cache)
		{
			// Writes the member count, then each member's name id and encoded value, which is the
			// layout CreateSerializationInfo reads back.
			stream.Write(info.MemberCount);

			var iter = info.GetEnumerator();

			while (iter.MoveNext())
			{
				var entry = iter.Current;
				int id = cache.Register(entry.Name);

				stream.Write(id);
				cache.Encode(entry.Value, stream);
			}
		}

		private void WriteSurrogateFieldValues<T>(
			ISerializationSurrogate surrogate, T value, Stream stream,
			StreamingContext context, MetadataCache cache)
		{
			var type = typeof(T);
			int typeId = cache.Register(type);
			stream.Write(typeId);

			var info = new SerializationInfo(type, formatterConverter);
			// The surrogate fills info; its entries are written like ISerializable data, and Read
			// later feeds them to the surrogate's SetObjectData.
			surrogate.GetObjectData(value, info, context);

			WriteSerializationInfo(info, stream, cache);
		}

		public override object Read(Stream stream, StreamingContext context, MetadataCache cache)
		{
			int objectId = stream.ReadInt32();
			bool isNew = stream.ReadBool();

			if (isNew)
			{
				FieldSource source = stream.ReadFieldSource();
				// True only for an ISerializable record whose type was substituted. The extra flag
				// exists only for that source, so it must be read before the type id.
				bool isSerializable = source == FieldSource.SerializableInterface
					&& stream.ReadBool();

				int typeId = stream.ReadInt32();
				Type type = cache.GetType(typeId);

				if (isSerializable)
				{
					FieldFactory.CheckIsSerializable(type);
				}

				// Allocation runs no constructor; the object's state comes from fields, the
				// deserialization constructor or the surrogate below.
				object value = FormatterServices.GetSafeUninitializedObject(type);
				cache.InvokeOnDeserializingCallbacks(value);

				if (isSerializable)
				{
					if (value is ISerializable)
					{
						// A non-null ticket means some constructor arguments are still pending.
						// The real object is resolved and stored when the ticket fires, and until
						// then the current entry for this id is returned.
						var pot = InvokeDeserializationConstructor(
							type, value, stream, context, cache);

						if (pot != null)
						{
							pot.ObjectSetter = o =>
							{
								o = GetRealObject(o, context);
								cache.StoreRecreatedObject(objectId, o);
							};

							return cache.GetRecreatedObject(objectId);
						}
					}

					value = GetRealObject(value, context);
				}
				else
				{
					switch (source)
					{
						case FieldSource.Reflection:

							var deserializedObj = DeserializeFields(
								type, value, stream, cache);

							// A reference-typed object is stored right away, and its remaining
							// fields land later on that same instance. A boxed value type is
							// stored only after every pending field is set.
							if (deserializedObj.ValuesPending
								&& type.IsValueType
								)
							{
								deserializedObj.AllValuesAdded = () =>
								{
									cache.StoreRecreatedObject(objectId, value);
								};

								return cache.GetRecreatedObject(objectId);
							}

							break;
						case FieldSource.SerializableInterface:

							var valueTicket = InvokeDeserializationConstructor(
								type, value, stream, context, cache);

							if (valueTicket != null
								&& type.IsValueType
								)
							{
								valueTicket.ObjectSetter = o =>
								{
									cache.StoreRecreatedObject(objectId, value);
								};

								return cache.GetRecreatedObject(objectId);
							}

							break;
						case FieldSource.Surrogate:

							ISurrogateSelector surrogateSelector;
							// The selector returned with the surrogate is passed back to
							// SetObjectData; a null result from SetObjectData keeps the allocated
							// instance.
							var surrogate = cache.GetSurrogate(type, out surrogateSelector);
							var info = CreateSerializationInfo(type, stream, cache);

							if (info.ValuesPending)
							{
								info.AllValuesAdded = () =>
								{
									value = surrogate.SetObjectData(value, info.Info,
										context, surrogateSelector) ?? value;

									cache.StoreRecreatedObject(objectId, value);
								};

								return cache.GetRecreatedObject(objectId);
							}

							value = surrogate.SetObjectData(
								value, info.Info, context, surrogateSelector) ?? value;

							break;
						default:
							// FieldSource.None, or any other unknown marker, ends here.
							throw new SerializationException("The field source is undefined.");
					}
				}

				// Storing under the id lets later back-references, which are read with isNew
				// false, resolve to this same instance.
				cache.StoreRecreatedObject(objectId, value);
				return value;
			}

			return cache.GetRecreatedObject(objectId);
		}

		static readonly IFormatterConverter formatterConverter
			= new FormatterConverter();

		static PendingObjectTicket InvokeDeserializationConstructor(
			Type type, object obj,
			Stream stream, StreamingContext context, MetadataCache cache)
		{
			var ci = cache.GetDeserializationConstructor(type);

			// The ci.Invoke(obj, args) calls below run the (SerializationInfo, StreamingContext)
			// constructor on the already allocated instance instead of creating a new one.
			if (ci == null)
			{
				throw new SerializationException(
					string.Format(
						"The constructor to deserialize an object of type '{0}' was not found.",
						type.FullName));
			}

			var info = CreateSerializationInfo(type, stream, cache);

			var args = new object[] { info.Info, context };
			PendingObjectTicket pot;

			// With pending members, the constructor waits until every value is in the info, and
			// then the returned ticket passes the object on; otherwise the constructor runs now
			// and null is returned.
			if (info.ValuesPending)
			{
				pot = new PendingObjectTicket();
				info.AllValuesAdded = () =>
				{
					ci.Invoke(obj, args);
					pot.Invoke(obj);
				};
			}
			else
			{
				pot = null;
				ci.Invoke(obj, args);
			}

			return pot;
		}

		static SerializationInfoMonitor CreateSerializationInfo(
			Type type, Stream stream, MetadataCache cache)
		{
			var si = new SerializationInfo(type, formatterConverter);
			var monitor = new SerializationInfoMonitor(si);

			int memberRegionCount = stream.ReadInt32();

			for (int i = 0; i < memberRegionCount; i++)
			{
				int stringId = stream.ReadInt32();
				string fieldName = cache.GetString(stringId);
				object value = cache.Decode(stream);

				// A pending ticket's value is added under the same name when its setter runs; the
				// monitor count is raised now and lowered at that point.
				var vpot = value as PendingObjectTicket;

				if (vpot == null)
				{
					si.AddValue(fieldName, value);
				}
				else
				{
					monitor.IncrementPendingValueCount();
					vpot.ObjectSetter = o =>
					{
						si.AddValue(fieldName, o);
						monitor.DecrementPendingValueCount();
					};
				}
			}

			// Called only after the loop, once every member and every pending count has been
			// registered.
			monitor.ExitEditMode();

			return monitor;
		}

		static object GetRealObject(object obj, StreamingContext context)
		{
			// Follows IObjectReference chains for up to 100 steps, stopping at a non-reference or
			// at an object that returns itself. For example, A resolving to B, which resolves to
			// plain C, returns C after two calls.
			const int probes = 100;

			int i = probes;

			for (; i > 0; i--)
			{
				var objRef = obj as IObjectReference;

				if (objRef == null)
					break;

				try
				{
					obj = objRef.GetRealObject(context);
				}
				catch
				{
					throw;
				}

				if (obj == objRef)
					break;
			}

			// This is reached only when all 100 passes ran without a break.
			if (i == 0)
			{
				throw new SerializationException(
					"The implementation of the IObjectReference interface returns"
					+ " too many nested references to other objects that implement"
					+ " IObjectReference.");
			}

			return obj;
		}

		static DeserializedObjectMonitor DeserializeFields(
			Type objType, object obj, Stream stream, MetadataCache cache)
		{
			// The monitor starts from the type's mandatory field count, and SetFieldValue lowers
			// it for each non-optional field it sets.
			int mandatoryFieldCount = cache.GetMandatoryFieldCount(objType);
			var monitor = new MandatoryFieldMonitor(mandatoryFieldCount);

			int fieldCount = stream.ReadInt32();

			for (int i = 0; i < fieldCount; i++)
			{
				// Type of an encoded field group
				int typeId = stream.ReadInt32();
				// The group's declaring type is where SetFieldValue looks up the field names.
				Type type = cache.GetType(typeId);

				int groupCount = stream.ReadInt32();

				for (int j = 0; j < groupCount; j++)
				{
					int fieldStringId = stream.ReadInt32();

					string fieldName = cache.GetString(fieldStringId);
					object fieldValue = cache.Decode(stream);

					var vpot = fieldValue as PendingObjectTicket;

					if (vpot == null)
					{
						SetFieldValue(
							fieldName, obj, cache, monitor, fieldValue, type);
					}
					else
					{
						monitor.IncrementPendingValueCount();
						// Pending fields are set and counted later, when their ticket fires; the
						// count is raised before the setter is attached.
						vpot.ObjectSetter = o =>
							{
								SetFieldValue(fieldName, obj, cache, monitor,
									o, type);
								monitor.DecrementPendingValueCount();
							};
					}
				}
			}

			monitor.ExitEditMode();
			monitor.CheckState();

			return monitor;
		}

		static void SetFieldValue(string fieldName, object obj,
			MetadataCache cache, MandatoryFieldMonitor monitor,
			object fieldValue, Type type)
		{
			// A written name with no matching declared field is ignored and does not lower the
			// mandatory count.
			var fieldInfo = type.GetField(fieldName, fieldFlags);

			if (fieldInfo != null)
			{
				bool mandatoryField = !Attribute.IsDefined(fieldInfo,
					typeof(OptionalFieldAttribute));

				if (mandatoryField)
					monitor.DecrementMandatoryFieldCount();

				fieldInfo.SetValue(obj, fieldValue);
			}
		}
	}
}
