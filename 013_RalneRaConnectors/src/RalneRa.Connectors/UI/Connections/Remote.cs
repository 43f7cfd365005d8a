/*
 * Defines the base contract for a remote data source, a variant that builds its licensing service
 * from product data supplied by a subclass, and a fixed set of connector features. A Remote names
 * itself, supplies a logo name, and creates blank or stored connections. LicensedRemote overrides
 * the licensing service with one created on first access.
 */
using System;

namespace RalneRa.Connectors
{
    using RalneRa.Apps;
    using RalneRa.Apps.Contract;

    public class ConnectorFeature
    {
        /// <summary>
        /// Only these four instances exist, since the constructor is private, and each carries a
        /// distinct flag value.
        /// </summary>
        public static ConnectorFeature Pull { get; } = new ConnectorFeature(1, "Pull remote table");
        public static ConnectorFeature Push { get; } = new ConnectorFeature(2, "Push local table");
        public static ConnectorFeature Read { get; } = new ConnectorFeature(3, "Read remote data");
        public static ConnectorFeature Save { get; } = new ConnectorFeature(4, "Write data to remote");
        private ConnectorFeature(byte flag, string name)
        {
            Flag = flag;
            Name = name;
        }

        public byte Flag { get; }
        public string Name { get; }
    }

    public abstract class LicensedRemote : Remote
    {
        private readonly Lazy<ILicensingService> licensingServiceLazy;

        protected abstract AppLicensingInfo LicensingInfo { get; }

        public LicensedRemote(ILicensingServiceProvider licensingServiceProvider, ResourceReader resourceReader)
        {
            // LicensingInfo and the logo bytes are read inside the lazy factory, so the abstract
            // property is first evaluated after the derived constructor has run, and the provider
            // is called at most once.
            this.licensingServiceLazy = new Lazy<ILicensingService>(() => licensingServiceProvider.Create(
                LicensingInfo.ProductId,
                LicensingInfo.PublicSignatureKey,
                LicensingInfo.Title,
                resourceReader.ReadAsBytes(LicensingInfo.LogoImage),
                LicensingInfo.BuyUri,
                LicensingInfo.GenerateTrialKeyUri,
                LicensingInfo.GenerateCommunityKeyUri
            ));
        }

        public override ILicensingService LicensingService => this.licensingServiceLazy.Value;
    }

    public abstract class Remote
    {
        public abstract string LogoImageName { get; }
        public abstract string Name { get; }
        public abstract IConnection NewBlankConnection();
        public abstract IConnection LoadConnection(IConnectionSettings connectionInfo);
        public virtual ILicensingService LicensingService { get; }
    }
}
