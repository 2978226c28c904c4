// The feature library names new features from a shared, unlocked cache, so tests that create
// features run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
