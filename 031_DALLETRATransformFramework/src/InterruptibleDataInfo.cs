using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Text;
using DALLETRA.Common;
using DALLETRA.Common.Extensions;
using DALLETRA.Extensions;
using DALLETRA.TransformFramework.Server.Services;

namespace DALLETRA.TransformFramework
{
	/// <summary>
	/// One node in a browsable tree over an object: the value plus how to write it back to its
	/// field, property, array slot or attached property.
	/// </summary>
	public sealed class InterruptibleDataInfo
	{
		// Data members
		private MethodInfo m_getAttachedPropertyValueMethod;


		private object m_declaringInstance;
		private PropertyInfo m_propertyInfo;
		private FieldInfo m_fieldInfo;
		private int[] m_arrayIndices;
		private object m_data;
		private MethodInfo m_setAttachedPropertyValueMethod;
		private OrderedDictionary m_childDictionary;
		private HashSet<string> m_childKeys;
		
		
		public static readonly InterruptibleDataInfo[] EmptyInfos = new InterruptibleDataInfo[0];
		private static readonly MethodInfo s_getAttachedPropertyValueMethod = typeof(InterruptibleDataInfo).GetMethod("GetAttachedPropertyValue", BindingFlags.NonPublic | BindingFlags.Instance);
		private static readonly MethodInfo s_setAttachedPropertyValueMethod = typeof(InterruptibleDataInfo).GetMethod("SetAttachedPropertyValue", BindingFlags.NonPublic | BindingFlags.Instance);
		
		

		// Root constructors for a blocked thread's data; the root's key is its name.
		public InterruptibleDataInfo(object data, string name, bool isReadOnly)
			: this(data, name, n => n, isReadOnly, true)
		{
		}

		public InterruptibleDataInfo(Type dataType, string name, bool isReadOnly)
			: this(dataType, name, n => n, isReadOnly, true)
		{
		}

		// Root constructor
		private InterruptibleDataInfo(object data, string name, Func<string, string> getKey, bool isReadOnly, bool isRoot)
		{
			ArgumentValidator.CheckForNullReference(data, "data");

			DataMemberCategory category =
					isRoot ? DataMemberCategory.Stateless :
					DataMemberCategory.Stateful;

			// Whether the root is Stateless or Stateful depends on isRoot; Stateful is also used
			// for enumerable elements created through this constructor.
			Initialise(data.GetType(), name, getKey, isReadOnly, false, false, category);
			SetData(data, true);
		}
		
		// Root constructor
		private InterruptibleDataInfo(Type dataType, string name, Func<string, string> getKey, bool isReadOnly, bool isRoot)
		{
			DataMemberCategory category =
					isRoot ? DataMemberCategory.Stateless :
					DataMemberCategory.Stateful;

			Initialise(dataType, name, getKey, isReadOnly, false, false, category);

			// Initialise must run first, since it sets CanBeNullified from the type.
			if (!CanBeNullified)
				throw new ArgumentException("This constructor cannot be used to represent non-nullable types.");

			SetData(null, true);
		}
		
		// Property constructor
		private InterruptibleDataInfo(object declaringInstance, PropertyInfo propertyInfo, Func<string, string> getKey)
		{
			// Get information about the actual property
			m_declaringInstance = declaringInstance;
			m_propertyInfo = propertyInfo;
			string nameWithoutPrefix = propertyInfo.Name;

			// Call the general initialise method
			Initialise(propertyInfo.PropertyType, nameWithoutPrefix, getKey, !propertyInfo.HasPublicSetAccessor(), false, false, DataMemberCategory.Dynamic);

			// Get the actual member
			GetDataViaPropertyInfo();
		}
		
		// Field constructor
		private InterruptibleDataInfo(object declaringInstance, FieldInfo fieldInfo, Func<string, string> getKey)
		{
			// Get information about the actual field
			m_declaringInstance = declaringInstance;
			m_fieldInfo = fieldInfo;
			string nameWithoutPrefix = fieldInfo.Name;

			// Call the general initialise method
			Initialise(fieldInfo.FieldType, nameWithoutPrefix, getKey, fieldInfo.IsInitOnly, false, false, DataMemberCategory.Dynamic);

			// Get the actual member
			GetDataViaFieldInfo();
		}
		
