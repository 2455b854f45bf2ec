using MileBex.Customization;
using MileBex.Infrastructure.CryptoLicense;
using Xunit;

namespace MileBex.Tests
{
    public class LicenceTests
    {
        [Theory]
        [InlineData(AppVersion.Express)]
        [InlineData(AppVersion.Sales)]
        public void WithoutLicenceFileNoEditionIsGranted(AppVersion version)
        {
            Assert.False(CryptoLicensing.Instance.IsVersion(version));
        }

        [Fact]
        public void GatedModuleStaysOffWithBlankStringTable()
        {
            Assert.False(ModuleCustomization.Instance.IsEnabled("EEPBrowser"));
        }
    }
}
