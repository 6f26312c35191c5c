using Xunit;

// The dialogs share static state (calculator, storage path, extensible storage schemas) and one UI thread.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
