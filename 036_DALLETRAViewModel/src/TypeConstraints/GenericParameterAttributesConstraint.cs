/*
 * Tests a candidate type against the special constraints of a generic parameter: reference type,
 * non-nullable value type and default constructor, as given by GenericParameterAttributes flags. A
 * flag that is absent counts as satisfied, and a null type passes.
 */
using System;
using System.Reflection;
using DALLETRA.Extensions;

namespace DALLETRA.ViewModel.TypeConstraints
{
	internal class GenericParameterAttributesConstraint : Constraint
	{
		#region Fields

		private GenericParameterAttributes m_attributes;

		#endregion

		#region Constructor

		public GenericParameterAttributesConstraint(GenericParameterAttributes attributes)
		{
			m_attributes = attributes;
		}

		#endregion

		#region SatisfiyesConstraint Method

		public override bool SatisfiesConstraint(Type type)
		{
			// All three checks must hold. Example: with the flags for a struct constraint, int
			// passes but int? fails the Nullable<> test.
			return type == null ||
				SatisfiesReferenceConstraint(type) &&
				SatisfiesNotNullableValueTypeConstraint(type) &&
				SatisfiesDefaultConstructorConstraint(type);
		}

		private bool SatisfiesReferenceConstraint(Type type)
		{
			return (m_attributes & GenericParameterAttributes.ReferenceTypeConstraint) == 0 ||
				!type.IsValueType;
		}

		private bool SatisfiesNotNullableValueTypeConstraint(Type type)
		{
			return (m_attributes & GenericParameterAttributes.NotNullableValueTypeConstraint) == 0 ||
				(type.IsValueType && !type.IsOfGenericBaseTypeDefinition(typeof(Nullable<>)));
		}

		private bool SatisfiesDefaultConstructorConstraint(Type type)
		{
			// A value type always counts as having a default constructor, so HasDefaultConstructor
			// is consulted only for reference types.
			return (m_attributes & GenericParameterAttributes.DefaultConstructorConstraint) == 0 ||
				(type.IsValueType || type.HasDefaultConstructor());
		}

		#endregion
	}
}
