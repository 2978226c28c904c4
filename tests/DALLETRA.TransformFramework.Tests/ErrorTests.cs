using System;
using System.Threading;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.Server;
using Xunit;

namespace DALLETRA.TransformFramework.Tests
{
    public class ErrorTests
    {
        [Fact]
        public void AFeaturesErrorReachesItsErrorSocketAndTheThreadCoordinator()
        {
            var project = new Project("P");
            var failer = new Failer("F");
            project.Add(failer);
            Assert.True(project.Input.Connect(failer.GetPlug("I")));

            // Both are filled on the worker thread and read only after the wait succeeds.
            IError socketError = null;
            ErrorEventArgs thrown = null;
            var done = new ManualResetEvent(false);
            var coordinator = ThreadCoordinator.GetCoordinator();
            // Setting the event here is what ends the wait below.
            EventHandler<ErrorEventArgs> onError = (s, e) => { thrown = e; done.Set(); };
            coordinator.ErrorThrown += onError;
            try
            {
                using (new SocketDataHandler<IError>(failer.GetSocket("Error"), e => socketError = e))
                {
                    coordinator.Start();
                    coordinator.StartNewThread(o => ((ISignalPlug)project.EntryPoint).Receive(), null);
                    // The 5 second limit keeps a lost error from hanging the test.
                    Assert.True(done.WaitOne(5000));
                }
            }
            finally
            {
                // The handler is removed and the coordinator stopped even if the wait times out.
                coordinator.ErrorThrown -= onError;
                coordinator.Stop();
            }

            // The error names its source by the failing feature's hierarchical name. The same
            // object reaches the coordinator.
            Assert.Equal(new[] { "P", "F" }, socketError.SourceName);
            Assert.Equal("it failed", socketError.Description);
            Assert.Same(socketError, thrown.Exception);
        }
    }
}