		// Array constructor
		private InterruptibleDataInfo(Array array, Type dataType, bool isReadOnly, int[] indices, Func<string, string> getKey)
		{
			// Store information about the array element
			m_declaringInstance = array;
			m_arrayIndices = indices;
			string nameWithoutIndices = GetArrayDimensionName(indices);

			// Call the general initialise method
			Initialise(dataType, nameWithoutIndices, getKey, isReadOnly, true, false, DataMemberCategory.Stateful);

			// Get the actual member
			GetDataViaArray();
		}
		
		// Attached property constructor
		private InterruptibleDataInfo(object declaringInstance, Type dataType, string name, Func<string, string> getKey)
		{
			// Store information about the object
			m_declaringInstance = declaringInstance;

			// Call the general initialise method
			Initialise(dataType, name, getKey, false, false, true, DataMemberCategory.AttachedProperty);

			// Get the actual member
			GetDataViaAttachedProperty();
		}

		// Get the data from the object instance using property info
		private void GetDataViaPropertyInfo()
		{
			// Any failure while reading leaves the node as null with CannotGetData set rather than
			// throwing.
			try
			{
				// Read the source
				object data = m_propertyInfo.GetValue(m_declaringInstance, null);
				
				// Record the fact that we got the data
				CannotGetData = false;
				
				// If the data we got is different to the stored data, update
				SetData(data, true);
			}
			catch
			{
				// Record the fact that we could not get the data
				CannotGetData = true;
			
				// If the data we got is different to the stored data, update
				SetData(null, true);
			}
		}

		// Get the data from the object instance using field info
		private void GetDataViaFieldInfo()
		{
			try
			{
				// Read the source
				object data = m_fieldInfo.GetValue(m_declaringInstance);
				
				// Record the fact that we got the data
				CannotGetData = false;

				// If the data we got is different to the stored data, update
				SetData(data, true);
			}
			catch
			{
				// Record the fact that we could not get the data
				CannotGetData = true;
			
				// If the data we got is different to the stored data, update
				SetData(null, true);
			}
		}

		// Get the data from the array
		private void GetDataViaArray()
		{
			try
			{
				// Read the source
				object data = ((Array)m_declaringInstance).GetValue(m_arrayIndices);
				
				// Record the fact that we got the data
				CannotGetData = false;
				
				// If the data we got is different to the stored data, update
				SetData(data, true);
			}
			catch
			{
				// Record the fact that we could not get the data
				CannotGetData = true;
			
				// If the data we got is different to the stored data, update
				SetData(null, true);
			}
		}

		// Get the value of the attached property
		private void GetDataViaAttachedProperty()
		{
			// Get the generic method with the datatype set
			if (m_getAttachedPropertyValueMethod == null)
				m_getAttachedPropertyValueMethod = s_getAttachedPropertyValueMethod.MakeGenericMethod(DataType);

			try
			{
				// Read the value
				object data = m_getAttachedPropertyValueMethod.Invoke(this, null);

				// Record the fact that we got the data
				CannotGetData = false;

				// If the data we got is different to the stored data, update
				SetData(data, true);
			}
			catch
			{
				// Record the fact that we could not get the data
				CannotGetData = true;

				// If the data we got is different to the stored data, update
				SetData(null, true);
			}
		}

		// Obtains the value for the attached property
		private T GetAttachedPropertyValue<T>()
		{
			return m_declaringInstance.GetValue<T>(Name);
		}
		
		private void Initialise(Type dataType, string name, Func<string, string> getKey, bool isReadOnly, bool isArrayElement, bool isAttachedProperty, DataMemberCategory category)
		{
			ArgumentValidator.CheckForNullReference(dataType, "dataType");
			ArgumentValidator.CheckForNullString(name, "name");
			Name = name;
			Key = getKey(name);
			DataType = dataType;
			IsReadOnly = isReadOnly;
			IsArrayElement = isArrayElement;
			IsAttachedProperty = isAttachedProperty;
			CanBeNullified = dataType.IsNullable();
			Category = category;
		}
		
		private void UpdateHasChildren()
		{
			// Null has no children
			if (Data == null)
			{
				HasChildren = false;
			}
			// Special case: strings have no children (although they have indexers)
			else if (IsString)
			{
				// Strings have indexers and Length, but only attached properties count as
				// children.
				HasChildren = HasAttachedProperties();
			}
			// If it has at least one readable property or field we have children
			else
			{
				HasChildren =
						GetReadablePropertiesAndFields(ActualDataType).Any() ||
						HasAttachedProperties();
			}
		}

		#region CannotGetData
		public bool CannotGetData { get; private set; }
		#endregion

		#region Data
		public object Data
		{
			get { return m_data; }
			set { SetData(value, false); }
		}
		
