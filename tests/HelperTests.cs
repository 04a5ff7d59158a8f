/*
 * Checks that a DCS label survives conversion to its code and back, and that ComProtocol.check
 * accepts a frame built by loadData but refuses it once one bit changes.
 */
using CPS_NoneDisplay.Data;
using Xunit;

namespace CPS_NoneDisplay.Tests
{
    public class HelperTests
    {
        [Fact]
        public void DcsLabelTurnsIntoItsCodeAndBack()
        {
            CommonFuncticon.InitCodes();
            byte[] normal = CommonFuncticon.caculateFMnormalcode("D023N", 0);
            Assert.Equal(3, normal.Length);
            Assert.Equal("D023N", CommonFuncticon.octal_code_process(normal));
        }

        [Fact]
        public void FrameCheckAcceptsABuiltFrameAndRefusesAChangedOne()
        {
            byte[] frame = ComProtocol.loadData(ComProtocol.CMD_CH_INFO, ComProtocol.DIR_READ, new byte[] { 1, 2, 3 }, 3);
            Assert.True(ComProtocol.check(frame));
            // Flips one bit of byte 5, which the check must notice.
            frame[5] ^= 0x10;
            Assert.False(ComProtocol.check(frame));
        }
    }
}
