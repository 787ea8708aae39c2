using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace agent_troubleshooting_tool
{
    public partial class CircularProgressBar : UserControl
    {
        /// <summary>
        /// This changes the default frame rate of every Timeline in the process to 2, not just this
        /// spinner's.
        /// </summary>
        static CircularProgressBar()
        {
            // FrameRate can only be changed for timelines in media "Trees" so change the default
            Timeline.DesiredFrameRateProperty.OverrideMetadata(typeof(Timeline), new FrameworkPropertyMetadata { DefaultValue = 2 });
        }

        

        public CircularProgressBar()
        {
            this.InitializeComponent();
        }
    }
}
