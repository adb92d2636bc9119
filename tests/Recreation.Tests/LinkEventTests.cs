/*
 * Checks that device events written into the shared configuration file reach the callbacks
 * registered on the HilinkSDK singleton, once the link service has been started with
 * PcHilinkSvcStart. Each test writes its event line, starts the service, registers a handler that
 * feeds a BlockingCollection, and then waits on that collection with a timeout.
 */
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.SDK;
using System;
using System.Collections.Concurrent;
using System.IO;
using Xunit;

namespace Recreation.Tests
{
    /// <summary>
    /// Device events pushed by the link-service stand-in (stubs/native/hilinksvc.c) to the callbacks
    /// the app registers through HilinkSDK (in the collection of the other tests that write the
    /// stand-ins' configuration).
    /// </summary>
    [Collection("Database")]
    public class LinkEventTests
    {
        /// <summary>
        /// Every test replaces this file's whole content, so tests that use it must not run at the
        /// same time; the shared xUnit collection keeps them serial.
        /// </summary>
        private static readonly string ConfigFile = TestEnvironment.StandInConfig;

        [Fact]
        public void ADiskChangeOfTheDeviceReachesTheRegisteredActionOnce()
        {
            File.WriteAllLines(ConfigFile, new[] { "event.1=diskChange {\"devId\":\"dev-e1\",\"services\":[{\"sid\":\"diskChange\",\"data\":{\"ErrorCode\":0,\"DiskChangeInfo\":[{\"Slot\":1,\"EventType\":2}]}}]}" });
            Assert.Equal(0, DllHilinkSvcImportCore.PcHilinkSvcStart());
            BlockingCollection<string> events = new BlockingCollection<string>();

            // As MainWindowViewModel.RegisterHdcChangeInfo registers HDCExceptionHandler.CheckDiskChange.
            Assert.Equal(0, HilinkSDK.Instance.RegisterHdcEvtCallback("deviceDataChanged", "diskChange", (devId, data) => events.Add(devId + " " + data.ToObject<DiskStatusModel>().DiskChangeInfo[0].EventType)));

            Assert.True(events.TryTake(out string received, 5000));
            Assert.Equal("dev-e1 2", received);
            // A second take that times out after 500 ms shows the event was delivered once and not
            // repeated.
            Assert.False(events.TryTake(out received, 500));
        }

        [Fact]
        public void ADeviceGoingOfflineReachesTheRemoveEventOfTheStatusCallback()
        {
            File.WriteAllLines(ConfigFile, new[] { "event.1=deviceStatus {\"devId\":\"dev-e2\",\"status\":\"offline\"}" });
            Assert.Equal(0, DllHilinkSvcImportCore.PcHilinkSvcStart());
            BlockingCollection<BodyModel> events = new BlockingCollection<BodyModel>();
            // The handler is a settable property on the singleton, so it is set back to null at
            // the end to keep it from receiving later tests' events.
            HilinkSDK.Instance.HDCRemoveEventChanged = events.Add;

            // As LoadWindowViewModel.RegisterEventFun registers the device status push.
            Assert.Equal(0, HilinkSDK.Instance.RegisterHdcEvtDeviceStatusCallback("deviceStatus", "deviceStatus"));

            Assert.True(events.TryTake(out BodyModel received, 5000));
            // The tuple compares the service id, device id and status of the pushed body in one
            // assertion.
            Assert.Equal(("deviceStatus", "dev-e2", "offline"), (received.Sid, received.DevId, received.Status));
            HilinkSDK.Instance.HDCRemoveEventChanged = null;
        }
    }
}
