using System;
using System.Net;
using ExtensionMethods;
using Xunit;

namespace LSMPAK.Tests
{
    // EditDeviceInfomationDlg.buttonSave_Click uses these helpers after its pattern checks. It refuses an
    // address equal to its broadcast address, and a gateway whose network differs from the address's network
    // unless the gateway's network is 0.0.0.0 (no gateway).
    public class NetworkAddressTests
    {
        [Fact]
        public void AnAddressBelowItsBroadcastIsAcceptedAndNoGatewayHasNetworkZero()
        {
            IPAddress ip = IPAddress.Loopback;
            IPAddress mask = IPAddress.Parse("255.0.0.0");

            Assert.Equal(new byte[] { 127, 0, 0, 0 }, ip.GetNetworkAddress(mask).GetAddressBytes());
            Assert.Equal(new byte[] { 127, 255, 255, 255 }, ip.GetBroadcastAddress(mask).GetAddressBytes());
            Assert.False(ip.Equals(ip.GetBroadcastAddress(mask)));
            // 0.0.0.0 as gateway gives network 0.0.0.0, which the dialog lets pass.

            Assert.Equal(IPAddress.Any, IPAddress.Any.GetNetworkAddress(mask));
        }

        [Fact]
        public void AHostMaskMakesTheAddressItsOwnBroadcastSoTheDialogRefusesIt()
        {
            // 255.255.255.255 passes the dialog's subnet mask pattern, but then the address is the broadcast address.
            IPAddress ip = IPAddress.Loopback;
            IPAddress mask = IPAddress.Parse("255.255.255.255");

            Assert.True(ip.Equals(ip.GetBroadcastAddress(mask)));
            Assert.Equal(ip, ip.GetNetworkAddress(mask));
        }

        [Fact]
        public void AnAddressLongerThanItsMaskThrows()
        {
            // The helpers walk the address's bytes, so an IPv6 address against an IPv4 mask runs past the mask.
            IPAddress mask = IPAddress.Parse("255.0.0.0");

            Assert.Throws<IndexOutOfRangeException>(() => IPAddress.IPv6Any.GetNetworkAddress(mask));
            Assert.Throws<IndexOutOfRangeException>(() => IPAddress.IPv6Any.GetBroadcastAddress(mask));
        }
    }
}
