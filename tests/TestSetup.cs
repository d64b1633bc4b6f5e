using Xunit;

// The engine stand-in is one global scene, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