		/// <summary>
		/// ignoreChecks is true for values read from the source; those are stored directly without
		/// validation or write-back.
		/// </summary>
		private void SetData(object data, bool ignoreChecks)
		{
			if (!ignoreChecks)
			{
				if (IsReadOnly)
					throw new InvalidOperationException("The value is read-only and cannot be changed.");
				else if (data == null && !CanBeNullified)
					throw new InvalidOperationException("Null is not a valid value.");
				else if (data != null && !DataType.IsAssignableFrom(data.GetType()))
					throw new InvalidOperationException("The value is not of the required type.");

				// Apply the data to the object
				if (m_declaringInstance != null)
				{
					try
					{
						if (IsArrayElement)
						{
							// An array has indices
							((Array)m_declaringInstance).SetValue(data, m_arrayIndices);
							GetDataViaArray();
						}
						else if (IsAttachedProperty)
						{
							// An attached property has a generic setter
							SetDataViaAttachedProperty(data);
							GetDataViaAttachedProperty();
						}
						else if (m_propertyInfo != null)
						{
							// Normal property
							m_propertyInfo.SetValue(m_declaringInstance, data, null);
							GetDataViaPropertyInfo();
						}
						else
						{
							// Normal field
							m_fieldInfo.SetValue(m_declaringInstance, data);
							GetDataViaFieldInfo();
						}
					}
					catch
					{
						// if we cannot set the value, do nothing
					}
					// Returns so the stored value comes only from the re-read, not from the value
					// passed in.
					return;
				}
			}
			
			// Save new value
			m_data = data;
			
			// Also update whether we have children
			UpdateHasChildren();

			// Clear the children so get's recreate on next get
			ClearChildren();
		}
		
		private void SetDataViaAttachedProperty(object data)
		{
			// Get the generic method with the datatype set
			if (m_setAttachedPropertyValueMethod == null)
				m_setAttachedPropertyValueMethod = s_setAttachedPropertyValueMethod.MakeGenericMethod(DataType);

			// Evoke the method (jumping to a non-generic version)
			m_setAttachedPropertyValueMethod.Invoke(this, new object[] { data });
		}

		private void SetAttachedPropertyValue<T>(T data)
		{
			m_declaringInstance.SetValue<T>(Name, data);
		}
		#endregion

		#region DataType
		public Type DataType { get; private set; }
		#endregion

		#region ActualDataType
		public Type ActualDataType
		{
			get
			{
				object data = Data;
				if (data == null)
					return DataType;
				else
					return data.GetType();
			}
		}
		#endregion

		#region Name
		public string Name { get; private set; }
		#endregion

		#region Key
		public string Key { get; private set; }
		#endregion

		#region IsReadOnly
		public bool IsReadOnly { get; private set; }
		#endregion
		
		#region IsArrayElement
		public bool IsArrayElement { get; private set; }
		#endregion
		
		#region IsAttachedProperty
		public bool IsAttachedProperty { get; private set; }
		#endregion

		#region Category
		public DataMemberCategory Category { get; private set; }
		#endregion
		
		#region CanBeNullified
		public bool CanBeNullified { get; private set; }
		#endregion

		#region HasChildren
		public bool HasChildren { get; private set; }
		#endregion

		#region Children
		public InterruptibleDataInfo[] Children
		{
			get { return ChildDictionary.Values.Cast<InterruptibleDataInfo>().ToArray(); }
		}
		#endregion

		#region ClearChildren()
		public void ClearChildren()
		{
			m_childDictionary = null;
		}
		#endregion

		#region ChildDictionary
		private OrderedDictionary ChildDictionary
		{
			get
			{
				// m_childKeys only lives during this build; GetKey depends on it and is valid only
				// here.
				if (m_childDictionary == null)
				{
					// Make sure that no two child keys are the same
					m_childKeys = new HashSet<string>();
					
					// Get our properties
					InterruptibleDataInfo[] nonEnumerableChildren = GetNonEnumerableChildren(GetKey);
					InterruptibleDataInfo[] enumerableChildren = GetEnumerableChildren(GetKey);
					InterruptibleDataInfo[] attachedProperties = GetAttachedProperties(GetKey);
					
					// Get the dictionary
					m_childDictionary = new OrderedDictionary(nonEnumerableChildren.Length + enumerableChildren.Length + attachedProperties.Length);

					// Populate it
					foreach (InterruptibleDataInfo info in nonEnumerableChildren.Concat(enumerableChildren).Concat(attachedProperties))
						m_childDictionary.Add(info.Key, info);
					
					m_childKeys = null;
				}
				return m_childDictionary;
			}
		}

