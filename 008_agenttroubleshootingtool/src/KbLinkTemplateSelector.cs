/*
 * Chooses a cell template per data row: the link template when the configured column holds text
 * starting with "http", otherwise the empty template.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace agent_troubleshooting_tool {
    class KbLinkTemplateSelector : DataTemplateSelector {
        private DataTemplate linkTemplate;
        private DataTemplate emptyTemplate;
        private string columnName;

        public KbLinkTemplateSelector(DataTemplate linkTemplate, DataTemplate emptyTemplate, string columnName) {
            this.linkTemplate = linkTemplate;
            this.emptyTemplate = emptyTemplate;
            this.columnName = columnName;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            DataRowView row = item as DataRowView;
            if (row != null) {
                // A database null arrives as DBNull rather than null, and its ToString() is empty,
                // so such a cell still ends up with the empty template.
                object val = row[columnName];
                if (val != null) {
                    string s = val.ToString().Trim();
                    if (!string.IsNullOrEmpty(s) && s != "--" && s.StartsWith("http")) {
                        return linkTemplate;
                    }
                }
            }
            // Items that are not DataRowView also get this template.
            return emptyTemplate;
        }
    }
}
