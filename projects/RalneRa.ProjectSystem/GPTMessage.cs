namespace RalneRa.ProjectSystem
{
    public class GPTMessage
    {
        public GPTMessage(string text, GptMessageKinds kind)
        {
            Text = text;
            Kind = kind;
        }

        public string Text { get; }

        public GptMessageKinds Kind { get; }
    }
}