		private string GetKey(string name)
		{
			string key = name;
			int id = 0;
			
			// A repeated name gets a numbered suffix: a second "Item" becomes "Item_1", a third
			// "Item_2".
			while (!m_childKeys.Add(key))
				key = string.Format("{0}_{1}", name, ++id);

			return key;
		}
		#endregion

		private bool IsString
		{
			get { return typeof(string).IsAssignableFrom(DataType); }
		}

		#region GetNonEnumerableChildren()
		private InterruptibleDataInfo[] GetNonEnumerableChildren(Func<string, string> getKey)
		{
			// Get the actual item
			object data = Data;
			Type actualDataType = ActualDataType;
			// Strings are shown as a single value, not their Length or indexer.
			if (data == null || IsString)
				return EmptyInfos;
			
			// Add properties
			MemberInfo[] members = GetReadablePropertiesAndFields(actualDataType).ToArray();
			InterruptibleDataInfo[] infos = new InterruptibleDataInfo[members.Length];
			for (int index = 0; index < members.Length; index++)
			{
				PropertyInfo pi = members[index] as PropertyInfo;
				if (pi != null)
				{
					infos[index] = new InterruptibleDataInfo(data, pi, getKey);
				}
				else
				{
					FieldInfo fi = members[index] as FieldInfo;
					infos[index] = new InterruptibleDataInfo(data, fi, getKey);
				}
			}
			// By default we implement OrderBy<>, as opposed to ReliableOrderBy<>, since for well formed objects the order
			// returned will be the same for a well-formed object. For example Point will return X and Y in the same order
			// each and every time.
			return infos.OrderBy(i => i.Name).ToArray();
		}
		#endregion
		
		#region GetEnumerableChildren()
		private InterruptibleDataInfo[] GetEnumerableChildren(Func<string, string> getKey)
		{
			// Get the actual item
			InterruptibleDataInfo[] result = null;
			object data = Data;

			Type dataType = DataType;
			if (data != null && !IsString)
			{
				// Arrays
				if (typeof(Array).IsAssignableFrom(dataType))
					result = GetArrayElements((Array)data, getKey);
				// IEnumerable interfaces we treat as lists since we know the number of elements
				else if (typeof(IEnumerable).IsAssignableFrom(dataType))
				{
					// For types implementing IEnumerable<> with a single generic argument use this
					Type elementType = GetEnumerableElementType(dataType) ?? typeof(object);

					// Get information about the child elements
					result = GetEnumerableElements((IEnumerable)data, elementType, getKey);
				}
			}
			return result ?? EmptyInfos;
		}
		#endregion
		
		#region GetAttachedProperties()
		private InterruptibleDataInfo[] GetAttachedProperties(Func<string, string> getKey)
		{
			// Get the actual item
			object data = Data;
			if (data == null)
				return EmptyInfos;

			// If we are attached to a set of attached properties, add them as children too.
			AttachedProperty[] attachedProperties = data.GetProperties();
			InterruptibleDataInfo[] infos = new InterruptibleDataInfo[attachedProperties.Length];
			for (int index = 0; index < attachedProperties.Length; index++)
			{
				infos[index] = new InterruptibleDataInfo(data, attachedProperties[index].Type, attachedProperties[index].Name, getKey);
			}

			// Attached properties may share a name, so the type name breaks the tie to keep the
			// order stable.
			return infos.OrderBy(i => i.Name).ThenBy(i => i.DataType.FullName).ToArray();
		}

		private bool HasAttachedProperties()
		{
			object data = Data;
			return data != null && data.HasAttachedProperties();
		}
		#endregion
		
		#region GetEnumerableElementType()
		private static Type GetEnumerableElementType(Type type)
		{
			return type.GetInterfaceGenericArguments(typeof(IEnumerable<>)).FirstOrDefault();
		}
		#endregion

		#region GetEnumerableElements()
		private static InterruptibleDataInfo[] GetEnumerableElements(IEnumerable list, Type elementType, Func<string, string> getKey)
		{
			// The list is enumerated twice, for Count and for the loop; it must give the same
			// items both times or the array size will not match.
			InterruptibleDataInfo[] elements = new InterruptibleDataInfo[list.Count()];
			int index = 0;
			foreach (object element in list)
			{
				string name = string.Format("[{0}]", index);

				// Add type and value
				InterruptibleDataInfo info;
				if (element == null)
				{
					// A null element cannot give its runtime type, so the declared element type is
					// used; that constructor throws if the type cannot be null.
					info = new InterruptibleDataInfo(elementType, name, getKey, true, false);
				}
				else
				{
					// Elements are read-only snapshots with no owner; edits are not written back
					// to the list.
					info = new InterruptibleDataInfo(element, name, getKey, true, false);
				}

				// Add to list
				elements[index] = info;
				index++;
			}
			return elements;
		}
		#endregion
		
