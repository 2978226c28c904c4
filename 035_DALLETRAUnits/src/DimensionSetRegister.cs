using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DALLETRA.Extensions;
using DALLETRA.Units;

namespace DALLETRA.Units
{
	/// <summary>
	/// A mappping of <see cref="DimensionSet"/> to a Type derived from <see cref="LinearUnit{TBaseUnit}"/>.
	/// </summary>
	internal static class DimensionSetRegister
	{
		/// <summary>
		/// A mapping of Unit Base Type and an array of <see cref="DimensionalityAttribute"/>s
		/// to a Unit Type.
		/// </summary>
		private static readonly Dictionary<DimensionSet, Type> s_dimensionSetTypes;

	    /// <summary>
	    ///     Type to processed dimensionality.
	    /// </summary>
	    private static readonly Dictionary<Type, DimensionSet> s_typesWithDimensionSets;

		/// <summary>
		/// Initialises the register. Not strictly required, but handy for
		/// static initialisation.
		/// </summary>
		static DimensionSetRegister()
		{
			// Both maps are guarded by the one lock on s_dimensionSetTypes.
			s_dimensionSetTypes = new Dictionary<DimensionSet, Type>();
            s_typesWithDimensionSets = new Dictionary<Type, DimensionSet>();

			// The handler is attached before the loaded assemblies are scanned, so assemblies loaded
			// later are also registered.
			AppDomain.CurrentDomain.AssemblyLoad += CurrentDomain_AssemblyLoad;

			// Register types in all assemblies already loaded, including this one.
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				ProcessAssembly(assembly);
			}
		}

		private static void CurrentDomain_AssemblyLoad(
			object sender, AssemblyLoadEventArgs args)
		{
			ProcessAssembly(args.LoadedAssembly);
		}

		private static void ProcessAssembly(Assembly assembly)
		{
			if (assembly.IsDynamic)
			{
				return;
			}
			Type[] types;
			try
			{
				types = assembly.GetExportedTypes();
			}
			catch
			{
				// An assembly whose types cannot be listed is skipped, so it cannot break the scan of
				// the loaded assemblies or the code that loads it.
				return;
			}
			Type baseType = typeof(Unit<>);
			lock (s_dimensionSetTypes)
			{
				foreach (Type type in types)
				{
					// Only abstract quantity classes such as Length or Force are registered;
					// concrete units inherit their dimension set through
					// FindDimensionSetOfBaseType.
					if (type.IsAbstract
						&& type.IsOfGenericBaseTypeDefinition(baseType))
					{
						// Get all the dimensionality attributes for this Type.
						DimensionalityAttribute[] attribs
							= type.GetCustomAttributes<DimensionalityAttribute>(false);

						// Construct a DimensionSet for this Type.
						DimensionSet dSet = ProcessUnitClassAttributes(type, attribs);
						// Types without Dimensionality attributes, for example base quantities,
						// produce an empty set and are skipped.
						if (dSet.Count > 0)
						{ // Do not record types lacking dimensionality.
							// Two quantity classes with identical dimension sets would make
							// GetType ambiguous, so the second one throws.
							if (s_dimensionSetTypes.ContainsKey(dSet) && s_dimensionSetTypes[dSet] != type)
							{
								Type otherType = s_dimensionSetTypes[dSet];
								string msg = GetDuplicateAttributesErrorMessage(type, otherType);
								// When raised during an assembly load, this exception comes out of
								// the AssemblyLoad event handler.
								throw new InvalidOperationException(msg);
							}
							s_dimensionSetTypes[dSet] = type;
                            s_typesWithDimensionSets[type] = dSet;
						}
					}
				}
			}
		}

		private static DimensionSet ProcessUnitClassAttributes(
			Type unitType, DimensionalityAttribute[] attribs)
		{
			DimensionSet dSet = new DimensionSet();
			foreach (DimensionalityAttribute attrib in attribs)
			{
				var dim = new Dimension(attrib.UnitType, attrib.Count);
				dSet.Add(dim);
			}
			return dSet;
		}

		private static string GetDuplicateAttributesErrorMessage(Type newType, Type existingType)
		{
			return string.Format(
				"Type '{0}' has been loaded for which the adorning " 
				+ "DimensionalityAttributes collectively match those "
				+ "of Type '{1}' and will thus not be recognised as "
				+ "a valid unit Type.", newType.FullName, existingType.FullName);
		}

        /// <summary>
        ///     Get the <see cref="DimensionSet"/> for a given <see cref="Type"/>,
        ///     if one has been registered for the type.
        /// </summary>
        /// <param name="unitType"></param>
        /// <returns></returns>
        public static DimensionSet GetDimensionSet(Type unitType)
        {
            DimensionSet dSet;
            lock (s_dimensionSetTypes)
            {
                if (!s_typesWithDimensionSets.TryGetValue(unitType, out dSet))
                {
                    dSet = FindDimensionSetOfBaseType(unitType);
                    // The result is cached even when it is null, so an unregistered type is not
                    // walked again.
                    s_typesWithDimensionSets[unitType] = dSet;
                }
            }
            return dSet;
        }

        private static DimensionSet FindDimensionSetOfBaseType(Type type)
        {
            DimensionSet dSet = null;
            // Walks up the inheritance chain until a registered ancestor is found, e.g. Kilometre
            // gets the set registered for Length.
            while (type != null)
            {
                if (s_typesWithDimensionSets.TryGetValue(type, out dSet))
                {
                    break;
                }
                type = type.BaseType;
            }
            return dSet;
        }

		public static Type GetType(DimensionSet dSet)
		{
            Type type;
            lock(s_dimensionSetTypes)
            {
                if (!s_dimensionSetTypes.TryGetValue(dSet, out type))
                {
                    // Returns null when no quantity class has exactly this combination of
                    // dimensions.
                    type = null;
                }
            }
            return type;
		}
	}
}
