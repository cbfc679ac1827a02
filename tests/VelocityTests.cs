using System.Collections.Generic;
using System.Linq;
using Unity.Cinemachine;
using UnityEngine;
using Velocity.Code.Util;
using Xunit;

namespace Tests
{
    public class VelocityTests : PlayTest
    {
        [Fact]
        public void CameraSelectorWritesPrioritiesOncePerIndexChange()
        {
            var cameras = new List<CinemachineCamera> { Host.Create<CinemachineCamera>("A"), Host.Create<CinemachineCamera>("B") };
            var selector = Host.Create<CinemachineCameraSelector>("Selector", ("Cameras", cameras));
            Host.Frame(0.1f);
            Assert.Equal(new[] { 1, 0 }, cameras.Select(c => c.Priority));

            cameras[1].Priority = 5;
            Host.Frame(0.1f);
            Assert.Equal(5, cameras[1].Priority);

            selector.SetCameraIndex(7);
            Host.Frame(0.1f);
            Assert.Equal(new[] { 0, 1 }, cameras.Select(c => c.Priority));
            selector.SetCameraIndex(-2);
            Host.Frame(0.1f);
            Assert.Equal(new[] { 1, 0 }, cameras.Select(c => c.Priority));
        }
    }
}
