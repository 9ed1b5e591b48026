// The programs' windows and their settings file (beside the test host) are shared: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
