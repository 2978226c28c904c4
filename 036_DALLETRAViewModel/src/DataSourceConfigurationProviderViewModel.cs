/*
 * Presents one data access configuration provider template as a selectable list item, with a
 * display name and description that fall back to defaults when the template leaves them empty. A
 * double click on the item runs the proceed command supplied by its owner, so selecting and
 * confirming happen in one gesture.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Cinch;
using DALLETRA.DataAccess;
using DALLETRA.Resources;

namespace DALLETRA.ViewModel
{
	public sealed class DataSourceConfigurationProviderViewModel
	{
		private ICommand m_proceedCommand;

		internal DataSourceConfigurationProviderViewModel(IConfigurationProviderTemplate template, ICommand proceedCommand)
		{
			Template = template;

			m_proceedCommand = proceedCommand;

			Type providerType = template.ProviderType;
			// A null or empty template name falls back to the provider type's short class name.
			Name = (String.IsNullOrEmpty(template.Name)) ? providerType.Name : template.Name;
			Description = (String.IsNullOrEmpty(template.Description)) ? TextResources.DefaultDataAccessConfigurationProviderDescription : template.Description;

            SelectAndCloseOnDoubleClickCommand = new SimpleCommand<object, EventToCommandArgs>(SelectAndCloseOnDoubleClickCommandExecuted);
		} // ctor

		public IConfigurationProviderTemplate Template
		{
			get;
			private set;
		} // prop Template

		public String Name
		{
			get;
			private set;
		} // prop Name

		public String Description
		{
			get;
			private set;
		} // prop Description

        public ICommand SelectAndCloseOnDoubleClickCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Only a click whose ClickCount is 2 runs the proceed command; single clicks do nothing
        /// here.
        /// </summary>
        private void SelectAndCloseOnDoubleClickCommandExecuted(EventToCommandArgs args)
        {
            MouseButtonEventArgs buttonEventArgs = args.EventArgs as MouseButtonEventArgs;
            if (buttonEventArgs.ClickCount == 2)
            {
                m_proceedCommand.Execute(null);
            }
        }
    } // class DataSourceConfigurationProviderViewModel
}
