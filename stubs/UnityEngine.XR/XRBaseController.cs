// Stand-in for the XR Interaction Toolkit and XR Core Utilities: plain replacement so the project's code runs outside Unity.
namespace UnityEngine.XR.Interaction.Toolkit
{
    /// <summary>A controller object of the rig; only found and toggled by name.</summary>
    public class XRBaseController : MonoBehaviour
    {
    }
}

namespace Unity.XR.CoreUtils
{
    /// <summary>Only so the imported namespace exists.</summary>
    internal static class CoreUtilsPlaceholder
    {
    }
}
