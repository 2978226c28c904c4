namespace DALLETRA.TransformFramework.Server
{
    /// <summary>
    /// Sets which direction hierarchical name elements are kept in, root first or leaf first.
    /// </summary>
    public enum ElementOrder
    {
        RootToLeaf,
        LeafToRoot,

        // Names the callers use for the values above.
        Normal = RootToLeaf,
        FirstToLast = RootToLeaf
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
        BusyChanged,

        // Names the callers use for the values above.
        Name = NameChanged,
        Renamed = NameChanged,
        DependencyChanged = NameChanged,
        TransformStateChanged = ApiChanged,
        FeatureUpdated = ApiChanged,
        ConnectionStateChanged = ApiChanged,
        StateChanging = ParentChanging,
        StateChanged = ParentChanged,
        ConnectorNameChanged = ConnectorUserNameChanged,
        ConnectionGraphicChanged = ConnectorUserNameChanged,
        SettingChanged = EnabledChanged,
        Busy = BusyChanged,
        IdleChanged = BusyChanged
    }



    public enum ConnectorEvent
    {
        UserNameChanging,
        UserNameChanged,
        DataReceived,

        // Names the callers use for the values above.
        DisplayNameChanging = UserNameChanging,
        DisplayNameChanged = UserNameChanged,
        Changed = UserNameChanged,
        HasChanged = UserNameChanged,
        Name = UserNameChanged,
        NameChanged = UserNameChanged,
        StateChanged = UserNameChanged
    }



    public enum ConfigurableGroupEvent
    {
        InwardFacingApiChanging,
        InwardFacingApiChanged,

        // Names the callers use for the values above.
        ApiChanging = InwardFacingApiChanging,
        ConnectorRemoved = InwardFacingApiChanging,
        ApiChanged = InwardFacingApiChanged,
        ConnectorAdded = InwardFacingApiChanged
    }



    public enum SocketEvent
    {
        PlugConnected,
        PlugDisconnected,
        UseMultithreadingChanged,

        // Names the callers use for the values above.
        Connected = PlugConnected,
        Disconnected = PlugDisconnected,
        Parameterised = UseMultithreadingChanged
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
        IncorrectPasswordSupplied,

        // Names the callers use for the values above.
        ProjectPasswordSupplied = CorrectPasswordSupplied,
        ProjectPasswordRequestCancelled = IncorrectPasswordSupplied
    }



    public enum RefreshStrategy
    {
        Preserve,
        Reset,

        // Names the callers use for the values above.
        ClearActiveWarningsAndErrors = Preserve,
        RebuildFromGraphOnly = Preserve,
        GraphAndGeometry = Reset
    }



    public enum InterruptibleEvent
    {
        Blocked,
        Released,

        // Names the callers use for the values above.
        Block = Blocked,
        SignalToAbort = Blocked,
        Release = Released,
        ClearAbort = Released
    }



    /// <summary>
    /// Members are ordered from weakest outcome to strongest.
    /// </summary>
    public enum CanConnectResult
    {
        CannotConnect,
        CanConnectTransmissionNotGuaranteed,
        CanConnectTransmissionGuaranteed,

        // Names the callers use for the values above.
        No = CannotConnect,
        False = CannotConnect,
        GuaranteedWithUpgrade = CanConnectTransmissionNotGuaranteed,
        NoGuaranteeExistsThatTransmissionSuccessful = CanConnectTransmissionNotGuaranteed,
        Yes = CanConnectTransmissionGuaranteed,
        True = CanConnectTransmissionGuaranteed,
        Candidate = CanConnectTransmissionGuaranteed,
        GuaranteeSuccessfulTransmission = CanConnectTransmissionGuaranteed
    }
}
