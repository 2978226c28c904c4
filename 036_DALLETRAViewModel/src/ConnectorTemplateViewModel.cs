namespace DALLETRA.ViewModel
{
    using System;
    using System.Linq.Expressions;

    using DALLETRA.MvvmCore;
    using DALLETRA.TransformFramework.Server;

    /// <summary>
    /// The <see cref="ConnectorTemplateViewModel"/> type.
    /// </summary>
    internal sealed class ConnectorTemplateViewModel : ViewModelBase
    {
        private bool m_isSelected;

        /// <summary>
        /// Receives the target group and the caller's callback; this class never invokes the
        /// callback itself.
        /// </summary>
        private Action<IConfigurableFeatureGroup, Action<Func<bool>>> m_addConnectorAction;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectorTemplateViewModel"/> class. 
        /// </summary>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <param name="description">
        /// The description.
        /// </param>
        /// <param name="imageName">
        /// The image name.
        /// </param>
        /// <param name="addConnectorAction">
        /// The add Connector Action.
        /// </param>
        public ConnectorTemplateViewModel(string name, string description, string imageName, Action<IConfigurableFeatureGroup, Action<Func<bool>>> addConnectorAction)
        {
            Name = name;
            Description = description;
            ImageName = imageName;
            
            // Not checked for null, yet Create calls it directly, so it must be supplied.
            m_addConnectorAction = addConnectorAction;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Gets the image name.
        /// </summary>
        public string ImageName { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether is selected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return m_isSelected;
            }

            set
            {
                SetProperty(ref m_isSelected, value, () => IsSelected);                
            }
        }

        /// <summary>
        /// Creates the specified group.
        /// </summary>
        /// <param name="group">
        /// The group.
        /// </param>
        /// <param name="callback">
        /// The callback.
        /// </param>
        public void Create(IConfigurableFeatureGroup group, Action<Func<bool>> callback)
        {
            // Both arguments are passed through unchanged; what gets created depends only on the
            // action given at construction.
            m_addConnectorAction(group, callback);
        }
    }
}
