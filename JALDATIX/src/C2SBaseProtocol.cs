using System;

[Serializable]
public class C2SBaseProtocol
{
    /// <summary>
    /// Gets the protocol.
    /// </summary>
    /// <value>The protocol.</value>
    public virtual string Protocol { get { return ""; } }

    /// <summary>
    /// Gets the name of the protocol.
    /// </summary>
    /// <value>The name of the protocol.</value>
    public virtual string ProtocolName { get { return ""; } }

    /// <summary>
    /// GET unless overridden, which decides how NetworkManager.Task builds the URL and body.
    /// </summary>
    public virtual HttpType GetHttpType()
    {
        return HttpType.GET;
    }
}
