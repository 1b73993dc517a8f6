using Xunit;

// The app's state (AFContainer, Global's database, the API token) is process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
