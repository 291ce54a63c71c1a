namespace PriroNia.Model
{
    /// <summary>
    /// Base of the providers that answer the page's calls; mClassName is the provider class name
    /// that FunctionDispatcher routes an operation to.
    /// </summary>
    public abstract class IFunctionProviderBase
    {
        public string mClassName;

        public abstract string CallCSharpFromJs(object protocol);
    }
}
