// Stand-in for WinRT Windows.ApplicationModel.Resources.Core: src only imports the namespace
// (ViewModel/PriroNiaHelp.cs) and uses nothing from it, so it holds one empty type.
namespace Windows.ApplicationModel.Resources.Core
{
    public sealed class ResourceContext
    {
    }
}
