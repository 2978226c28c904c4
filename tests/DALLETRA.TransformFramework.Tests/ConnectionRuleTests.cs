using System;
using System.IO;
using System.Linq;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Features;
using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.Server;
using Xunit;

namespace DALLETRA.TransformFramework.Tests
{
    public class ConnectionRuleTests
    {
        [Fact]
        public void CanConnectReportsWhetherTransmissionIsGuaranteed()
        {
            var intPlug = new DataPlug<int>("P", d => { });
            var signalPlug = new SignalPlug("S", () => { });

            // Each case depends on the type pair. An int socket feeding a string plug always
            // succeeds. String into int is allowed, but the conversion may fail. Stream into int
            // cannot connect. Any data socket may feed a signal plug, but a signal socket cannot
            // feed a data plug.
            Assert.Equal(CanConnectResult.CanConnectTransmissionGuaranteed, new DataSocket<int>("O").GetCanConnectResult(new DataPlug<string>("P", d => { })));
            Assert.Equal(CanConnectResult.CanConnectTransmissionNotGuaranteed, new DataSocket<string>("O").GetCanConnectResult(intPlug));
            Assert.Equal(CanConnectResult.CannotConnect, new DataSocket<Stream>("O").GetCanConnectResult(intPlug));
            Assert.Equal(CanConnectResult.CanConnectTransmissionGuaranteed, new DataSocket<Stream>("O").GetCanConnectResult(signalPlug));
            Assert.Equal(CanConnectResult.CannotConnect, new SignalSocket("O").GetCanConnectResult(intPlug));
        }

        [Fact]
        public void FeaturesInDifferentGroupsCannotBeConnectedDirectly()
        {
            var project = new Project("P");
            var group = new ConcreteConfigurableFeatureGroup("G");
            var outside = new Doubler("A");
            var inside = new Doubler("B");
            project.Add(outside);
            project.Add(group);
            group.Add(inside);

            // A connection across a group boundary is refused. The refusal leaves the socket with
            // no plugs, not half connected.
            Assert.False(outside.GetSocket("O").Connect(inside.GetPlug("I")));
            Assert.Empty(outside.GetSocket("O").GetPlugs());
        }

        [Fact]
        public void APipeConvertsItsDataToThePlugTypeAndReportsFailedConversions()
        {
            int received = 0;
            var pipe = Pipe<string>.Create(new DataPlug<int>("P", d => received = d));

            // "12" converts to 12 and is delivered.
            Assert.True(pipe.Transmit("12"));
            Assert.Equal(12, received);
            // A failed conversion returns false and never calls the plug, so received keeps the
            // earlier 12.
            Assert.False(pipe.Transmit("twelve"));
            Assert.Equal(12, received);
        }

        [Fact]
        public void ComponentsAreNamedAndFoundByTheirPlaceInTheHierarchy()
        {
            var project = ProjectTests.BuildDoublingProject();
            var group = (IConfigurableFeatureGroup)project.GetFeature("G");
            var socket = ((IFeatureGroup)group).GetFeature("D").GetSocket("O");

            Assert.Equal(new[] { "P", "G", "D", "O" }, socket.GetHierarchicalName().ToArray());
            // Find matches both the path and the requested type.
            Assert.Same(socket, project.Find<ISocket>(new[] { "P", "G", "D", "O" }));
            // The same path asked for as an IPlug gives null, because the type must match too.
            Assert.Null(project.Find<IPlug>(new[] { "P", "G", "D", "O" }));
            // The path starts at the project's own name, so a wrong first element finds nothing.
            Assert.Null(project.Find<ISocket>(new[] { "Q", "G", "D", "O" }));
        }

        [Fact]
        public void AGatewayConnectorMapsToItsInnerPartnerWhileIncluded()
        {
            var group = new ConcreteConfigurableFeatureGroup("G");
            // Adding a gateway plug also creates exactly one inner socket as its partner, which
            // Single relies on.
            Assert.True(group.AddGatewayPlug<int>("In"));
            var gateway = group.GetPlug("In");
            var inner = group.InnerSockets.Single();

            Assert.Same(inner, group.GetUnderlyingConnector(gateway));
            Assert.Same(gateway, group.GetProxyConnector(inner));

            // Once excluded, the gateway no longer maps in either direction.
            Assert.True(group.Exclude(new IConnector[] { gateway }));
            Assert.Null(group.GetUnderlyingConnector(gateway));
            Assert.Null(group.GetProxyConnector(inner));
        }
    }
}
