/*
 * Dialog state for building a unit value. The dialog offers the concrete unit types under a root
 * type, plus a mantissa, an exponent and a display precision. A change to the type, mantissa or
 * exponent rebuilds CreatedUnit from Mantissa × 10^Exponent. If that rebuild fails, the property
 * goes back to its old value. Precision only restyles the existing unit and refreshes the Quantity
 * text. SetUnit loads an existing unit by splitting its value into mantissa and exponent. Proceed
 * is enabled only while a unit exists.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;

using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.Extensions;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ResourceProvision;
using DALLETRA.Units;

using DALLETRA.ViewModel.Services.Contracts;

using MEFedMVVM.ViewModelLocator;


namespace DALLETRA.ViewModel
{
	[ExportViewModel("DALLETRA.ViewModel.UnitBuilderWindowViewModel"), PartCreationPolicy(CreationPolicy.NonShared)]
	internal sealed class UnitBuilderWindowViewModel : DialogViewModelBase, IUnitBuilder
	{
		private Type m_rootType;
		private AvailableUnitTypeInfo[] m_availableUnitTypes;

		[ImportingConstructor]
		public UnitBuilderWindowViewModel(Cinch.IViewAwareStatus status, IMediator mediator)
			: base(status, mediator)
		{
			// Field initialisers have already run at this point, so Precision is 5. Selecting the
			// first type here immediately creates a unit of value 0 × 10^0 = 0.
			SetRootType(typeof(UnitBase));
		}

		public void SetRootType(Type rootType)
		{
			ArgumentValidator.CheckForNullReference(rootType, "rootType");
			m_rootType = rootType;
			// Types are sorted by the name of their direct base type, then by their own name. If
			// the root has no concrete types the array is empty, SelectedUnitType becomes null,
			// and no unit can be created.
			AvailableUnitTypes =
				(from t in UnitBase.GetConcreteTypes(rootType)
				 orderby t.BaseType.Name, t.Name
				 select Convert(t)).ToArray();
			SelectedUnitType = AvailableUnitTypes.FirstOrDefault();
		}

		private AvailableUnitTypeInfo Convert(Type unitType)
		{
			// Only an attribute declared on the type itself counts, because inherit is false.
			// Without one, the display name falls back to GetUserFriendlyName.
			var localisedNameAttr = unitType.GetCustomAttributes<LocalizedTypeNameAttribute>(false).FirstOrDefault();
			var displayName = localisedNameAttr == null ? unitType.GetUserFriendlyName() : localisedNameAttr.DisplayName;
			AvailableUnitTypeInfo result = new AvailableUnitTypeInfo(unitType, displayName);
			return result;
		}

		public void SetUnit(UnitBase unit)
		{
			if (unit == null)
			{
				return;
			}
			var unitType = unit.GetType();
			// The match needs exact type equality, so a subclass of a listed type is not
			// recognised and causes the exception below.
			var selectedItem = AvailableUnitTypes.FirstOrDefault(i => i.UnitType == unitType);
			if (selectedItem == null)
			{
				throw new InvalidOperationException("The supplied unit is not of a recognised Type.");
			}
			// Each later setter that reaches CreateUnit replaces this instance with a newly
			// created unit carrying the same value.
			m_createdUnit = unit;
			SelectedUnitType = selectedItem;
			SetExponentAndMantissa(unit.Value);
			Precision = unit.Precision;
		}

		private void SetExponentAndMantissa(double n)
		{
			var absN = Math.Abs(n);
			// For example, -2500 gives absolute value 2500, Log10 about 3.4, Exponent 3 and
			// Mantissa -2.5. Zero is special-cased because Log10(0) is negative infinity.
			Exponent = absN == 0 ? 0 : (int)Math.Floor(Math.Log10(absN));
			Mantissa = n / Math.Pow(10.0, Exponent);
		}

		#region Property-Handling

		public AvailableUnitTypeInfo[] AvailableUnitTypes
		{
			get { return m_availableUnitTypes; }
			private set { SetProperty(ref m_availableUnitTypes, value, () => AvailableUnitTypes); }
		}

		private AvailableUnitTypeInfo m_selectedUnitType;
		public AvailableUnitTypeInfo SelectedUnitType
		{
			get
			{
				return m_selectedUnitType;
			}
			set
			{
				var oldSelectedUnitType = m_selectedUnitType;
				// The value is restored only when it actually changed and CreateUnit rejected it.
				// For example, Mantissa 1 with Exponent 400 gives 10^400, which is infinity, so
				// Exponent reverts to its previous value.
				if (
					SetProperty(ref m_selectedUnitType, value, () => SelectedUnitType) &&
					!CreateUnit())
				{
					SetProperty(ref m_selectedUnitType, oldSelectedUnitType, () => SelectedUnitType);
				}
			}
		}

		private double m_mantissa;
		public double Mantissa
		{
			get
			{
				return m_mantissa;
			}
			set
			{
				var oldMantissa = m_mantissa;
				if (SetProperty(ref m_mantissa, value, () => Mantissa)
					&& !CreateUnit())
				{
					SetProperty(ref m_mantissa, oldMantissa, () => Mantissa);
				}
			}
		}

		private int m_exponent;
		public int Exponent
		{
			get
			{
				return m_exponent;
			}
			set
			{
				var oldExponent = m_exponent;
				if (SetProperty(ref m_exponent, value, () => Exponent) && !CreateUnit())
				{
					SetProperty(ref m_exponent, oldExponent, () => Exponent);
				}
			}
		}

		private int m_precision = 5;
		public int Precision
		{
			get
			{
				return m_precision;
			}
			set
			{
				if (SetProperty(ref m_precision, value, () => Precision))
				{
					UpdateUnitPrecisionAndQuantity();
				};
			}
		}

		/// <summary>
		/// Returns false for an infinite value or for any exception, for instance one thrown by
		/// UnitBase.Create. Callers use false to roll back the property they just set.
		/// </summary>
		private bool CreateUnit()
		{
			try
			{
				var value = CalculateValue();
				var result = !double.IsInfinity(value);
				if (result)
				{
					var selectedType = SelectedUnitType;
					if (selectedType == null)
					{
						m_createdUnit = null;
					}
					else
					{
						m_createdUnit = UnitBase.Create(selectedType.UnitType, value);
					}
					UpdateUnitPrecisionAndQuantity();
				}
				return result;
			}
			catch
			{
				return false;
			}
		}

		private double CalculateValue()
		{
			return Mantissa * Math.Pow(10.0, Exponent);
		}

		/// <summary>
		/// Does nothing while no unit exists, so Quantity keeps its last text.
		/// </summary>
		private void UpdateUnitPrecisionAndQuantity()
		{
			var unit = m_createdUnit;
			if (unit != null)
			{
				unit.Precision = Precision;
				Quantity = unit.ToString();
			}
		}

		private UnitBase m_createdUnit;
		public UnitBase CreatedUnit
		{
			get
			{
				return m_createdUnit;
			}
		}

		private string m_quantity;
		public string Quantity
		{
			get
			{
				return m_quantity;
			}
			private set
			{
				SetProperty(ref m_quantity, value, () => Quantity);
			}
		}

		/// <summary>
		/// With no selected type or no unit created yet, the proceed command is disabled.
		/// </summary>
		protected override bool CanProceed(object param = null)
		{
			return CreatedUnit != null;
		}

		#endregion
	}
}
