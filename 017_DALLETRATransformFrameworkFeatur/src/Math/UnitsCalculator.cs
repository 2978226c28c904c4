using System;
using DALLETRA.Common;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Events;
using DALLETRA.Units;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Math
{
    /// <summary>
    ///   Abstract class for calculating units.
    /// </summary>
    [FeatureCategory(typeof(TextResources), "Category_Math")]
    [FeatureConnectorDescription("A", typeof(TextResources), "FCD_UnitsCalculator_A")]
    [FeatureConnectorDescription("B", typeof(TextResources), "FCD_UnitsCalculator_B")]
    [FeatureConnectorDescription("Calculate", typeof(TextResources), "FCD_UnitsCalculator_Calculate")]
    [FeatureConnectorDescription("Result", typeof(TextResources), "FCD_UnitsCalculator_Result")]
    [Serializable]
    public abstract class UnitsCalculator : ConnectorHost
    {
        /// <summary>
        ///   Factory method to create an instance of the A plug
        /// </summary>
        /// <param name="name">
        ///   Determines the name of the plug created.
        /// </param>
        /// <returns>
        ///   The plug created.
        /// </returns>
        protected abstract IPlug GetAPlug(string name);

        /// <summary>
        ///   Factory method to create an instance of the B plug
        /// </summary>
        /// <param name="name">
        ///   Determines the name of the plug created.
        /// </param>
        /// <returns>
        ///   The plug created.
        /// </returns>
        protected abstract IPlug GetBPlug(string name);

        /// <summary>
        ///   Factory method to create an instance of the result socket
        /// </summary>
        /// <param name="name">
        ///   Determines the name of the plug created.
        /// </param>
        /// <returns>
        ///   The socket created.
        /// </returns>
        protected abstract ISocket GetResultSocket(string name);

        /// <summary>
        ///   Called on the Calculate plug
        /// </summary>
        protected abstract void Calculate();

        #region Connectors

        /// <summary>
        ///   Gets the result socket.
        /// </summary>
        protected ISocket ResultSocket
        {
            get
            {
                if (m_resultSocket == null)
                {
                    // Looked up lazily because the cached socket is not serialized and is null
                    // after deserialization.
                    m_resultSocket = GetSocketByName("Result");
                }
                return m_resultSocket;
            }
        }

        #endregion

        #region Construction

        ///<summary>
        ///  Initializes a new instance.
        ///</summary>
        protected UnitsCalculator()
            : base()
        {
        }

        /// <summary>
        ///   Initializes a new instance.
        /// </summary>
        /// <param name="name">
        ///   The name of this instance.
        /// </param>
        protected UnitsCalculator(string name)
            : base(name)
        {
        }

        #endregion

        #region Plug Hookup

        /// <summary>
        ///   Adds the standard plug.
        /// </summary>
        protected override void AddDefaultPlugs()
        {
            // Base plugs are registered first, then A, B and Calculate, in that order.
            base.AddDefaultPlugs();

            // Derived classes choose the plug payload type through these factory methods.
            this.AddPlug(GetAPlug("A"));
            this.AddPlug(GetBPlug("B"));
            this.AddPlug("Calculate", new GenericEventHandler(Calculate));
        }

        /// <summary>
        ///   Add the result socket.
        /// </summary>
        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();
            // The socket is always named Result, matching the lazy lookup in ResultSocket.
            this.AddSocket(GetResultSocket("Result"));
        }

        #endregion

        /// <summary>
        ///   Performs a default check of the two operands.
        /// </summary>
        /// <param name="a">
        ///   Operand 1
        /// </param>
        /// <param name="b">
        ///   Operand 2
        /// </param>
        protected void CheckBothOperandsSet(object a, object b)
        {
            // Either missing operand aborts the calculation through Throw; the result socket is
            // not triggered.
            if (a == null || b == null)
            {
                this.Throw(TextResources.ErrMsg_BothOperandsMustBeSet, true);
            }
        }

        /// <summary>
        /// Not serialized; refilled by name on first access after deserialization.
        /// </summary>
        [NonSerialized]
        private ISocket m_resultSocket;
    }
}
