namespace RalneRa.NuGet
{
    public class NugetFeed
    {
        public NugetFeed(string name, string source, bool isEnabled, string username, string password, FeedTypes feedType)
        {
            Name = name;
            Source = source;
            IsEnabled = isEnabled;
            Username = username;
            Password = password;
            FeedType = feedType;
        }

        public string Name { get; }
        public string Source { get; }
        public bool IsEnabled { get; }
        public string Username { get; }
        public string Password { get; }
        public FeedTypes FeedType { get; }
    }
}
