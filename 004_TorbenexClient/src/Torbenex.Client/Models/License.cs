namespace Torbenex
{
    using System;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Text;

    /// <summary>
    ///    Represents a license
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class License : SignedObjectBase
    {
        /// <summary>
        /// Gets or sets the license id.
        /// </summary>
        [DataMember]
        public Guid LicenseId { get; set; }

        /// <summary>
        /// Gets or sets the owner name.
        /// </summary>
        [DataMember]
        public string OwnerName { get; set; }

        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        [DataMember]
        public string OwnerEmail { get; set; }

        /// <summary>
        /// Gets or sets the product name.
        /// </summary>
        [DataMember]
        public string ProductName { get; set; }

        /// <summary>
        /// Gets or sets the product id.
        /// </summary>
        [DataMember]
        public Guid ProductId { get; set; }

        /// <summary>
        /// Gets or sets the hardware id.
        /// </summary>
        [DataMember]
        public string HardwareId { get; set; }

        /// <summary>
        /// Gets or sets the user id.
        /// </summary>
        [DataMember]
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets the issue date.
        /// </summary>
        [DataMember]
        public DateTimeOffset IssuedOn { get; set; }

        /// <summary>
        /// Gets or sets the expiration date.
        /// </summary>
        [DataMember]
        public DateTimeOffset? ExpiresOn { get; set; }

        /// <summary>
        /// Gets the bit flags.
        /// </summary>
        [DataMember]
        public long FeatureSet { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the license is transferrable.
        /// </summary>
        [DataMember]
        public bool Transferrable { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="License"/> class.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="ownerName">
        /// The owner name.
        /// </param>
        /// <param name="ownerEmail">
        /// The email.
        /// </param>
        /// <param name="productName">
        /// The product name.
        /// </param>
        /// <param name="productId">
        /// The product id.
        /// </param>
        /// <param name="hardwareId">
        /// The hardware id.
        /// </param>
        /// <param name="userId">
        /// The user id.
        /// </param>
        /// <param name="issueDate">
        /// The issue date.
        /// </param>
        /// <param name="expirationDate">
        /// The expiration date.
        /// </param>
        /// <param name="featureSet">
        /// The feature bit flags.
        /// </param>
        /// <param name="requiresHeartbeat">
        /// The requires Heartbeat.
        /// </param>
        /// <param name="description">
        /// The description.
        /// </param>
        public License(
            Guid id,
            string ownerName,
            string ownerEmail,
            string productName,
            Guid productId,
            string hardwareId,
            string userId,
            DateTimeOffset issueDate,
            DateTimeOffset? expirationDate,
            long featureSet,
            bool requiresHeartbeat,
            string description)
        {
            this.LicenseId = id;
            this.OwnerName = ownerName;
            this.OwnerEmail = ownerEmail;
            this.ProductName = productName;
            this.ProductId = productId;
            this.HardwareId = hardwareId;
            this.Username = userId;
            this.IssuedOn = issueDate;
            this.ExpiresOn = expirationDate;
            this.FeatureSet = featureSet;
            this.Transferrable = requiresHeartbeat;
            this.Description = description;
        }

        /// <inheritdoc />
        public override string GetUnsignedData()
        {
            var s = new StringBuilder();
            s.AppendFormat("{0}; ", this.LicenseId);
            s.AppendFormat("{0}; ", this.OwnerName);
            s.AppendFormat("{0}; ", this.OwnerEmail);
            s.AppendFormat("{0}; ", this.ProductName);
            s.AppendFormat("{0}; ", this.ProductId);
            s.AppendFormat("{0}; ", this.FeatureSet);
            s.AppendFormat("{0}; ", this.HardwareId);
            s.AppendFormat("{0}; ", this.Username);
            s.AppendFormat("{0}; ", this.IssuedOn.ToUniversalTime().ToString("yyyyMMdd_HHmmss"));
            s.AppendFormat("{0}; ", this.ExpiresOn?.ToUniversalTime().ToString("yyyyMMdd_HHmmss") ?? "");
            s.AppendFormat("{0}; ", this.FeatureSet);
            s.AppendFormat("{0}; ", this.Transferrable);
            s.AppendFormat("{0}; ", this.Description);
            return s.ToString();
        }

        /// <summary>
        /// Convenience method, checks if specified feature is enabled for this license.
        /// </summary>
        /// <param name="feature">
        /// The feature.
        /// </param>
        /// <returns>The <see cref="bool"/>.</returns>
        public bool IsFeatureEnabled(Feature feature)
        {
            return feature.IsActive(this.FeatureSet);
        }
    }
}
