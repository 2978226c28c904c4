/*
 * An attribute that limits type parameter T to types the object factory can build: a candidate
 * qualifies only if it is not abstract and the type extension finds a safe public constructor for
 * it.
 */
using System;
using System.Reflection;

using DALLETRA.Extensions;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.DataManipulation
{
	public class ObjectFactoryGenericParameterConstraintsAttribute : ProgrammaticGenericParameterConstraintsAttribute
	{
		public ObjectFactoryGenericParameterConstraintsAttribute()
			: base("T")
		{
		}

		protected override bool IsEligibleInternal(Type candidate, string genericParameterName)
		{
			return HasAtLeastOneSafePublicConstructor(candidate);
		}

		internal static bool HasAtLeastOneSafePublicConstructor(Type genericParameterType)
		{
			// The abstract check comes first, so abstract types are rejected without a constructor
			// search.
			return (!genericParameterType.IsAbstract) && GetFirstSafePublicConstuctor(genericParameterType) != null;
		}

		internal static ConstructorInfo GetFirstSafePublicConstuctor(Type type)
		{
			return type.GetFirstSafePublicConstuctor();
		}
	}
}
