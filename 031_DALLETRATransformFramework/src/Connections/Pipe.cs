using System;
using System.Reflection;

using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Connections
{
    /// <summary>
    /// Allows for simple <see cref="IPipe"/> instantiation by way of its <see cref="Create"/> method.
    /// </summary>
    public static class Pipe
    {
        /// <summary>
        /// Instantiates a type derived from <see cref="IPipe"/> supporting the specified type of data.
        /// </summary>
        /// <param name="inputDataType">The type of data to be supported by the pipe.</param>
        /// <param name="plug">The plug on which a pipe is required.</param>
        /// <param name="transmitMethod">The method available to transmit data down the returned pipe.</param>
        /// <returns>An instance of a generic pipe implementation, supporting type <paramref name="inputDataType"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="inputDataType"/> is <see langword="null"/>.</exception>
        public static object Create(Type inputDataType, IPlug plug, out MethodInfo transmitMethod)
        {
            Type pipeType = typeof(Pipe<>);

            // parameterise the generic type definition with inputDataType ...
            Type parameterisedPipeType = pipeType.MakeGenericType(inputDataType);

            // identify and invoke the Create method ...

            var createMethod = parameterisedPipeType.GetMethod("Create", BindingFlags.Static | BindingFlags.Public);

            // The generic Create takes the plug as its only argument; a null result leaves
            // transmitMethod null too.
            object pipe = createMethod.Invoke(null, new object[] { plug });

            // retrieve the Transmit method ...

            transmitMethod = (pipe == null ? null : pipe.GetType().GetMethod("Transmit"));

            return pipe;
        }
    }
}
