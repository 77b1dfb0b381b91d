// Stand-in for the outside DualConnector library (no registry serves it): only what
// DualConnectorTestXml calls.
namespace DualConnector
{
    /// <summary>
    /// A request or response packet of an exchange.
    /// </summary>
    public interface ISAPacket
    {
    }
}
