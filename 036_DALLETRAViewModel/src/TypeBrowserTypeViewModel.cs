using System;
using System.Linq.Expressions;
using System.Windows.Input;
using DALLETRA.Common;
using DALLETRA.Extensions;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// Encapsulates a <see cref="Type"/> node within a type browser tree.
    /// </summary>
    public class TypeBrowserTypeViewModel : MediatorViewModel
    {
        string m_name;

        bool m_isSelected;

        /// <summary>
        /// Initializes a new instance of a <see cref="TypeBrowserTypeViewModel"/>
        /// </summary>
        /// <param name="type">The type being browsed.</param>
        /// <param name="mediator">The mediator for communication.</param>
        /// <exception cref="ArgumentNullException"><paramref name="type"/> is null.</exception>
        public TypeBrowserTypeViewModel(Type type, IMediator mediator)
            : base(mediator)
        {
            ArgumentValidator.CheckForNullReference(type, "type");

            Type = type;
            SetTypeBrowserTypeCommand = new RelayCommand(ExecuteSetTypeBrowserTypeCommand);
        }

        /// <summary>
        /// Gets the type being browsed.
        /// </summary>
        public Type Type
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the name of the type.
        /// </summary>
        public string Name
        {
            // The name is built once on first read and cached; Type never changes after
            // construction, so the cached value cannot go stale.
            get { return m_name ?? (m_name = CreateTypeName()); }
        }

        string CreateTypeName()
        {
            var type = Type;
            // An open generic definition keeps its parameter names, while a constructed type shows
            // its actual arguments.
            bool specializeGenericArguments = !type.IsGenericTypeDefinition;
            return type.GetUserFriendlyName(specializeGenericArguments);
        }

        /// <summary>
        /// Gets the namespace of the type.
        /// </summary>
        public string Namespace
        {
            // Types in the global namespace have a null Namespace, so a display text takes its
            // place.
            get { return Type.Namespace ?? TextResources.GlobalNamespace; }
        }

        /// <summary>
        /// Gets or sets whether this type is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return m_isSelected; }
            set { SetProperty(ref m_isSelected, value, () => IsSelected); }
        }

        /// <summary>
        /// Gets the RelayCommand to set type browser type.
        /// </summary>
        public ICommand SetTypeBrowserTypeCommand
        {
            get;
            private set;
        }

        void ExecuteSetTypeBrowserTypeCommand(object param)
        {
            // The message carries this instance, so a receiver learns which node was chosen
            // without a command parameter; the parameter passed to the command is ignored.
            Mediator.NotifyColleagues<TypeBrowserTypeViewModel>("SetTypeBrowserType", this);
        }
    }
}
