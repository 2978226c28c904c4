/*
 * Declares group shapes: an input/output group exposes one input socket and one output plug, and a
 * project adds callbacks, passwords, interrupts, and entry and exit points.
 */
using System.Xml.Serialization;
using DALLETRA.Events;
using DALLETRA.Filters;

namespace DALLETRA.TransformFramework.Server
{
    public interface IInputOutputGroup : IFeatureGroup
    {
        ISocket Input { get; }
        IPlug Output { get; }
    }



    public interface IProject : 
        IInputOutputGroup, 
        ICallbackFacilitator, 
        IPasswordCoordinator, 
        IPasswordRequester, 
		IInterruptFacilitator
    {
        IPlug EntryPoint { get; }
        ISocket ExitPoint { get; }
    }
}
