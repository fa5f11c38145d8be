using Xunit;

// The server, its settings and its database live in one common data folder of this machine,
// so the tests that start it must not run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
