using Xunit;

// The engine is one shared instance (BRITETIXEngine.Instance()); test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
