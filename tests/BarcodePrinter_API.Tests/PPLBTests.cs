using System.Text;
using BarcodePrinter_API.Emulation.PPLB;
using Xunit;

namespace BarcodePrinter_API.Tests
{
    public class PPLBTests
    {
        [Fact]
        public void Smoke()
        {
            var pplb = new PPLB();
            pplb.SetUtil.SetClearImageBuffer();
            Assert.Equal("N\r\n", Encoding.ASCII.GetString(pplb.IOUtil.ToArray()));
        }
    }
}
