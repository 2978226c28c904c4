/*
 * Holds one connector factory for the process, created when the class is first used.
 */
using DALLETRA.Common;
using DALLETRA.TransformFramework.Connections;


namespace DALLETRA.TransformFramework
{
    public static class FactoryProvider
    {

        private static ConnectorFactory m_connectorFactory;


        static FactoryProvider()
        {
            // Asks ObjectFactory for one named ConnectorFactory and falls back to
            // DefaultConnectorFactory when that returns null.
            m_connectorFactory = ObjectFactory.Create<ConnectorFactory>("ConnectorFactory", false)
                                 ?? new DefaultConnectorFactory();
        }


        public static ConnectorFactory GetConnectorFactory()
        {
            return m_connectorFactory;
        }

    }

}
