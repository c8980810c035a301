using Xunit;

// The tests share one IoC container, one local store and the business logic's singletons, as the
// app does: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
