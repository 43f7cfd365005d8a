/*
 * Licensing dialog contract: three events report which activation path the user chose, Open takes
 * the required feature, and ShowConfirmTransferRequest returns the user's answer.
 */
using System;

namespace Torbenex.Client.LicenseSource
{
    public interface ILicensingUI
    {
        event EventHandler<ActivateByKeyEventArgs> ActivateByKeyClicked;
        event EventHandler<ActivateByEmailEventArgs> ActivateByEmailClicked;
        event EventHandler<ActivateByCredentialsEventArgs> ActivateByCredentialsClicked;
        void Open(Feature requiredFeature);
        void Close();
        void ShowMessageRequestSent();
        void ShowMessageActivationSuccessful();
        bool ShowConfirmTransferRequest();
        void ShowError(string errorMessage);
    }
}
