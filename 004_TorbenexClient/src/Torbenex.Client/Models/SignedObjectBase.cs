namespace Torbenex
{
    using System;
    using System.Runtime.Serialization;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    ///    Provides a baseclass for signed object
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class SignedObjectBase
    {
        /// <summary>
        /// Gets or sets the signature.
        /// </summary>
        [DataMember]
        public string Signature { get; set; }

        /// <summary>
        /// Should return all properties that are signed, excluding signature and private NotMapped properties.
        /// </summary>
        /// <returns></returns>
        public abstract  string GetUnsignedData();

        /// <summary>
        /// Verify that unsigned data matches the signature
        /// </summary>
        /// <param name="publicKeyXml">
        /// Public key in XML format
        /// </param>
        public bool Verify(string publicKeyXml)
        {
            using (var provider = new RSACryptoServiceProvider())
            {
                RSAKeyExtensions.FromXmlString(provider, publicKeyXml);

                var hash = SHA1.Create().ComputeHash(Encoding.GetEncoding("Latin1").GetBytes(GetUnsignedData()));

                try
                {
                    return provider.VerifyHash(hash, "SHA1", Convert.FromBase64String(this.Signature));
                }
                catch 
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Calculate signature based on unsigned properties
        /// </summary>
        /// <param name="privateKeyXml">
        /// Private key in XML format
        /// </param>
        public void Sign(string privateKeyXml)
        {
            using (var provider = new RSACryptoServiceProvider())
            {
                RSAKeyExtensions.FromXmlString(provider, privateKeyXml);
                var hash = SHA1.Create().ComputeHash(Encoding.GetEncoding("Latin1").GetBytes(GetUnsignedData()));
                var bt = provider.SignHash(hash, "SHA1");
                this.Signature = Convert.ToBase64String(bt);
            }
        }
    }
}
