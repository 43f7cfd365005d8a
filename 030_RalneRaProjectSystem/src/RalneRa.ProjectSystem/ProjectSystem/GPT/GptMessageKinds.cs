/*
 * Marks a chat message as either a system message or a user message.
 */
namespace RalneRa.ProjectSystem
{
    public enum GptMessageKinds
    {
        System,

        User,
    }
}
