namespace DALLETRA.ViewModel
{
    using System;
    using System.Windows.Input;
    using DALLETRA.MvvmCore;
    using DALLETRA.TransformFramework.Connections;

    /// <summary>Represents an item in the associations view that encapsulates a connection.</summary>
    /// <remarks>
    /// This type is immutable.
    /// </remarks>
    public sealed class FeatureChainConnectionViewModel
    {
        internal FeatureChainConnectionViewModel(Action<object[]> action, Connection connection)
        {
            SetImageName(connection);
            SetCommands(action, connection);
        }

        private void SetCommands(Action<object[]> action, Connection connection)
        {
            // The connection is captured, so the command always passes a one-element array holding
            // the connection given at construction and ignores its own parameter.
            SelectCommand = new RelayCommand((o) => action(new Connection[] { connection }));
        }

        private void SetImageName(Connection connection)
        {
            // Green marks guaranteed transmission; anything else shows amber.
            ImageName = connection.TransmissionGuaranteed ? "GreenRightArrow" : "AmberRightArrow";
        }

        /// <summary>Gets the image name.</summary>
        public string ImageName { get; private set; }

        /// <summary>Gets the select command.</summary>
        public ICommand SelectCommand { get; private set; }
    }
}
