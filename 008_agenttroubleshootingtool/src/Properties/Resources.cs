namespace agent_troubleshooting_tool.Properties
{
    internal static class Resources
    {
        /// <summary>
        /// A link-styled button (the first child of the grid), loaded with XamlReader.
        /// </summary>
        internal static string linkbutton
        {
            get
            {
                return "<Grid xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">" +
                       "<Button Cursor=\"Hand\"><Button.Template><ControlTemplate TargetType=\"Button\">" +
                       "<TextBlock TextDecorations=\"Underline\"><ContentPresenter/></TextBlock>" +
                       "</ControlTemplate></Button.Template></Button></Grid>";
            }
        }
    }
}
