// Stand-in for the outside DualConnector library (no registry serves it): only what
// DualConnectorTestXml calls.
namespace DualConnector
{
    /// <summary>
    /// The link to the terminal that one exchange goes over.
    /// </summary>
    public class DCLink
    {
    }
}
