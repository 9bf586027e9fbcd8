namespace GestureRecognizer
{
    /// <summary>
    /// Kind of a message shown in the status line or the info list.
    /// </summary>
    public enum MessageType
    {
        Normal = 0x0,
    }
}
