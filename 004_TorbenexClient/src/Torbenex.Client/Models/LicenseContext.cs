namespace Torbenex
{
    using System.Text;

    /// <summary>
    ///    Represents a environment/execution context which is used to validate a license
    /// </summary>
    public class LicenceContext
    {
        /// <summary>
        /// Gets or sets the user Id.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets the hardware Id.
        /// </summary>
        public string Hwid { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenceContext"/> class.
        /// </summary>
        /// <param name="hardwareId">The hardware id.</param>
        /// <param name="userName">The user id.</param>
        public LicenceContext(string hardwareId, string userName)
        {
            this.Username = userName;
            this.Hwid = hardwareId;
        }

        public override string ToString()
        {
            var s = new StringBuilder();
            s.AppendFormat("UserName: {0}; ", this.Username);
            s.AppendFormat("HardwareId: {0}; ", this.Hwid);
            return s.ToString();
        }

        public override bool Equals(object obj)
        {
            if (obj == null || obj.GetType() != this.GetType())
            {
                return false;
            }
            return this.ToString() == obj.ToString();
        }

        public override int GetHashCode()
        {
            return 17 + this.ToString().GetHashCode();
        }
    }
}
