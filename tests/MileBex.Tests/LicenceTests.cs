using MileBex.Customization;
using MileBex.Infrastructure.CryptoLicense;
using Xunit;

namespace MileBex.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void WithoutLicenceFileNoEditionIsGranted()
        {
            // No licence file exists in the test run, and even Express must report false.
            Assert.False(CryptoLicensing.Instance.IsVersion(AppVersion.Express));
        }

        [Fact]
        public void GatedModuleStaysOffWithBlankStringTable()
        {
            Assert.False(ModuleCustomization.Instance.IsEnabled("EEPBrowser"));
        }
    }
}
