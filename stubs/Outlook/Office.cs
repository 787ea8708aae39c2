// Stand-in for Office's ribbon and command-bar interfaces (Microsoft.Office.Core), which only an
// Office application provides: just what the DLP add-in's ribbon uses.
namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonUI
    {
    }

    public interface IRibbonControl
    {
        object Context { get; }
    }

    public interface CommandBars
    {
        void ExecuteMso(string idMso);
    }
}
