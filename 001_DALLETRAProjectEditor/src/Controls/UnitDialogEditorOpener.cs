using DALLETRA.Units;
using DALLETRA.ViewModel.Services.Contracts;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DALLETRA.ProjectEditor.Controls
{
    /// <summary>
    /// Opens a Unit Builder window and traps the unit.
    /// </summary>
    public class UnitDialogEditorOpener : DialogEditorOpener
    {
        /// <summary>
        /// Backing field for <see cref="UnitTypeProperty"/>.
        /// </summary>
        public static readonly DependencyProperty UnitTypeProperty = DependencyProperty.Register(
            "UnitType",
            typeof(Type),
            typeof(UnitDialogEditorOpener));

        /// <summary>
        /// Backing field for <see cref="UnitProperty"/>.
        /// </summary>
        public static readonly DependencyProperty UnitProperty = DependencyProperty.Register(
            "Unit",
            typeof(UnitBase),
            typeof(UnitDialogEditorOpener));

        /// <summary>
        /// Initializes a new instance of <see cref="UnitDialogEditorOpener"/>.
        /// </summary>
        public UnitDialogEditorOpener()
        {
        }

        /// <summary>
        /// Gets or sets the type of the unit.
        /// </summary>
        public Type UnitType
        {
            get { return (Type)GetValue(UnitTypeProperty); }
            set { SetValue(UnitTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the unit.
        /// </summary>
        public UnitBase Unit
        {
            get { return (UnitBase)GetValue(UnitProperty); }
            set { SetValue(UnitProperty, value); }
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        protected override void ShowDialog()
        {
            // The window is owned by the main window so it stays above it and closes with it.
            UnitBuilderWindow window = new UnitBuilderWindow();
            window.Owner = Application.Current.MainWindow;

            // The builder's view model must implement IUnitBuilder; the calls below assume the
            // cast succeeds.
            IUnitBuilder viewModel = window.DataContext as IUnitBuilder;
            // The root type is set before the unit so the unit can be placed within that type.
            viewModel.SetRootType(this.UnitType);
            viewModel.SetUnit(this.Unit);

            // Only an accepted dialog replaces Unit; cancelling or closing leaves the bound value
            // untouched.
            if (window.ShowDialog() == true)
            {
                this.Unit = viewModel.CreatedUnit;
            }
        }
    }
}
