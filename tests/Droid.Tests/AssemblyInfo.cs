// One phone a test process: the tests share the app the launcher started.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
