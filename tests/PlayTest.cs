using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test starts a new play. The frame loop is shared, so the tests run one at a time.
    /// </summary>
    public abstract class PlayTest
    {
        protected PlayTest()
        {
            Host.Reset();
        }

        protected static void Near(Vector3 expected, Vector3 actual) =>
            Assert.True(Vector3.Distance(expected, actual) < 1e-4f, $"expected {expected}, got {actual}");
    }
}
