using Xunit;

// WinForms controls under Mono share one UI state; test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
