using Xunit;

// The engine stand-in is static (one scene, one frame loop), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
