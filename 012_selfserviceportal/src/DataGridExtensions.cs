/*
 * Helpers that find rows and cells in a WPF DataGrid whose containers may not exist yet because of
 * virtualization. Each lookup asks the ItemContainerGenerator first; on null, it updates layout or
 * scrolls the item into view and asks again. GetCell uses GetVisualChild to reach the row's cell
 * presenter.
 */
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System;

namespace selfserviceportal
{
internal static class DataGridExtensions
{
    /// <summary>
    /// Depth-first search that returns the first visual descendant of type T, testing each child
    /// before its subtree, or null if there is none.
    /// </summary>
    public static T GetVisualChild<T>(Visual parent) where T : Visual
     {
     
        T child = default(T);
     
        int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
     
        for (int i = 0; i < numVisuals; i++)
        {
           Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
           child = v as T;
           if (child == null)
           {
              child = GetVisualChild<T>(v);
           }
           if (child != null)
           {
              break;
           }
        }
     
        return child;
     } 
	  
	public static DataGridRow GetSelectedRow(this DataGrid grid)
	{
		// The result is null when the selected item has no generated container, such as a row
		// scrolled out of a virtualized view.
		return (DataGridRow)grid.ItemContainerGenerator.ContainerFromItem(grid.SelectedItem);
	}

    

	  public static DataGridRow GetRow(this DataGrid grid, int index)
	  {
	     dclogger.InfoLog("Inside GetRow method ");
            DataGridRow row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);
	     if (row == null)
	     {
                  dclogger.InfoLog("GetRow : Row is Null " );
	        // may be virtualized, bring into view and try again
	        grid.UpdateLayout();
	        // grid.Items[index] throws for an index outside the item range, so callers must pass a
	        // valid one.
	        grid.ScrollIntoView(grid.Items[index]);
	        row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);
	     }
	     dclogger.InfoLog("End of  GetRow method "); 
	     return row;
     }
	  
	public static DataGridCell GetCell(this DataGrid grid, DataGridRow row, int column)
	  {
           // Any exception inside is caught and null is returned, as it also is when row is null.
           try
           {
                dclogger.InfoLog("Inside GetCell method ");
                if (row != null)
     		{
     		   DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(row);
     		   if (presenter == null)
     		   {
                               dclogger.InfoLog("GetCell : presenter is Null");
     		      // Scrolling the row and column into view lets WPF generate the presenter for the
     		      // second search.
     		      grid.ScrollIntoView(row, grid.Columns[column]);
     		      presenter = GetVisualChild<DataGridCellsPresenter>(row);
     		   }
     		   // try to get the cell but it may possibly be virtualized
     		   return (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
     		} 
                dclogger.InfoLog("End of GetCell method ");
           }catch(Exception){}
     		return null;
	  }  
          

        /// <summary>
        /// Returns the first row, in index order, whose swCatalog item has a PackID_ConfigType that
        /// String.Compare finds equal to searchvalue. Matching happens only when obj is a
        /// swCatalog, and columnName is only logged.
        /// </summary>
        public static DataGridRow GetRowBasedOnValue(this DataGrid grid, Object obj, string columnName, string searchvalue)
        {
             int rowcount = grid.Items.Count;
             // row2 is a fresh, detached row returned instead of null when nothing matches or a
             // container can't be produced, so callers can't test the result for null.
             DataGridRow row = new DataGridRow();
             DataGridRow row2 = new DataGridRow(); 


             dclogger.InfoLog("Inside GetRowBasedOnValue method ");
             dclogger.InfoLog("GetRowBasedOnValue : Column Name and search value are  " + columnName + "  " + searchvalue);
             for (int i = 0; i < rowcount; i++)
             {
                  row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(i);
                  if (row == null)
	          {
                       dclogger.InfoLog("Retrieved row is null"); 
                       grid.UpdateLayout();
	               grid.ScrollIntoView(grid.Items[i]);
	               row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(i);	                        
	          }

                  if (obj is global_data.swCatalog)
                  {
                    if (row != null)
                    {
                        if (String.Compare(((global_data.swCatalog)row.Item).PackID_ConfigType, searchvalue) == 0)
                        {
				dclogger.InfoLog("GetRowBasedOnValue : Value Found");
                                dclogger.InfoLog("End of GetRowBasedOnValue method ");

                                return row;
				
                        }                                                
                    }
                    else
                        return row2;
                  }
             } 
            dclogger.InfoLog("End of GetRowBasedOnValue method ");
            return row2;
        }
}
}
