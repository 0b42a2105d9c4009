using Xunit;

// the parts keep their application folder and settings in static fields: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]