		#region GetArrayElements()
		private static InterruptibleDataInfo[] GetArrayElements(Array array, Func<string, string> getKey)
		{
			List<InterruptibleDataInfo> list = new List<InterruptibleDataInfo>(array.Length);
			// Starts from the lower bounds, so arrays that do not begin at zero are walked
			// correctly; the indices array is reused as a cursor.
			AcquireArrayDimensionElements(array, 0, array.GetLowerBounds(), array.GetType().GetElementType(), list, getKey);
			return list.ToArray();
		}

		private static void AcquireArrayDimensionElements(Array array, int dimension, int[] indices, Type elementType, List<InterruptibleDataInfo> list, Func<string, string> getKey)
		{
			int lb = array.GetLowerBound(dimension);
			int ub = array.GetUpperBound(dimension);
			// Recurses one dimension at a time; only the last dimension reads values.
			if (dimension == (indices.Length - 1))
				AcquireLastArrayDimensionElements(array, dimension, indices, elementType, list, lb, ub, getKey);
			else
				AcquireArrayDimensionElements(array, dimension, indices, elementType, list, lb, ub, getKey);
		}

		private static void AcquireArrayDimensionElements(Array array, int dimension, int[] indices, Type elementType, List<InterruptibleDataInfo> list, int lb, int ub, Func<string, string> getKey)
		{
			// Loop through all the elements of this dimension of the array
			int nextDimension = dimension + 1;
			for (int index = lb; index <= ub; index++)
			{
				// Set the current index and acquire the lower dimensions
				indices[dimension] = index;
				AcquireArrayDimensionElements(array, nextDimension, indices, elementType, list, getKey);
			}
		}

		private static void AcquireLastArrayDimensionElements(Array array, int dimension, int[] indices, Type elementType, List<InterruptibleDataInfo> list, int lb, int ub, Func<string, string> getKey)
		{
			// Loop through all the elements of this dimension of the array
			for (int index = lb; index <= ub; index++)
			{
				// Set the current index and get the value at the final dimension
				indices[dimension] = index;
				object elementData = array.GetValue(indices);
				
				// Work out the type
				Type actualElementType = elementData == null ? elementType : elementData.GetType();

				// Create an InterruptibleDataInfo that writes into the array
				list.Add(new InterruptibleDataInfo(array, actualElementType, array.IsReadOnly, (int[])indices.Clone(), getKey));
			}
		}

		private static string GetArrayDimensionName(int[] indices)
		{


			// Indices [1,2] give "[1,2]"; the trailing comma becomes the closing bracket, so at
			// least one index is assumed.
			StringBuilder sb = new StringBuilder("[");
			for (int index = 0; index < indices.Length; index++)
			{
				sb.Append(indices[index].ToString());
				sb.Append(',');
			}

			// Replace last comma with square bracket
			sb[sb.Length - 1] = ']';

			return sb.ToString();
		}
		#endregion

		#region GetReadablePropertiesAndFields()
		private static IEnumerable<MemberInfo> GetReadablePropertiesAndFields(Type type)
		{
			IEnumerable<PropertyInfo> properties = type
					.GetPublicInstanceProperties()
					.Where(pi => pi.HasPublicGetAccessor() && pi.GetIndexParameters().Length == 0);
			FieldInfo[] readableFields = type.GetReadableFields();

			return properties.Cast<MemberInfo>().Concat(readableFields);
		}

		#endregion
		
		#region Find()
		/// <summary>
		/// Follows child keys level by level; an empty or null path returns this node and an
		/// unknown key returns null.
		/// </summary>
		public InterruptibleDataInfo Find(string[] names)
		{
			if (names == null || names.Length == 0)
				return this;
			else
			{
				string firstName = names[0];
				string[] subsequentNames = names.Skip(1).ToArray();

				OrderedDictionary dictionary = ChildDictionary;
				if (dictionary.Contains(firstName))
				{
					InterruptibleDataInfo info = (InterruptibleDataInfo)dictionary[firstName];
					return info.Find(subsequentNames);
				}
				else
					return null;
			}
		}
		#endregion
		
	}
}
