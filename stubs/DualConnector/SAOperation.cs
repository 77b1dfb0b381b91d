// Stand-in for the outside DualConnector library (no registry serves it): only what
// DualConnectorTestXml calls.
namespace DualConnector
{
    /// <summary>
    /// The operation an exchange carries out; its codes come from the caller.
    /// </summary>
    public enum SAOperation
    {
    }
}
