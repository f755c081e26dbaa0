using Xunit;

// The stand-in engine keeps process-wide state (licence, devices, dialog host), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
