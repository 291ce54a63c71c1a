// Stand-in for the mshtml COM interop assembly (Microsoft.mshtml): the HTML document interfaces
// that LIDSignInDialog (WPF, compiled but not run here) uses, with only the members it calls.
using System.Collections;

namespace mshtml
{
    public interface HTMLDocumentEvents2_Event
    {
    }

    public interface IHTMLEventObj
    {
    }

    public interface IHTMLDocument2
    {
        IHTMLStyleSheet createStyleSheet(string bstrHref = "", int lIndex = -1);
    }

    public interface IHTMLDocument3
    {
        IHTMLElementCollection getElementsByTagName(string v);
    }

    public interface IHTMLElementCollection : IEnumerable
    {
    }

    public interface IHTMLElement
    {
        IHTMLStyle style { get; }
    }

    public interface IHTMLStyle
    {
        void setAttribute(string strAttributeName, object AttributeValue, int lFlags = 1);
    }

    public interface IHTMLStyleSheet
    {
        string cssText { get; set; }
    }
}
