// Stand-in for vendor and WinRT namespaces that src imports but takes no type from: one internal type makes each exist.
namespace Evritra.Modern.Communication.MITCP
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Evritra.Modern.ImController.InteractionProtocol
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Evritra.Modern.ImController.WelcomeService
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Evritra.Modern.Utilities.Services.NetworkConnectivity
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Evritra.WelcomeApp.Protocols
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Evritra.WelcomeApp.Shared.Data.Model
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Evritra.WelcomeApp.Shared.Entity
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Evritra.WelcomeApp.Shared.Host
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Evritra.WelcomeApp.Shared.Services.Entitlement
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Evritra.WelcomeApp.Shared.Services.WCA
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Windows.ApplicationModel.Resources.Core
{
    internal static class NamespaceAnchor
    {
    }
}
