/*
 * Describes a message: its code and text, a MessageType severity, source and target, a client or
 * server DirectionType, whether to display it, and a solution.
 */
namespace MelteNo.HelpDesk
{
    public enum MessageType { Information, Warning, Error }

    public enum DirectionType { Client, Server }

    public interface IMessage
    {
        string Code { get; set; }
        string Information { get; set; }
        MessageType Type { get; set; }
        string Source { get; set; }
        DirectionType Direction { get; set; }
        string Target { get; set; }
        bool Display { get; set; }
        string Solution { get; set; }
    }
}
