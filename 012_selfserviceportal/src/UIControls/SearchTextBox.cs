using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace UIControls
{
    /// <summary>
    /// The search of a search box: the keys (columns) of the chosen section and the text.
    /// </summary>
    public class SearchEventArgs : RoutedEventArgs
    {
        public List<string> Keys { get; set; }
        public string Keyword { get; set; }

        public SearchEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }
    }

    /// <summary>
    /// A text box with a choice of sections (what to search in) shown beside it; section i searches
    /// KeyList[i]. OnSearch is raised on every change of the text or of the section, and by
    /// RaiseSearchEvent.
    /// </summary>
    public class SearchTextBox : TextBox
    {
        public enum SectionsStyles
        {
            DropDown
        }

        public static readonly RoutedEvent OnSearchEvent =
            EventManager.RegisterRoutedEvent("OnSearch", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SearchTextBox));

        private readonly ComboBox sections = new ComboBox();
        private List<string> sectionsList = new List<string>();
        private int defaultIndex;

        public List<string> KeyList { get; set; }
        public SectionsStyles SectionsStyle { get; set; }

        public List<string> SectionsList
        {
            get { return sectionsList; }
            set
            {
                sectionsList = value;
                sections.ItemsSource = value;
                sections.SelectedIndex = defaultIndex;
            }
        }

        public int DefaultIndex
        {
            get { return defaultIndex; }
            set
            {
                defaultIndex = value;
                sections.SelectedIndex = value;
            }
        }

        public event RoutedEventHandler OnSearch
        {
            add { AddHandler(OnSearchEvent, value); }
            remove { RemoveHandler(OnSearchEvent, value); }
        }

        public SearchTextBox()
        {
            KeyList = new List<string>();
            sections.Width = 130;
            sections.SelectionChanged += (sender, e) => RaiseSearchEvent();
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Puts the section drop-down beside the box, in the panel that holds it.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Panel panel = Parent as Panel;
            if (panel != null && sections.Parent == null)
            {
                panel.Children.Insert(panel.Children.IndexOf(this) + 1, sections);
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            RaiseSearchEvent();
        }

        public void RaiseSearchEvent()
        {
            int section = sections.SelectedIndex < 0 ? defaultIndex : sections.SelectedIndex;
            if (KeyList == null || section < 0 || section >= KeyList.Count)
            {
                return;
            }
            SearchEventArgs args = new SearchEventArgs(OnSearchEvent);
            args.Keys = new List<string> { KeyList[section] };
            args.Keyword = Text;
            RaiseEvent(args);
        }
    }
}
