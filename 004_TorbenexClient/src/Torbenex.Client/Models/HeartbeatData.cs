namespace Torbenex
{
    using System;
    using System.Runtime.Serialization;
    using System.Text;

    /// <summary>
    ///    Used as a confirmation for a license activation, must be repeatedly updated in order to maintain a valid activation
    /// </summary>
    [Serializable]
    [DataContract]
    public class HeartbeatData : SignedObjectBase
    {
        /// <summary>
        /// Gets or sets the license id.
        /// </summary>
        [DataMember]
        public Guid LicenseId { get; set; }

        /// <summary>
        /// Gets or sets the date for which the heartbeat was generated
        /// </summary>
        [DataMember]
        public DateTimeOffset DateTime { get; set; }

        /// <summary>
        /// Gets or sets the expiration date.
        /// </summary>
        [DataMember]
        public DateTimeOffset ExpiresOn { get; set; }

        public HeartbeatData()
        {
            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HeartbeatData"/> class.
        /// </summary>
        /// <param name="licenseId">
        /// The license id.
        /// </param>
        /// <param name="dateTime">
        /// The date time.
        /// </param>
        /// <param name="expiresOn">
        /// The expiration date.
        /// </param>
        public HeartbeatData(Guid licenseId, DateTimeOffset dateTime, DateTimeOffset expiresOn)
        {
            this.LicenseId = licenseId;
            this.DateTime = dateTime;
            this.ExpiresOn = expiresOn;
        }

        /// <inheritdoc />
        public override string GetUnsignedData()
        {
            var s = new StringBuilder();
            s.AppendFormat("{0}; ", this.LicenseId);
            s.AppendFormat("{0:yyyyMMdd_HHmmss}; ", this.DateTime.ToUniversalTime());
            s.AppendFormat("{0:yyyyMMdd_HHmmss}; ", this.ExpiresOn.ToUniversalTime());
            return s.ToString();
        }
    }
}
