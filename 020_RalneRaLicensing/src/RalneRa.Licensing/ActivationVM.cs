/*
 * Holds the state and commands behind the activation window and turns user actions into events
 * that a licensing host handles. Activating by key, by email or by email and password each raises
 * its own event. The host then calls back into the Show* methods to report the outcome. Open sets
 * the requested feature, creates an ActivationUI bound to this instance and shows it through the
 * dialog service. Close works only after Open has stored that window. Which link layout is visible
 * is fixed once in the constructor from which URLs were supplied.
 */
using System;
using System.Windows;
using Jot.Configuration.Attributes;
using Torbenex;
using Torbenex.Client.LicenseSource;
using RalneRa.Apps.Contract;
using RalneRa.Tools;
using Thingie.WPF;
using Thingie.WPF.Controls.PropertiesEditor.DefaultFactory.Attributes;
using Visibility = System.Windows.Visibility;
using Torbenex.Client.Http;
using System.Windows.Input;
using System.Net.Mail;
using System.Windows.Controls;

namespace RalneRa.Licensing
{
    public class ActivationVM : ChangeNotifierBase, ILicensingUI
    {
        /// <summary>
        /// Edits made here write straight into the HTTP client's shared static proxy settings.
        /// </summary>
        public ProxySettingsVM ProxySettings { get; } = new ProxySettingsVM(TorbenexHttpClient.ProxySettings);

        public Visibility OneLinkVisibility { get; set; }
        public Visibility TwoLinksVisibility { get; set; }
        public Visibility ThreeLinksVisibility { get; set; }
        public string Title { get; }
        public object Image { get; }
        public string BuyLink { get; }
        public string GetTrialLink { get; }
        public string GetCommunityLink { get; }

        private int _selectedTabIndex;
        /// <summary>
        /// Trackable marks the property for Jot, which can persist the value between runs.
        /// </summary>
        [Trackable]
        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set
            {
                _selectedTabIndex = value;
                OnPropertyChanged(nameof(SelectedTabIndex));
            }
        }

