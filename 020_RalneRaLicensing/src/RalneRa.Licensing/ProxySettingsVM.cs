/*
 * Exposes the HTTP client's proxy settings as bindable properties for a properties editor. No
 * values are stored here. Every getter reads from the wrapped settings object, and every setter
 * writes to it and then raises PropertyChanged. Because ActivationVM passes the client's shared
 * static settings, edits take effect on that shared object at once. The attributes put all six
 * properties in one "Proxy" category in a fixed order, and the Editable When value ties the five
 * connection fields to UseProxy.
 */
using Torbenex.Client.Http;
using Thingie.WPF;
using Thingie.WPF.Attributes;
using Thingie.WPF.Controls.PropertiesEditor.DefaultFactory.Attributes;

namespace RalneRa.Licensing
{
    public class ProxySettingsVM : ChangeNotifierBase

    {
        /// <summary>
        /// This is the single backing store for every property in this class, and it is held by
        /// reference.
        /// </summary>
        private readonly TorbenexHttpClientSettings torbenexHttpClientSettings;

        /// <summary>
        /// UseProxy carries order 0 and has no condition, so it sits first and stays editable as
        /// the switch for the others.
        /// </summary>
        [EditableAttribute]
        [OrderAttribute(0)]
        [Category("Proxy")]
        public bool UseProxy
        {
            get { return torbenexHttpClientSettings.UseProxy; }
            set
            {
                torbenexHttpClientSettings.UseProxy = value;
                OnPropertyChanged(nameof(UseProxy));
            }
        }
        /// <summary>
        /// The "UseProxy" condition names the property above as a string, so renaming UseProxy
        /// would silently break this link.
        /// </summary>
        [EditableAttribute(When = "UseProxy")]
        [OrderAttribute(1)]
        [Category("Proxy")]

        public string Host
        {
            get { return torbenexHttpClientSettings.Host; }
            set
            {
                torbenexHttpClientSettings.Host = value;
                OnPropertyChanged(nameof(Host));
            }
        }

        [EditableAttribute(When = "UseProxy")]
        [OrderAttribute(2)]
        [Category("Proxy")]
        public int Port
        {
            get { return torbenexHttpClientSettings.Port; }
            set
            {
                torbenexHttpClientSettings.Port = value;
                OnPropertyChanged(nameof(Port));
            }
        }

        [EditableAttribute(When = "UseProxy")]
        [OrderAttribute(3)]
        [Category("Proxy")]
        public bool UseDefaultCredentials
        {
            get { return torbenexHttpClientSettings.UseDefaultCredentials; }
            set
            {
                torbenexHttpClientSettings.UseDefaultCredentials = value;
                OnPropertyChanged(nameof(UseDefaultCredentials));
            }
        }
        [EditableAttribute(When = "UseProxy")]
        [OrderAttribute(4)]
        [Category("Proxy")]
        public string Username
        {
            get { return torbenexHttpClientSettings.Username; }
            set
            {
                torbenexHttpClientSettings.Username = value;
                OnPropertyChanged(nameof(Username));
            }
        }

        /// <summary>
        /// The password is passed through as plain text to the settings object.
        /// </summary>
        [EditableAttribute(When = "UseProxy")]
        [OrderAttribute(5)]
        [Category("Proxy")]
        public string Password
        {
            get { return torbenexHttpClientSettings.Password; }
            set
            {
                torbenexHttpClientSettings.Password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        /// <summary>
        /// The settings object is not null-checked here, so a null argument fails on the first
        /// property access.
        /// </summary>
        public ProxySettingsVM(TorbenexHttpClientSettings torbenexHttpClientSettings)
        {
            this.torbenexHttpClientSettings = torbenexHttpClientSettings;
        }
    }
}
