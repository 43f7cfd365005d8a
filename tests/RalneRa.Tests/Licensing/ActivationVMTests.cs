using System;
using RalneRa.Apps.Contract;
using RalneRa.Licensing;
using RalneRa.Tests.UI;
using RalneRa.Tools;
using Torbenex;
using Torbenex.Client.Http;
using Torbenex.Client.LicenseSource;
using Torbenex.Server;
using Xunit;

namespace RalneRa.Tests.Licensing
{
    public class ActivationVMTests
    {
        // Opening the activation window needs WPF: only Open is replaced, the requests come from the view model.
        private class WindowlessActivationVM : QSActivationVM, ILicensingUI
        {
            public WindowlessActivationVM(IDialogService dialogService) : base(dialogService) { }
            public new void Open(Feature requiredFeature) => RequestedFeature = requiredFeature;
        }

        [Fact]
        public void ActivationRequests_ReachTorbenex_OnlyForAWellFormedKeyOrEmail()
        {
            using (var server = new LicenseServerStandIn())
            {
                var dialogs = new RecordingDialogService();
                var vm = new WindowlessActivationVM(dialogs);
                var source = new InteractiveLicenseSource(new TorbenexHttpClient(server.Url), () => vm);
                Assert.Null(source.GetLicense(LicenseManagerTests.ProductId, new LicenseManagerTests.FixedContextLoader().GetContext(), Features.IDEFeatures));

                vm.ActivationKey = "not-a-key";
                vm.Email = "not-an-email";
                Assert.False(vm.ActivateByKeyCommand.CanExecute(null));
                Assert.False(vm.ActivateByEmailCommand.CanExecute(null));
                Assert.Equal(0, server.RequestCount);

                vm.ActivationKey = Guid.NewGuid().ToString();
                vm.Email = "owner@example.com";
                vm.ActivateByKeyCommand.Execute(null);
                vm.ActivateByEmailCommand.Execute(null);

                Assert.Equal(2, server.RequestCount);
                Assert.Equal(2, dialogs.Errors.Count);
                Assert.StartsWith("Error: Unable to activate", dialogs.Errors[0]);
                Assert.Equal("Error: Failed to send request", dialogs.Errors[1]);
            }
        }
    }
}