        private string _message;
        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                OnPropertyChanged(() => Message);
            }
        }
        private string _email;
        [Trackable]
        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                OnPropertyChanged(() => Email);
            }
        }

        public Feature _requestedFeature;
        public Feature RequestedFeature
        {
            get => _requestedFeature;
            set
            {
                _requestedFeature = value;
                OnPropertyChanged(() => RequestedFeature);
            }
        }

        public string ActivationKey { get; set; }

        /// <summary>
        /// Guid.Parse throws on malformed input, so this relies on CanActivateByKey having gated
        /// the command first.
        /// </summary>
        public void ActivateByKey(object e)
        {
            ActivateByKeyClicked?.Invoke(this, new ActivateByKeyEventArgs(Guid.Parse(ActivationKey)));
        }

        public bool CanActivateByKey(object e)
        {
            return Guid.TryParse(ActivationKey, out _);
        }
        public void ActivateByEmail(object e)
        {
            ActivateByEmailClicked(this, new ActivateByEmailEventArgs(Email));
        }
        /// <summary>
        /// The MailAddress constructor serves only as a format check, and any exception it throws
        /// counts as an invalid address.
        /// </summary>
        public bool CanActivateByEmail(object e)
        {
            if (string.IsNullOrEmpty(Email)) return false;
            try
            {
                var mail = new MailAddress(Email);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        private RelayCommand _activateByKeyCommand;
        private RelayCommand _activateByEmailCommand;
        private RelayCommand _activateByCredentialsCommand;
        private readonly IDialogService dialogService;

        /// <summary>
        /// The command is created on first access and then reused, so bindings always see the same
        /// instance.
        /// </summary>
        public ICommand ActivateByKeyCommand => _activateByKeyCommand ?? (_activateByKeyCommand = new RelayCommand(ActivateByKey, CanActivateByKey));
        public ICommand ActivateByEmailCommand => _activateByEmailCommand = _activateByEmailCommand ?? new RelayCommand(ActivateByEmail, CanActivateByEmail);
        public void ActivateByCredentials(object param)
        {
            // The password is read straight from the PasswordBox passed as the command parameter,
            // so the binding must pass that control.
            ActivateByCredentialsClicked?.Invoke(this, new ActivateByCredentialsEventArgs(Email, (param as PasswordBox).Password));
        }
        /// <summary>
        /// CanExecute also casts the parameter to PasswordBox and needs both a non-empty password
        /// and a non-empty email.
        /// </summary>
        public ICommand ActivateByCredentialsCommand => _activateByCredentialsCommand = _activateByCredentialsCommand ?? new RelayCommand(ActivateByCredentials, o => !string.IsNullOrEmpty((o as PasswordBox).Password) && !string.IsNullOrEmpty(Email));

        public event EventHandler<ActivateByKeyEventArgs> ActivateByKeyClicked;
        public event EventHandler<ActivateByEmailEventArgs> ActivateByEmailClicked;
        public event EventHandler<ActivateByCredentialsEventArgs> ActivateByCredentialsClicked;

        private ActivationUI _ui;
        /// <summary>
        /// The buy link is required, while the trial and community links are optional and decide
        /// the link layout.
        /// </summary>
        public ActivationVM(IDialogService dialogService, string title, object image, string buyLink, string getTrialLink = null, string getCommunityLink = null)
        {
            this.dialogService = dialogService;
            Title = title;
            Image = image;
            BuyLink = buyLink;
            GetTrialLink = getTrialLink;
            GetCommunityLink = getCommunityLink;
            if (BuyLink == null)
            {
                throw new ArgumentNullException(nameof(BuyLink));
            }
            // At most one layout becomes visible, and which one depends on the links supplied.
            // With all three links, as QSActivationVM passes, ThreeLinks is Visible and the other
            // two are Collapsed. With only the buy link, OneLinks is Visible. With buy and
            // community links but no trial link, none is Visible.
            ThreeLinksVisibility = BuyLink != null && GetTrialLink != null && GetCommunityLink != null ? Visibility.Visible : Visibility.Collapsed;
            TwoLinksVisibility = BuyLink != null && GetTrialLink != null && GetCommunityLink == null ? Visibility.Visible : Visibility.Collapsed;
            OneLinkVisibility = BuyLink != null && GetTrialLink == null && GetCommunityLink == null ? Visibility.Visible : Visibility.Collapsed;

        }
        /// <summary>
        /// RequestedFeature is set before the window exists, so the window's first binding pass
        /// already sees it.
        /// </summary>
        public void Open(Feature requestedFeature)
        {
            RequestedFeature = requestedFeature;
            _ui = new ActivationUI(this);
            dialogService.ShowWindowDialog(_ui);
        }

        /// <summary>
        /// _ui is assigned only in Open, so calling Close before Open fails on a null reference.
        /// </summary>
        public void Close()
        {
            _ui.Close();
        }

        public void ShowMessageRequestSent()
        {
            dialogService.ShowInfo($"An activation request has been sent to {Email}.\r\n\r\n" +
                  "Once the request is accepted, this machine will automatically be activated.", "Request sent.");
        }

        public void ShowMessageActivationSuccessful()
        {
            dialogService.ShowInfo("Thank you, you have successfully activated!", "Activation successful");
        }

        /// <summary>
        /// Returns the user's yes/no choice, so the caller can decide whether to send a transfer
        /// request.
        /// </summary>
        public bool ShowConfirmTransferRequest()
        {
            return dialogService.ShowDialogYN("The key you have entered is in use on the maximum number of machines. Would you like to send a transfer request to the key owner?", "Send transfer request?");
        }

        public void ShowError(string errorMessage)
        {
            dialogService.ShowError(errorMessage, "Error", "");
        }
    }
}
