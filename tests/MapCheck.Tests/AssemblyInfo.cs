using Xunit;

// The core keeps one shared RestClient, the server setting is process-wide and the device has one
// main thread, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
