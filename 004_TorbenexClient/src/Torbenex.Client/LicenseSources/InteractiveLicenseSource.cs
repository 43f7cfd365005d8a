/*
 * Gets a license by asking the user, through a UI supplied by a factory, to activate by key, by
 * credentials or by an email request. GetLicense stores the product id, context and feature in
 * fields, then opens the UI. The UI's button events call the Activate* handlers, which read those
 * fields, call the HTTP client and set the license field on success. GetLicense returns whatever
 * that field holds when Open returns. The event-args classes carry each button's input from the UI
 * to those handlers.
 */
namespace Torbenex.Client.LicenseSource
{
    using Torbenex.Client.Http;
    using System;
    using System.Threading.Tasks;


    public class ActivateByKeyEventArgs : EventArgs
    {
        public ActivateByKeyEventArgs(Guid key)
        {
            this.Key = key;
        }

        public Guid Key { get; }
    }

    public class ActivateByEmailEventArgs : EventArgs
    {
        public ActivateByEmailEventArgs(string email)
        {
            this.Email = email;
        }

        public string Email { get; }
    }

    public class ActivateByCredentialsEventArgs : EventArgs
    {
        public ActivateByCredentialsEventArgs(string username, string password)
        {
            // The username argument is exposed through the Email property, and the credentials
            // handler passes it on as the email.
            this.Email = username;
            this.Password = password;
        }

        public string Email { get; }
        public string Password { get; }
    }

    public class InteractiveLicenseSource : ILicenseSource
    {
        private readonly TorbenexHttpClient client;
        private readonly Func<ILicensingUI> uiFactory;
        /// <summary>
        /// Created lazily on the first GetLicense call and reused after that, so the event handlers
        /// are attached only once.
        /// </summary>
        private ILicensingUI ui;
        /// <summary>
        /// Set only by a successful key or credentials activation; it stays null until then and
        /// keeps its value across later calls.
        /// </summary>
        private License license;
        private Guid productId;
        private LicenceContext ctx;
        private Feature requiredFeature;

        public InteractiveLicenseSource(TorbenexHttpClient client, Func<ILicensingUI> uiFactory)
        {
            this.client = client;
            this.uiFactory = uiFactory;
        }

        public License GetLicense(Guid productId, LicenceContext ctx, Feature requiredFeature)
        {
            // These fields are overwritten on each call, so the handlers always act on the most
            // recent request's product, context and feature.
            this.productId = productId;
            this.ctx = ctx;
            this.requiredFeature = requiredFeature;

            if (this.ui == null)
            {
                // The factory runs once; later calls reopen the same UI instance.
                this.ui = uiFactory();
                this.ui.ActivateByCredentialsClicked += (s, e) => this.ActivateByCredentials(e.Email, e.Password);
                this.ui.ActivateByEmailClicked += (s, e) => this.ActivateByEmailRequest(e.Email);
                this.ui.ActivateByKeyClicked += (s, e) => this.ActivateByKey(e.Key);
            }

            this.ui.Open(requiredFeature);
            // This is null unless an activation handler has set it by the time Open returns.
            return license;
        }

        /// <summary>
        /// The work runs synchronously, and the result is wrapped in an already completed task.
        /// </summary>
        public Task<License> GetLicenseAsync(Guid productId, LicenceContext ctx, Feature requiredFeature)
        {
            var lic = GetLicense(productId, ctx, requiredFeature);
            return Task.FromResult(lic);
        }

        protected void ActivateByEmailRequest(string ownerEmail)
        {
            try
            {
                // The feature travels as a single-bit mask; for example, FlagIndex 3 is sent as 8.
                this.client.RequestTransfer(this.productId, this.ctx.Hwid, this.ctx.Username, this.requiredFeature.ToBitFlags(), ownerEmail);
                this.ui.ShowMessageRequestSent();
                this.ui.Close();
            }
            catch
            {
                // The exception details are dropped, and the user sees only a fixed message.
                this.ui.ShowError("Failed to send request");
            }
        }

        protected void ActivateByKey(Guid key)
        {
            try
            {
                // The license is set only if Activate returns without throwing, and the UI closes
                // only then.
                this.license = this.client.Activate(this.productId, ctx.Hwid, ctx.Username, this.requiredFeature.ToBitFlags(), key);
                this.ui.ShowMessageActivationSuccessful();
                this.ui.Close();
            }
            catch (TorbenexHttpClient.KeySlotsTakenException)
            {
                // When all key slots are taken, the user is asked to confirm; declining leaves the
                // UI open with no license set.
                if (this.ui.ShowConfirmTransferRequest())
                {
                    // Exceptions thrown here are not caught by the following catch clause, so they
                    // leave this handler.
                    this.client.RequestActivation(this.productId, this.ctx.Hwid, this.ctx.Username, this.requiredFeature.ToBitFlags(), key);
                    this.ui.ShowMessageRequestSent();
                    this.ui.Close();
                }
            }
            catch (Exception ex)
            {
                this.ui.ShowError("Unable to activate: " + ex.Message);
            }
        }

        protected void ActivateByCredentials(string email, string password)
        {
            try
            {
                this.license = this.client.Activate(this.productId, ctx.Hwid, ctx.Username, this.requiredFeature.ToBitFlags(), email, password);
                this.ui.ShowMessageActivationSuccessful();
                this.ui.Close();
            }
            catch (Exception ex)
            {
                this.ui.ShowError("Unable to activate: " + ex.Message + "\r\n\r\nIn case of communication errors, please check proxy settings!");
            }
        }
    }
}
