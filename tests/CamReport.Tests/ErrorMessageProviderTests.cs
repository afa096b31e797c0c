/*
 * ErrorMessageProvider is checked to return the matching Errors text for a known code name, and
 * the generic SomethingWrongTryLater text for an unknown or blank one. Both texts are also checked
 * to be non-empty and different, so that the comparisons can tell them apart.
 */
using WeldaTix.Languages;
using WeldaTix.Model.Helpers.ResourceLoader;
using Xunit;

namespace CamReport.Tests
{
    public class ErrorMessageProviderTests
    {
        [Fact]
        public void CodeConnuDonneLeTexteDErreursEtCodeInconnuLeTexteGenerique()
        {
            var provider = new ErrorMessageProvider();

            Assert.Equal(Errors.CODE_EXPIRED, provider.GetMessage("CODE_EXPIRED"));
            Assert.False(string.IsNullOrEmpty(Errors.CODE_EXPIRED));
            Assert.NotEqual(Errors.SomethingWrongTryLater, Errors.CODE_EXPIRED);
            Assert.Equal(Errors.SomethingWrongTryLater, provider.GetMessage("PAS_UN_CODE"));
            Assert.Equal(Errors.SomethingWrongTryLater, provider.GetMessage("  "));
            Assert.False(string.IsNullOrEmpty(Errors.SomethingWrongTryLater));
        }
    }
}
