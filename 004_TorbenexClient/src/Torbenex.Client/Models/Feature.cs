namespace Torbenex
{
    using System.Runtime.Serialization;

    /// <summary>
    ///    Used to store enabled/disabled flags for features 
    /// </summary>
    [DataContract]
    public class Feature
    {
        /// <summary>
        /// Bit-index, must be specified when constructing and should never change!
        /// </summary>
        [DataMember]
        public byte FlagIndex { get; set; }

        /// <summary>
        /// A friendly name, convenient for debugging but otherwise irrelevant
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        public Feature()
        {
            
        }

        /// <summary>
        /// Construct a feature with a flag index and an optional debug name
        /// </summary>
        /// <param name="flagIndex">
        /// Bit-index, must be specified when constructing and should never change!
        /// </param>
        /// <param name="name">
        /// A friendly name, convenient for debugging but otherwise irrelevant
        /// </param>
        public Feature(byte flagIndex, string name = "")
        {
            this.FlagIndex = flagIndex;
            this.Name = name;
        }

        /// <summary>
        /// Convert to bit-flag
        /// </summary>
        public long ToBitFlags()
        {
            return 1L << this.FlagIndex;
        }

        /// <summary>
        /// Checks whether this feature's flag is set in the specified flags
        /// </summary>
        public bool IsActive(long featureFlags)
        {
            var mask = this.ToBitFlags();
            return (featureFlags & mask) == mask;
        }

        public override string ToString()
        {
            return $"Feature: {this.Name}";
        }
    }
}
