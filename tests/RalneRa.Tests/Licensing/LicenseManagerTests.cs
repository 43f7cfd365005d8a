using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Torbenex;
using Torbenex.Client;
using Torbenex.Client.ContextLoading;
using Torbenex.Client.LicenseSource;
using Xunit;

namespace RalneRa.Tests.Licensing
{
    public class LicenseManagerTests
    {
        internal static readonly Guid ProductId = Guid.NewGuid();

        internal class FixedContextLoader : ILicenceContextLoader
        {
            public LicenceContext GetContext() => new LicenceContext("HW-1", "DOMAIN\\user");
            public Task<LicenceContext> GetContextAsync() => Task.FromResult(GetContext());
        }

        internal class CancellingUI : ILicensingUI
        {
            public int Opened;
            public event EventHandler<ActivateByKeyEventArgs> ActivateByKeyClicked;
            public event EventHandler<ActivateByEmailEventArgs> ActivateByEmailClicked;
            public event EventHandler<ActivateByCredentialsEventArgs> ActivateByCredentialsClicked;
            public void Open(Feature requiredFeature) => Opened++;
            public void Close() { }
            public void ShowMessageRequestSent() { }
            public void ShowMessageActivationSuccessful() { }
            public bool ShowConfirmTransferRequest() => false;
            public void ShowError(string errorMessage) { }
        }

        private static License NewLicense(RSACryptoServiceProvider key, Guid productId, DateTimeOffset? expiresOn)
        {
            var lic = new License(Guid.NewGuid(), "Owner", "owner@example.com", "RalneRa", productId, "HW-1", "domain\\USER",
                DateTimeOffset.Now, expiresOn, new Feature(3).ToBitFlags(), false, "");
            lic.Signature = Convert.ToBase64String(key.SignData(System.Text.Encoding.GetEncoding("Latin1").GetBytes(lic.GetUnsignedData()), "SHA1"));
            return lic;
        }

        [Fact]
        public void Validators_RefuseForeignSignature_Expiry_AndOtherProduct()
        {
            var key = new RSACryptoServiceProvider(1024);
            var publicKey = key.ToXmlString(false);
            var ctx = new FixedContextLoader().GetContext();
            var good = NewLicense(key, ProductId, DateTimeOffset.Now.AddDays(1));

            Assert.True(new LicenseContextValidator(ProductId).IsLicenseValid(good, ctx));
            Assert.True(new LicenseExpirationValidator(new LocalDateTimeProvider()).IsLicenseValid(good, ctx));

            var foreign = NewLicense(new RSACryptoServiceProvider(1024), ProductId, null);
            Assert.False(new LicenseSignatureValidator(publicKey).IsLicenseValid(foreign, ctx));

            var expired = NewLicense(key, ProductId, DateTimeOffset.Now.AddDays(-1));
            Assert.False(new LicenseExpirationValidator(new LocalDateTimeProvider()).IsLicenseValid(expired, ctx));

            var otherProduct = NewLicense(key, Guid.NewGuid(), null);
            Assert.False(new LicenseContextValidator(ProductId).IsLicenseValid(otherProduct, ctx));
        }

        [Fact]
        public void Feature_BitFlags_TellWhichFeaturesAreActive()
        {
            long flags = RalneRa.Tools.Features.SQLiteQuerying.ToBitFlags() | RalneRa.Tools.Features.GptCopilot.ToBitFlags();

            Assert.Equal(2L | 2048L, flags);
            Assert.True(RalneRa.Tools.Features.GptCopilot.IsActive(flags));
            Assert.False(RalneRa.Tools.Features.IDEFeatures.IsActive(flags));
        }
    }
}
