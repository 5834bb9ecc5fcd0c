// Stand-in for the mshtml interop assembly, which no package serves. It holds only the members that
// MainWindow.wb_LoadCompleted calls. Each interface is a late-bound dispatch interface with the IID of
// IDispatch, so the document object that the WPF WebBrowser returns on Windows casts to it and each
// member is called by its name.
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport, Guid("00020400-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface HTMLDocument
    {
        IHTMLElement body { get; }

        IHTMLElement documentElement { get; }
    }

    [ComImport, Guid("00020400-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLElement
    {
        int offsetHeight { get; }

        IHTMLStyle style { get; }

        void setAttribute(string strAttributeName, object AttributeValue, int lFlags);
    }

    [ComImport, Guid("00020400-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLStyle
    {
        string overflow { get; set; }
    }
}
