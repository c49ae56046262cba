using Xunit;

// The engine stand-in keeps its objects and the game keeps its singletons in statics, so tests
// run one at a time, each starting from EngineHost.Reset().
[assembly: CollectionBehavior(DisableTestParallelization = true)]
