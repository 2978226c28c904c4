using Xunit;

// The engine keeps per-domain state (thread coordinator, interrupt managers, host sessions), so
// the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
