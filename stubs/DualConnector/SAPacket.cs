// Stand-in for the outside DualConnector library (no registry serves it): only what
// DualConnectorTestXml calls.
namespace DualConnector
{
    /// <summary>
    /// An empty packet, filled before a request is sent or by the response.
    /// </summary>
    public class SAPacket : ISAPacket
    {
    }
}
