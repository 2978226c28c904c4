using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Threading;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Connections.Utilities;
using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.Tests
{
    /// <summary>
    /// Builds and runs a project the way the editor and the runtime server join it: features are
    /// added to a project, sockets connected to plugs, the project travels as bytes, and the runtime
    /// prepares it, listens on its exit point, feeds its entry point and marks it running.
    /// </summary>
    internal static class ProjectRunner
    {
        private static readonly StreamingContext s_context = new StreamingContext(StreamingContextStates.Remoting);

        public static void Join(IFeature from, string socket, IFeature to, string plug)
        {
            ISocket s = from.GetSocket(socket);
            IPlug p = to.GetPlug(plug);
            if (s == null || p == null || !s.Connect(p))
                throw new InvalidOperationException(string.Format("cannot connect {0}.{1} -> {2}.{3}", from.Name, socket, to.Name, plug));
        }

        /// <summary>Joins the project's input to a plug of a contained feature.</summary>
        public static void FromEntry(IProject project, IFeature to, string plug)
        {
            IPlug p = to.GetPlug(plug);
            if (p == null || !project.Input.Connect(p))
                throw new InvalidOperationException("cannot connect entry to " + plug);
        }

        /// <summary>Joins a socket of a contained feature to the project's output.</summary>
        public static void ToExit(IFeature from, string socket, IProject project)
        {
            ISocket s = from.GetSocket(socket);
            if (s == null || !s.Connect(project.Output))
                throw new InvalidOperationException("cannot connect " + socket + " to exit");
        }

        /// <summary>
        /// Sends the project through bytes (unless <paramref name="travel"/> is false) and prepares
        /// the copy as the project controller does.
        /// </summary>
        public static TProject Load<TProject>(TProject project, bool travel = true) where TProject : IProject
        {
            TProject loaded = project;
            if (travel)
            {
                byte[] bytes = SerializationUtil.SerializeToBytes<IProject>(project, s_context);
                loaded = (TProject)SerializationUtil.DeserializeFromBytes<IProject>(bytes, s_context);
            }
            loaded.PrepareForExecution();
            loaded.Enabled = true;
            ThreadCoordinator.GetCoordinator().Start();
            return loaded;
        }

        /// <summary>Runs a data project once per input and returns everything its exit point sent.</summary>
        public static List<TOut> Run<TIn, TOut>(DataProject<TIn, TOut> project, params TIn[] inputs)
        {
            using (var session = new Session<TIn, TOut>(Load(project)))
            {
                foreach (TIn input in inputs)
                    session.Send(input);
                return session.Outputs;
            }
        }

        /// <summary>
        /// As <see cref="Run{TIn,TOut}(DataProject{TIn,TOut},TIn[])"/>, but the project runs where it
        /// was built, for state Mono cannot serialise (Regex).
        /// </summary>
        public static List<TOut> RunInPlace<TIn, TOut>(DataProject<TIn, TOut> project, params TIn[] inputs)
        {
            using (var session = new Session<TIn, TOut>(Load(project, false)))
            {
                foreach (TIn input in inputs)
                    session.Send(input);
                return session.Outputs;
            }
        }

        /// <summary>
        /// A loaded data project with a listener on its exit point; disposing stops it running.
        /// </summary>
        public sealed class Session<TIn, TOut> : IDisposable
        {
            private readonly DataProject<TIn, TOut> m_project;
            private readonly SocketDataHandler<TOut> m_handler;

            public Session(DataProject<TIn, TOut> loaded)
            {
                m_project = loaded;
                m_handler = new SocketDataHandler<TOut>(loaded.ExitPoint, d => { lock (Outputs) Outputs.Add(d); });
                // The controller marks the project running as it hands the entry data to a worker
                // thread, so the features see it running when the data arrives.
                loaded.IsRunning = true;
            }

            public List<TOut> Outputs { get; } = new List<TOut>();

            public DataProject<TIn, TOut> Project
            {
                get { return m_project; }
            }

            public void Send(TIn input)
            {
                ((IDataPlug<TIn>)m_project.EntryPoint).Receive(input);
            }

            /// <summary>Waits until the exit point has sent <paramref name="count"/> values.</summary>
            public TOut[] WaitFor(int count, int timeoutMs = 5000)
            {
                var watch = Stopwatch.StartNew();
                while (true)
                {
                    lock (Outputs)
                    {
                        if (Outputs.Count >= count || watch.ElapsedMilliseconds > timeoutMs)
                            return Outputs.ToArray();
                    }
                    Thread.Sleep(10);
                }
            }

            public void Dispose()
            {
                m_project.IsRunning = false;
                m_handler.Close();
            }
        }
    }
}
