using System.Collections.Generic;
using DALLETRA.Events;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.UndoRedo;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Features.LogicGates;
using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services;
using DALLETRA.ViewModel.UndoableActions;
using Xunit;

namespace DALLETRA.ViewModel.Tests
{
    public class UndoRedoTests
    {
        private readonly Mediator m_mediator = new Mediator();
        private readonly Settings m_settings = new Settings();
        private readonly ProjectUndoRedo m_undoRedo;
        private readonly ProjectUndoableActionAdder m_adder;
        private readonly Project m_project = new Project("P");

        public UndoRedoTests()
        {
            // The history limit is set through settings. The last test lowers it after
            // construction, so the limit in force when actions are recorded is what counts.
            m_settings.SetValue(UserSettingKeys.NumberOfUndoableActions, 30);
            m_undoRedo = new ProjectUndoRedo(new UndoManager(), new PasswordPromptNegationManager(new DecliningPasswordProvider()),
                new BatchManager(m_mediator), m_settings);
            m_adder = new ProjectUndoableActionAdder(m_undoRedo);
        }

        /// <summary>
        /// Adds a feature as the canvas does: inside a transaction, recording the addition.
        /// </summary>
        private Inverter AddFeature()
        {
            var feature = new Inverter();
            // The add and its record share one transaction, so a single Undo reverts the whole
            // addition.
            m_adder.PerformOperationWithinUndoableTransaction("Add", true, () =>
            {
                bool added = m_project.Add(feature);
                m_adder.TryAddUndoableAction<AddFeatureUndoableAction>(feature, m_project);
                return added;
            });
            return feature;
        }

        [Fact]
        public void AddedFeatureIsUndoneAndRedone()
        {
            var feature = AddFeature();

            m_undoRedo.Undo();
            Assert.DoesNotContain(feature, m_project.GetFeatures());

            m_undoRedo.Redo();
            Assert.Contains(feature, m_project.GetFeatures());
            // The redo consumed the only step, so nothing is left to redo.
            Assert.Empty(m_undoRedo.RedoStack);
        }

        [Fact]
        public void ChangesMadeByAnUndoAreNotRecorded()
        {
            var listener = new RemovalRecorder(m_adder, m_mediator);
            m_project.Subscribe(FeatureGroupEvent.FeatureRemoved, listener);
            AddFeature();

            m_undoRedo.Undo();

            // The undo removes the feature and fires the removal event exactly once. The
            // recorder's attempt must return false, or undoing would push a new step onto the
            // history.
            Assert.Equal(new[] { false }, listener.Results);
            Assert.Empty(m_undoRedo.UndoStack);
            Assert.False(m_undoRedo.UndoRedoInProgress);
        }

        [Fact]
        public void UndoHistoryKeepsOnlyTheNumberOfStepsSet()
        {
            m_settings.SetValue(UserSettingKeys.NumberOfUndoableActions, 2);
            var first = AddFeature();
            AddFeature();
            AddFeature();

            // Three additions with a limit of 2 keep only the last two steps.
            Assert.Equal(2, m_undoRedo.UndoStack.Count);
            // Asking for 5 undoes only the 2 kept steps. The first feature stays because its step
            // was dropped.
            m_undoRedo.Undo(5);
            Assert.Equal(new IFeature[] { first }, m_project.GetFeatures());
        }

        /// <summary>
        /// Records a removal for undo the way the canvas does when the model reports it.
        /// </summary>
        private sealed class RemovalRecorder : IKeyedEventSubscriber<FeatureGroupEvent>
        {
            private readonly ProjectUndoableActionAdder m_adder;
            private readonly Mediator m_mediator;
            public readonly List<bool> Results = new List<bool>();

            public RemovalRecorder(ProjectUndoableActionAdder adder, Mediator mediator)
            {
                m_adder = adder;
                m_mediator = mediator;
            }

            public void OnEvent(object sender, KeyedEventArgs<FeatureGroupEvent> args)
            {
                var feature = ((FeatureGroupEventArgs)args.InnerEventArgs).Feature;
                Results.Add(m_adder.TryAddUndoableAction<RemoveFeatureUndoableAction>(feature, (IFeatureGroup)sender, m_mediator));
            }
        }
    }
}
