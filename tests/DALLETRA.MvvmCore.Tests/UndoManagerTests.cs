using System.Collections.Generic;
using System.Linq;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.MvvmCore.UndoRedo;
using Xunit;

namespace DALLETRA.MvvmCore.Tests
{
    public class UndoManagerTests
    {
        private sealed class LoggingAction : UndoableActionBase
        {
            private readonly List<string> m_log;
            public LoggingAction(string name, List<string> log) : base(name) { m_log = log; }
            public override void Undo() { m_log.Add("undo " + Name); }
            public override void Redo() { m_log.Add("redo " + Name); }
        }

        [Fact]
        public void UndoAndRedoMoveStepsBetweenStacks()
        {
            var log = new List<string>();
            var manager = new UndoManager();
            int changes = 0;
            // Counts changes of NextUndoAction: Add a, Add b, Undo and Redo make 4.
            manager.NextUndoActionChanged += (s, e) => changes++;
            var a = new LoggingAction("a", log);
            var b = new LoggingAction("b", log);
            manager.Add(a);
            manager.Add(b);

            manager.Undo();
            Assert.Same(a, manager.NextUndoAction);
            // The most recently undone action is on top of the redo stack.
            Assert.Same(b, manager.RedoStack.First());
            manager.Redo();
            Assert.Same(b, manager.NextUndoAction);
            Assert.Equal(new[] { "undo b", "redo b" }, log);
            Assert.Equal(4, changes);

            manager.Undo();
            // Adding after an undo clears the redo stack and marks what it held as discarded.
            manager.Add(new LoggingAction("c", log));
            Assert.Empty(manager.RedoStack);
            Assert.True(b.Discarded);
        }

        [Fact]
        public void CommittedTransactionIsOneStepUndoneNewestFirst()
        {
            var log = new List<string>();
            var manager = new UndoManager();
            manager.StartTransaction("move");
            manager.Add(new LoggingAction("a", log));
            manager.StartTransaction("inner");
            manager.Add(new LoggingAction("b", log));
            manager.CommitTransaction(true);
            // While the outer transaction is open, committing the inner one puts nothing on the
            // undo stack.
            Assert.Null(manager.NextUndoAction);
            manager.CommitTransaction(true);

            Assert.Equal("move", manager.NextUndoAction.Name);
            Assert.Single(manager.UndoStack);
            // The outer transaction is one action holding "a" and the inner transaction.
            Assert.Equal(new[] { "a", "inner" }, ((IEnumerable<IUndoableAction>)manager.NextUndoAction).Select(x => x.Name));
            manager.Undo();
            // Undo runs newest first, so b inside the inner transaction is undone before a.
            Assert.Equal(new[] { "undo b", "undo a" }, log);
        }

        [Fact]
        public void AbortAndNonUndoableCommitRecordNothingAndUndoNothing()
        {
            var log = new List<string>();
            var manager = new UndoManager();
            var a = new LoggingAction("a", log);
            manager.StartTransaction("t");
            manager.Add(a);
            // Aborting discards a without calling Undo, which is why the log stays empty.
            manager.AbortTransaction();
            manager.StartTransaction("t");
            manager.Add(new LoggingAction("b", log));
            // Passing false commits without recording an undo step.
            manager.CommitTransaction(false);

            Assert.Empty(log);
            Assert.True(a.Discarded);
            Assert.Empty(manager.UndoStack);
        }
    }
}
