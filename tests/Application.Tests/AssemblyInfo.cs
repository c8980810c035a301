using Xunit;

// The tests share one IoC container, one local store and the app's singletons, as the phone does:
// they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
