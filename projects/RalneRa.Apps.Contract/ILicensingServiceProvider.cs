using System;

namespace RalneRa.Apps.Contract
{
    public interface ILicensingServiceProvider
    {
        ILicensingService Create(Guid productId, string publicKey, string title, byte[] logoBytes,
            string buyUrl, string trialUrl, string communityUrl);
    }
}
