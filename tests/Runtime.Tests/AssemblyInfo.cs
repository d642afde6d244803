// Engine state is static, so the tests of this assembly run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
