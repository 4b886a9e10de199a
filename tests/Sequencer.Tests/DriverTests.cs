/*
 * Checks device discovery from the registry: with true, only serial-enumerated entries come back,
 * two of them for the device; with false, a non-serial HID entry is listed as well and is not
 * taken for the device.
 */
using System.Linq;
using allaTor;
using Xunit;

namespace DualHVSupply.Tests
{
    public class DriverTests
    {
        [Fact]
        public void FindDevicesReadsTheRegistryDeviceList()
        {
            ComDB.DeviceList serial = ComDB.FindDevices(true);
            Assert.Equal(new[] { "/dev/ttyUSB0 ER230-0042", "/dev/ttyUSB1 ER230-0043" },
                serial.Where(d => d.IseDAQDevice).Select(d => d.PortName + " " + d.eDAQWhat).OrderBy(s => s));
            Assert.All(serial, d => Assert.True(d.IsSerEnum));

            ComDB.FoundDevice other = ComDB.FindDevices(false).Single(d => !d.IsSerEnum);
            Assert.Equal("HidUsb", other.Service);
            Assert.False(other.IseDAQDevice);
        }
    }
}
