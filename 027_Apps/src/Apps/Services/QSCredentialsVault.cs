/*
 * Points the base credentials vault at a fixed Vault folder under the user's roaming
 * application-data directory.
 */
namespace RalneRa.Apps.Services
{
    using RalneRa.Authentication;
    using System;
    using System.IO;

    public class QSCredentialsVault : CredentialsVault
    {
        public QSCredentialsVault() : base(GetFolder()) { }

        private static string GetFolder() => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RalneRa2\\Vault");
    }
}
