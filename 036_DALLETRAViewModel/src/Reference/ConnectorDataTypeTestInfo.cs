/*
 * Holds a connector data type with an eligibility flag that starts true and that other code may
 * later clear.
 */
using System;

namespace DALLETRA.ViewModel.Reference
{
    internal sealed class ConnectorDataTypeTestInfo
    {
        public ConnectorDataTypeTestInfo(Type connectorDataType)
        {
            ConnectorDataType = connectorDataType;
            IsEligibleDataType = true;
        }

        public Type ConnectorDataType { get; private set; }
        public bool IsEligibleDataType { get; set; }
    }
}
