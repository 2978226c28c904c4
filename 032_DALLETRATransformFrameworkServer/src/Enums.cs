namespace DALLETRA.TransformFramework.Server
{
    /// <summary>
    /// Sets which direction hierarchical name elements are kept in, root first or leaf first.
    /// </summary>
    public enum ElementOrder
    {
        RootToLeaf,
        LeafToRoot
    }



    /// <summary>
    /// Each change comes as a Changing/Changed pair, so subscribers can act before and after it;
    /// EnabledChanged and BusyChanged have no pre-change event.
    /// </summary>
    public enum FeatureEvent 
    { 
        NameChanging,
        NameChanged,
        ApiChanging,
        ApiChanged,
        ParentChanging,
        ParentChanged,
        ConnectorUserNameChanging,
        ConnectorUserNameChanged,
        EnabledChanged,
        BusyChanged
    }



    public enum ConnectorEvent
    {
        UserNameChanging,
        UserNameChanged
    }



    public enum ConfigurableGroupEvent
    {
        InwardFacingApiChanging,
        InwardFacingApiChanged
    }



    public enum SocketEvent
    {
        PlugConnected,
        PlugDisconnected,
        UseMultithreadingChanged
    }



    public enum FeatureGroupEvent
    {
        FeatureAdded,
        FeatureRemoved
    }



    public enum ConnectableEvent
    {
        SocketMoved,
        PlugMoved
    }



    public enum PasswordRequesterEvent
    {
        CorrectPasswordSupplied,
        IncorrectPasswordSupplied
    }



    public enum RefreshStrategy
    {
        Preserve,
        Reset
    }



    public enum InterruptibleEvent
    {
        Blocked,
        Released
    }



    /// <summary>
    /// Members are ordered from weakest outcome to strongest.
    /// </summary>
    public enum CanConnectResult
    {
        CannotConnect,
        CanConnectTransmissionNotGuaranteed,
        CanConnectTransmissionGuaranteed
    }
}
