using Xunit;

// Tests share static state (SuiteProps.Configuration.DataPath, DatabaseManager.Database), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
