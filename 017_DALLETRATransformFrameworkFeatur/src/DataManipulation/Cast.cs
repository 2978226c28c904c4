using System;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.DataManipulation
{
    /// <summary>
    /// Performs a cast of the received instance to a specified type when executed.
    /// </summary>
    /// <typeparam name="TIn">
    /// <para type="description">The type of the incoming data instance.</para>
    /// </typeparam>
    /// <typeparam name="TOut">
    /// <para type="description">The output type to cast to.</para>
    /// </typeparam>
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_Cast",
        DescriptionKey = "Description_Cast")]
    [GenericParameter("TIn", typeof(TextResources), "GPD_Cast_TIn")]
    [GenericParameter("TOut", typeof(TextResources), "GPD_Cast_TOut")]
    [FeatureConnectorDescription("In", typeof(TextResources), "FCD_Cast_In")]
    [FeatureConnectorDescription("Out", typeof(TextResources), "FCD_Cast_Out")]
    [FeatureConnectorDescription("Failed", typeof(TextResources), "FCD_Cast_Failed")]
    [FeatureCategory(typeof(TextResources), "Category_DataManipulation")]
    public class Cast<TIn, TOut> : ConnectorHost
    {
        /// <summary>
        /// The default <see cref="TOut"/> value to return if the cast fails.
        /// </summary>
        private static readonly TOut s_defaultOut = default(TOut);
        /// <summary>
        /// The <see cref="ISocket"/> instance to trigger the <see cref="Socket{T}"/>
        /// Out while outputting a value of type <see cref="TOut"/>.
        /// </summary>
        [NonSerialized]
        private ISocket m_outSocket;
        /// <summary>
        /// The <see cref="ISocket"/> instance to trigger the <see cref="Socket{T}"/>
        /// Failed while outputting a value of type <see cref="TIn"/>.
        /// </summary>
        [NonSerialized]
        private ISocket m_failedSocket;

        /// <summary>
        /// Initialises a new unnamed instance of the <see cref="Cast{TIn, TOut}"/>
        /// class.
        /// </summary>
        public Cast() { }

        /// <summary>
        /// Initialises a new instance of the <see cref="Cast{TIn, TOut}"/>
        /// class.
        /// </summary>
        /// <param name="name">
        /// A <see cref="String"/> representing the new instance's name.
        /// </param>
        public Cast(String name) : base(name) { }

        /// <summary>
        /// <para>
        /// Adds plugs to the <see cref="Cast{TIn, TOut}"/>.
        /// </para>
        /// <para>
        /// An asynchronous event in <see cref="Transform"/> will raise
        /// <see cref="E:AddDefaultPlugs" />.
        /// </para>
        /// </summary>
        protected override void AddDefaultPlugs()
        {
            // The base plugs are registered first so this class only adds its own "In" plug on top
            // of them.
            base.AddDefaultPlugs();
            AddPlug<TIn>("In", PerformCast);
        }

        /// <summary>
        /// <para>
        /// Initialises the <see cref="Transform" />'s default sockets.
        /// </para>
        /// <para>
        /// An asynchronous event in <see cref="Transform" /> will raise
        /// <see cref="M:AddDefaultSockets" />.
        /// </para>
        /// </summary>
        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();
            AddSocket<TOut>("Out");
            AddSocket<TIn>("Failed");
        }

        /// <summary>
        /// Returns the backing field for the <see cref="ISocket"/> instance
        /// used to trigger the Out <see cref="Socket{T}"/> if one has been
        /// created, or initialises the field if it is null and returns it
        /// </summary>
        protected ISocket OutSocket
        {
            get { return m_outSocket ?? (m_outSocket = GetSocketByName("Out")); }
        }

        /// <summary>
        /// Returns the backing field for the <see cref="ISocket"/> instance
        /// used to trigger the Failed <see cref="Socket{T}"/> if one has been
        /// created, or initialises the field if it is null and returns it
        /// </summary>
        protected ISocket FailedSocket
        {
            get { return m_failedSocket ?? (m_failedSocket = GetSocketByName("Failed")); }
        }

        /// <summary>
        /// Performs the cast and signals a success (<see cref="OutSocket"/>) or
        /// failed cast (<see cref="FailedSocket"/>).
        /// </summary>
        /// <param name="data">
        /// <para type="description">The data instance to cast.</para>
        /// <para type="description">
        /// If <paramref name="data"/> is null, it will take the default value of
        /// <see cref="TIn"/>.
        /// </para>
        /// </param>
        protected virtual void PerformCast(TIn data)
        {
            Boolean success;
            TOut castData;

            // Casting through dynamic applies the runtime type's conversions, including
            // user-defined operators, which a direct generic cast from TIn to TOut cannot reach at
            // compile time.
            try
            {
                // Try and cast the value
                castData = (TOut) (dynamic) data;
                // Success is recorded separately from castData because a successful cast can
                // legitimately produce the same value as the default.
                success = true;
            }
            catch (InvalidCastException)
            {
                // If it fails, assume the default value of TOut
                castData = s_defaultOut;
                // The default is assigned only to satisfy definite assignment; on failure the
                // original input, not castData, is what leaves through Failed.
                success = false;
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
            {
                // For dynamic types
                castData = s_defaultOut;
                // The runtime binder throws this instead of InvalidCastException when no
                // conversion exists between the runtime types, for example a string to an Int32.
                success = false;
            }

            // The sockets are triggered outside the try block so that an exception raised by a
            // downstream consumer of Out is never mistaken for a failed cast.
            if (success)
            {
                TriggerSocket<TOut>(OutSocket, castData);
            }
            else
            {
                // Failed carries the untouched TIn input so a connected feature can retry or
                // report it in its original form.
                TriggerSocket<TIn>(FailedSocket, data);
            }
        }
    }
}
