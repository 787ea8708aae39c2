/*
 * Shows one page of a catalog list at a time in a DataGrid by clearing its Items and adding that
 * page's rows. The list is held by reference, so after it changes, UpdatePageValues must recompute
 * the page count before navigating. Navigation keeps currentpage within 1..pagecount. Gotopage
 * sends page 1 and the last page to firstpage and lastpage, which handle short pages.
 */
using System;
using System.Windows.Controls;
using System.Collections.Generic;

namespace selfserviceportal
{   
    class pagenavigation
    {
        int pagesize;
        int pagecount;
        int currentpage;
        DataGrid tableview;
        object obj;
        List<global_data.swCatalog> sourcetable;
        
        //Constructor
        public pagenavigation(List<global_data.swCatalog> sourcetable, ref DataGrid tableview, object obj, int pagesize)
        {
            this.sourcetable = sourcetable;
            this.tableview = tableview;    
            this.obj = obj;
            this.pagesize = pagesize;            
            this.currentpage = 1;
            // The page count is Count/pagesize rounded up, with a minimum of 1. Example: 25 rows
            // at 10 per page gives 2, plus 1 for the remainder, so 3 pages. Five rows or an empty
            // list give 1 page.
            if (sourcetable.Count / pagesize > 0)
            {
                this.pagecount = sourcetable.Count / pagesize;
                if((sourcetable.Count % pagesize)!= 0)
                {
                    this.pagecount++;
                }
            }
            else
            {
                this.pagecount = 1;
            }
        }
       
        //Returns page count
        public int GetpageCount()
        {
            return this.pagecount; 
        }

        //Returns current page
        public int GetCurrentpage()
        {
            return this.currentpage;
        }

        /// <summary>
        /// Recomputes pagecount the same way as the constructor and resets to page 1, but does not
        /// repaint the grid. Call firstpage afterwards to show the new data.
        /// </summary>
        public void UpdatePageValues()
        {
            this.currentpage = 1;
            if (sourcetable.Count / pagesize > 0)
            {
                this.pagecount = sourcetable.Count / pagesize;
                if ((sourcetable.Count % pagesize) != 0)
                {
                    this.pagecount++;
                }
            }
            else
            {
                this.pagecount = 1;
            }
        }

        //Load first page
        public void firstpage()
        {            
            this.currentpage = 1;  //Current page is 1
            this.tableview.Items.Clear();
            global_data.swCatalog row;
            Int32 lastrowindex;
            // Shows rows 0 to min(Count, pagesize)-1. An empty list leaves the grid cleared.
            if (this.sourcetable.Count > pagesize)
            {
                lastrowindex = pagesize;
            }
            else
            {
                lastrowindex = this.sourcetable.Count;
            }
            if (lastrowindex > 0)
            {
                for (int i = 0; i < lastrowindex; i++)
                {
                    row = this.sourcetable[i];
                    this.tableview.Items.Add(row);
                }
                this.tableview.Items.Refresh();
            }
        }

        //Load last page
        public void lastpage()
        {  
            this.currentpage = this.pagecount;  //Current page is set to last page count
            this.tableview.Items.Clear();
            global_data.swCatalog row;
            Int32 lastrowindex = 0, firstrowindex = 0;
            // Example with 25 rows at 10 per page: firstrowindex is (3-1)*10 = 20, so rows 20–24
            // are shown. With a single page, all rows are shown.
            if (this.sourcetable.Count > pagesize && this.pagecount > 1 )
            {
                firstrowindex = (this.pagecount - 1) * pagesize;
                lastrowindex = this.sourcetable.Count;
            }
            else
            {
                firstrowindex = 0;
                lastrowindex = this.sourcetable.Count;
            }

            if (lastrowindex > 0)
            {
                for (int i = firstrowindex; i < lastrowindex; i++)
                {
                    row = this.sourcetable[i];
                    this.tableview.Items.Add(row);
                }
                this.tableview.Items.Refresh();
            }            
        }

        public void Gotopage(int pageno)
        {
            if (pageno == 1)
            {
                firstpage();
            }
            else if (pageno == this.pagecount)
            {
                lastpage();
            }
            else
            {
                this.tableview.Items.Clear();
                this.currentpage = pageno;   //Current page is set 
                global_data.swCatalog row;
                Int32 lastrowindex = 0, firstrowindex = 0;
                // Pages that reach this branch lie strictly between the first and last page, so
                // they are full. Example: page 2 at size 10 covers indices 10–19.
                firstrowindex = (pageno - 1) * pagesize;                
                lastrowindex = pageno * pagesize;

                if (lastrowindex > 0)
                {
                    for (int i = firstrowindex; i < lastrowindex; i++)
                    {
                        row = this.sourcetable[i];
                        this.tableview.Items.Add(row);
                    }                    
                }
                this.tableview.Items.Refresh();
                
            }
        }

        //Load previous page
        public void GotoPrevious()
        {
            // Does nothing on page 1.
            if ((this.currentpage - 1) != 0)
            {
                Gotopage(this.currentpage - 1);
            }
        }

        //Load next page
        public void GotoNext()
        {
            // Does nothing on the last page.
            if ((this.currentpage + 1) <= this.pagecount)
            {
                Gotopage(this.currentpage + 1);
            }
        }
    }
}
