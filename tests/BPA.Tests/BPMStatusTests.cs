/*
 * Checks that BPMStatus ignores a generation set while HidConnected is false, accepts it once
 * connected, and keeps the stored generation after the flag is cleared.
 */
using BPAComm;
using BPA;
using Xunit;

namespace BPA.Tests
{
    public class BPMStatusTests
    {
        [Fact]
        public void GenerationStaysZeroUntilConnected()
        {
            BPMStatus status = new BPMStatus();
            status.CurrentBPAGeneration = BPAHid.BPAGeneration.BPA4G;
            // (BPAGeneration)0 is what the property reports while no set has been accepted.
            Assert.Equal((BPAHid.BPAGeneration)0, status.CurrentBPAGeneration);

            status.HidConnected = true;
            status.CurrentBPAGeneration = BPAHid.BPAGeneration.BPA4G;
            Assert.Equal(BPAHid.BPAGeneration.BPA4G, status.CurrentBPAGeneration);

            // Clearing the connection does not reset the stored generation.
            status.HidConnected = false;
            Assert.Equal(BPAHid.BPAGeneration.BPA4G, status.CurrentBPAGeneration);
        }
    }
}
