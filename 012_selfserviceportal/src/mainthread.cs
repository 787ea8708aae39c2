/*
 * Runs installation and catalog-refresh work on a BackgroundWorker, driven by events and a queue
 * held in global_data. start creates the worker. InstallWorker_DoWork initializes SoftwareConfig
 * and then loops. Each time mainthreadnotify is signalled, it either drains installqueue through
 * installSoftware (when queuenotify is set) or rebuilds the catalog through GetSoftwareCatalog
 * (when updatenotify is set). The progress and catalog events tell the UI side when to show or
 * close the progress view and when to refresh its table. exitthread ends the loop after a pass,
 * then SoftwareConfig is uninitialized and InstallWorker_RunCompleted reports any error and
 * closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.ComponentModel;
using System.ComponentModel.Design;
using Microsoft.Win32;
using System.Diagnostics.Eventing;

namespace selfserviceportal 
{   
    class mainthread : software_catalog
    {  
        //Installworker thread for install activity
        private void installSoftware(string PackID_ConfigType)
        {
            string urlToDownload = null;
            long collectionID = 0;
            int packType = 0;
            long packID = 0;
            int iOperation = 0;
            int mode = -1;

            // The ID is quoted into a DataTable.Select filter with single quotes doubled, so an ID
            // containing ' still matches as literal text. If several rows match, the last row's
            // values are used. If none match, the defaults remain: null URL, zero IDs and mode -1.
            DataRow[] dr = global_data.swCatalogtable.Select("PackID_ConfigType = '" + (PackID_ConfigType ?? string.Empty).Replace("'", "''") + "'");
            
            foreach(DataRow dRow in dr)
            {
               urlToDownload = dRow["Packpath"].ToString();
               collectionID = Convert.ToInt64(dRow["CollID"].ToString()); 
               packType = Convert.ToInt32(dRow["PackType"].ToString());
               packID = Convert.ToInt64(dRow["PackID"].ToString());
               iOperation = Convert.ToInt32(dRow["iOperation"].ToString());
               // packMode 1 gives mode 1, and any other value gives -1. Mode 1 later replaces the
               // row's iOperation with 2.
               mode = (1 == Convert.ToInt32(dRow["packMode"].ToString())) ? 1 : -1;
            }

            dclogger.InfoLog("installSoftware : Urltodownload  : " + urlToDownload);
            dclogger.InfoLog("installSoftware : collectionID  : " + collectionID.ToString());
            dclogger.InfoLog("installSoftware : packType (1->computer , 2->user) : " + packType.ToString());
            dclogger.InfoLog("installSoftware : PackID  : " + packID.ToString());
            dclogger.InfoLog("installSoftware : Session ID for install  : " + global_data.gv_CursessionID.ToString());
            // packType 1 targets the machine hive. Every other value, including 0 when no row
            // matched, targets the user hive. Example: packType 2 with packMode 1 calls
            // ProcessSoftwareCatalogInstall with gv_UserHive and operation 2.
            if (mode == -1)
            {
                if (packType == 1)
                {
                    SoftwareConfig.ProcessSoftwareCatalogInstall(global_data.gv_MachineHive, collectionID, packID, urlToDownload, packType, global_data.gv_CursessionID, iOperation);
                }
                else
                {
                    SoftwareConfig.ProcessSoftwareCatalogInstall(global_data.gv_UserHive, collectionID, packID, urlToDownload, packType, global_data.gv_CursessionID, iOperation);
                }
            }
            else
            {
                if (packType == 1)
                {
                    SoftwareConfig.ProcessSoftwareCatalogInstall(global_data.gv_MachineHive, collectionID, packID, urlToDownload, packType, global_data.gv_CursessionID, 2);
                }
                else
                {
                    SoftwareConfig.ProcessSoftwareCatalogInstall(global_data.gv_UserHive, collectionID, packID, urlToDownload, packType, global_data.gv_CursessionID, 2);
                }
            }
        }

        // Function to load the local table : swCatalogtable  with the query and apply if there is any filter strings
        void GetSoftwareCatalog(int sessionID)
        {
            dclogger.InfoLog("GetSoftwareCatalog : For sessionID  : " + sessionID.ToString());
            // CreateSoftwareCataloglist returns 0 on success. Either way, updatenotify and
            // mainthreadnotify are reset so the worker waits again, and Updatecatalognotify is set
            // so the UI refreshes. Only the failure branch adds a warning box.
            if(0 == SoftwareConfig.CreateSoftwareCataloglist(sessionID, install_mode, software_catalog.isUIDconversion))
            {
                
                    try
                    {
                        //Reset the update event once update is finished
                        global_data.updatenotify.Reset();
                    }
                    catch (InvalidOperationException ioe)
                    {
                        dclogger.InfoLog(ioe.Message);
                    }
                    catch (Exception re)
                    {
                        dclogger.InfoLog(re.Message);
                    }
                    dclogger.InfoLog("GetSoftwareCatalog : reset updatenotify done");
                    try
                    {
                        //reset the main event so that other thread for installation can not be started
                        global_data.mainthreadnotify.Reset();
                    }
                    catch (InvalidOperationException ioe)
                    {
                        dclogger.InfoLog(ioe.Message);
                    }
                    catch (Exception re)
                    {
                        dclogger.InfoLog(re.Message);
                    }
                    dclogger.InfoLog("GetSoftwareCatalog :  mainthreadnotify event reset done");                    
                    //Set the event will force UI to update the table infoview
                    global_data.Updatecatalognotify.Set();
                    dclogger.InfoLog("GetSoftwareCatalog : reset Updatecatalognotify done");
                
                
            }
            else
            {
                //Reset the update event once update is finished
                try
                {
                    global_data.updatenotify.Reset();
                }
                catch (InvalidOperationException ioe)
                {
                    dclogger.InfoLog(ioe.Message);
                }
                catch (Exception re)
                {
                    dclogger.InfoLog(re.Message);
                }
                dclogger.InfoLog("GetSoftwareCatalog : reset updatenotify done");
                try
                {
                    //reset the main event so that other thread for installation can not be started
                    global_data.mainthreadnotify.Reset();
                }
                catch (InvalidOperationException ioe)
                {
                    dclogger.InfoLog(ioe.Message);
                }
                catch (Exception re)
                {
                    dclogger.InfoLog(re.Message);
                }
                dclogger.InfoLog("GetSoftwareCatalog :  mainthreadnotify event reset done"); 
                //Set the event will force UI to update the table infoview
                global_data.Updatecatalognotify.Set();
                dclogger.InfoLog("GetSoftwareCatalog : reset Updatecatalognotify done");
                // MessageBox.Show runs on the worker thread and blocks the loop until it is
                // dismissed, so no queued install or refresh starts in the meantime.
                MessageBox.Show(global_data.update_error_message, global_data.info_heading, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            
        }

        
        /************************************
         * method Name:InstallWorker_DoWork
         * Reason     :To do the background task of installation
         ***********************************/

        void InstallWorker_DoWork(object Sender, DoWorkEventArgs e)
        {
            dclogger.InfoLog("InstallWorker_DoWork : Going to load Data dictionary Loaded ");
            // SoftwareConfig.initialize runs once before the loop and Uninitialize once after it,
            // so every install and refresh happens between the two.
            SoftwareConfig.initialize();
            dclogger.InfoLog("InstallWorker_DoWork :  Data dictionary Loaded ");
            for (; ; )
            {
                //Wait to get the MainThread notification
                dclogger.InfoLog("InstallWorker_DoWork : Waiting for mainthreadnotify event");
                // Blocks until mainthreadnotify is set. queuenotify and updatenotify are then
                // polled with zero timeouts to choose the work, and installs take priority over
                // refreshes.
                global_data.mainthreadnotify.WaitOne();
                dclogger.InfoLog("InstallWorker_DoWork :  mainthreadnotify event received");
                if (global_data.queuenotify.WaitOne(0))
                {
                    dclogger.InfoLog("InstallWorker_DoWork :  queuenotify event received");
                    string curUniqueID = null;
                    //Worker thread receives signal to perfrom installation from UI thread
                    if (global_data.installqueue.Count > 0)
                    {
                        Int32 queuecount = global_data.installqueue.Count;
                        dclogger.InfoLog("InstallWorker_DoWork :  queuecount : " + queuecount.ToString());
                        // The queue is drained completely in one pass. Count is rechecked on every
                        // iteration, so items enqueued during an install are handled in the same
                        // pass.
                        while (global_data.installqueue.Count != 0)
                        {
                            //Unique id value is of the format PackID_Config
                            curUniqueID = global_data.installqueue.Dequeue();
                            dclogger.InfoLog("InstallWorker_DoWork :  Unique ID to install : " + curUniqueID);
                            // activeCollnId shows which item is being installed and is set to null
                            // once the queue is empty. The setprogress events frame each install
                            // for the progress view.
                            global_data.activeCollnId = curUniqueID;
                            global_data.setprogressviewnotify.Set();//Show MWD window here
                            dclogger.InfoLog("InstallWorker_DoWork :  setprogressviewnotify event set");
                            installSoftware(curUniqueID);
                            try
                            {
                                //reset the main event so that other thread for installation can not be started
                                global_data.mainthreadnotify.Reset();
                            }
                            catch (InvalidOperationException ioe)
                            {
                                dclogger.InfoLog(ioe.Message);
                            }
                            catch (Exception re)
                            {
                                dclogger.InfoLog(re.Message);
                            }
                            dclogger.InfoLog("InstallWorker_DoWork :  mainthreadnotify event reset done");
                            dclogger.InfoLog("InstallWorker_DoWork : Installation Completed");
                            global_data.setprogressdonenotify.Set();//Set to close MWD window here
                            dclogger.InfoLog("InstallWorker_DoWork :  setprogressdonenotify event set");
                        }
                        global_data.activeCollnId = null;
                    }
                    // exitthread is checked only after an install or refresh pass. Shutdown
                    // therefore needs mainthreadnotify plus one of the work events, and a queued
                    // batch finishes before the loop exits.
                    if (global_data.exitthread.WaitOne(0))
                    {
                        break;
                    }
                    try
                    {
                        // queuenotify is cleared only after the drain. An install request
                        // signalled during the pass is therefore not lost before the queue check
                        // below.
                        global_data.queuenotify.Reset();
                    }
                    catch (InvalidOperationException ioe)
                    {
                        dclogger.InfoLog(ioe.Message);
                    }
                    catch (Exception re)
                    {
                        dclogger.InfoLog(re.Message);
                    }
                    // An item queued after the drain but before the reset above is served on the
                    // next pass.
                    if (global_data.installqueue.Count > 0)
                    {
                        // Setting both events makes the next WaitOne return at once and re-enter
                        // the install branch.
                        global_data.mainthreadnotify.Set();
                        global_data.queuenotify.Set();
                    }
                }
                else if (global_data.updatenotify.WaitOne(0))
                {
                    dclogger.InfoLog("InstallWorker_DoWork :  updatenotify event received");
                    //worker thread signal received to update the UI software catalog table
                    GetSoftwareCatalog(global_data.gv_CursessionID);

                    if (global_data.exitthread.WaitOne(0))
                    {
                        break;
                    }
                }
            }
            dclogger.InfoLog("InstallWorker_DoWork :  exitthread event received");
            SoftwareConfig.Uninitialize();
            dclogger.InfoLog("InstallWorker_DoWork :  Data dictionary UnLoaded ");
        }

        /************************************
         * method Name:InstallWorker_RunCompleted
         * Reason     :To do the closing task
         ***********************************/

        void InstallWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            // e.Error holds any exception thrown out of InstallWorker_DoWork. It is logged and
            // shown before the inherited Close runs.
            if (e.Error != null)
            {
                dclogger.InfoLog("InstallWorker_RunCompleted : " + e.Error.Message);
                MessageBox.Show(e.Error.Message, global_data.info_heading, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            Close();
        }

        /************************************
         * method Name: Start
         * Reason     : Starts the background worker thread for installations
         ***********************************/

        public void start()
        {
            // A new worker is created on each call. DoWork runs on a thread-pool thread, and
            // RunWorkerCompleted is raised through the starting thread's synchronization context
            // when one exists.
            BackgroundWorker InstallWorker = new BackgroundWorker();
            InstallWorker.WorkerSupportsCancellation = true;
            InstallWorker.DoWork += new DoWorkEventHandler(InstallWorker_DoWork);
            InstallWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(InstallWorker_RunCompleted);
           
            if (!InstallWorker.IsBusy)
                InstallWorker.RunWorkerAsync();
            else

                Console.WriteLine("Exception");
            dclogger.InfoLog("Mainthread : installworker thread started..");            
        }
    }
}
