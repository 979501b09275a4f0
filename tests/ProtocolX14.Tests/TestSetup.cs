using Xunit;

// Every test drives the one engine stand-in, whose world is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
