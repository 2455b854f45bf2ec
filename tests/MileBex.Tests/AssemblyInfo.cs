using Xunit;

// The tests run one at a time: those on the gateway stand-in must get its answer within the
// kernel's 500 ms response wait however loaded the machine is, and several classes initialize
// KernelModule, whose regions the CAL replacement keeps in static dictionaries.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
