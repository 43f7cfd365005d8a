using System;

namespace RalneRa.Apps.Contract
{
    [Serializable]
    public class Credentials
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
