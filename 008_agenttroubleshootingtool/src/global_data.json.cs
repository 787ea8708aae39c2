/*
 * Builds a troubleshooting summary as hand-written JSON text and reads a saved summary back from
 * disk. writeResultAsJson writes one named section per diagnostic area, taken from static tables,
 * strings and flags that this partial class shares. Each table section is passed through
 * RemoveDuplicateRows and then writeJson, which turns every row into one "key" : "value" property.
 * FormatData escapes each value, and the two trim helpers strip a trailing line break or comma.
 * ReadJson loads a JSON file from the common documents folder, restores the last scan time, and
 * may restore AD status, user and machine from the same keys the writer emits.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Dynamic;
using System.ServiceProcess;
using System.Management;
using System.Data;
using System.Linq;
using System.Security.Principal;
using System.DirectoryServices;
using System.Net.Sockets;
using Microsoft.Win32;
using System.Web.Script.Serialization;
using System.Data.SqlClient;


namespace agent_troubleshooting_tool
{
    static partial class global_data
    {
//####################################################################

        public static void writeResultAsJson(StreamWriter sw)
        {
            // With AutoFlush on, each Write goes straight to the underlying stream, so sections
            // already written stay in the output if a later step throws.
            sw.AutoFlush = true;

            // last_scan_time is shared with ReadJson, and this line overwrites it with the current
            // local time as day-month-year and 24-hour time.
            last_scan_time = (DateTime.Now).ToString("dd-MM-yyyy HH:mm:ss");
            sw.Write("{\n\"Agent_Last_Scan\" : \"" + last_scan_time);
            sw.Write("\",");
            sw.Write(Environment.NewLine);
            sw.Write("\"System_Information\" :\n{");
            sw.Write(Environment.NewLine);
            // RemoveDuplicateRows is keyed on a column name, and its returned table replaces the
            // shared field, so later code sees that table too.
            sys_info = global_data.RemoveDuplicateRows(sys_info,"item");
            writeJson(sw, sys_info);
            // Every section except the last closes with "}," because another property follows it
            // in the root object.
            sw.Write("},");
            sw.Write(Environment.NewLine);

        //##############################################################################

            sw.Write("\"Agent_Information\" :\n{");
            sw.Write(Environment.NewLine);
            agent_info = global_data.RemoveDuplicateRows(agent_info,"item");
            writeJson(sw, agent_info);
            sw.Write("},");
            sw.Write(Environment.NewLine);
        //##############################################################################

            sw.Write("\"OS_Image_Details\" :\n{");
            sw.Write(Environment.NewLine);
            image_info = global_data.RemoveDuplicateRows(image_info,"item");
            writeJson(sw, image_info);
            sw.Write("},");
            sw.Write(Environment.NewLine);

        //##############################################################################

            sw.Write("\"OS_Image_Details_from_registry\" :\n{");
            sw.Write(Environment.NewLine);
            reg_image_info = global_data.RemoveDuplicateRows(reg_image_info,"item");
            writeJson(sw, reg_image_info);
            sw.Write("\n},");
            sw.Write(Environment.NewLine);

        //##############################################################################

            sw.Write("\"Notification_Server_Connectivity\" :\n{");
            sw.Write(Environment.NewLine);
            // Connectivity tables are deduplicated on "domain_name" instead of "item".
            tcp_nsclient = global_data.RemoveDuplicateRows(tcp_nsclient,"domain_name");
            writeJson(sw, tcp_nsclient);
            sw.Write("},");
            sw.Write(Environment.NewLine);

        //##############################################################################

            sw.Write("\"Distribution_Server_Connectivity\" :\n{");
            sw.Write(Environment.NewLine);
            sw.Write("\"enabled\" : \"");
            // Only the exact string "yes" counts as available. Any other value takes the else
            // branch, which writes "enabled" as the object's only property with no comma.
            if (global_data.dist_isavailable == "yes")
            {
                sw.Write("yes\",\n");
                // The comma after "Trusted Communication" is valid because writeJson always writes
                // at least one property, the "Data" : "NULL" placeholder when the table is empty.
                if (global_data.SC_Enabled && !global_data.SC_DSCN.Equals(""))
                {
                    sw.Write("\"Trusted Communication\" : \"");
                    sw.Write(global_data.SC_DSCN);
                    sw.Write("\",");
                    sw.Write(Environment.NewLine);
                }
                dist_http = global_data.RemoveDuplicateRows(dist_http,"domain_name");
                writeJson(sw, dist_http);
            }
                
            else
            {
                sw.Write("no\"");
                sw.Write(Environment.NewLine);
            }
            sw.Write("},");
            sw.Write(Environment.NewLine);

        //##############################################################################

            sw.Write("\"Endpoint_Central_Server_Connectivity\" :\n{");
            sw.Write(Environment.NewLine);
            if (global_data.SC_Enabled && !global_data.SC_ServerCN.Equals(""))
            {
                sw.Write("\"Trusted Communication\" : \"");
                sw.Write(global_data.SC_ServerCN);
                sw.Write("\",");
                sw.Write(Environment.NewLine);
            }
            dc_http = global_data.RemoveDuplicateRows(dc_http,"domain_name");
            writeJson(sw, dc_http);
            sw.Write("},");
            // The remote control section is written only when isRDSSupported is set, and its table
            // is not deduplicated. The newline before the WMI section is written in both cases.
            if (isRDSSupported == true)
            {
                sw.Write(Environment.NewLine);
                sw.Write("\"Remote_Control_Gateway_Connectivity\" :\n{");
                sw.Write(Environment.NewLine);
                writeJson(sw, rds_dataTable);
                sw.Write("},");
            }

        //##############################################################################

            sw.Write(Environment.NewLine);
            sw.Write("\"WMI_Connectivity\" :\n{");
            sw.Write(Environment.NewLine);
            wmi_info = global_data.RemoveDuplicateRows(wmi_info,"item");
            writeJson(sw, wmi_info);
            sw.Write("},");
            sw.Write(Environment.NewLine);

        //##############################################################################

            sw.Write("\"Active_Directory_Connectivity\" :\n{");
            sw.Write(Environment.NewLine);
            if (ad_connectivity == true)
            {
                // Domain controller names are written as they are, without FormatData, unlike the
                // other values in this section.
                sw.Write("\"UserDomainControllerName\" : \"");
                sw.Write(userDomainController);
                sw.Write("\",");
                sw.Write(Environment.NewLine);
                sw.Write("\"ComputerDomainControllerName\" : \"");
                sw.Write(computerDomainController);
                sw.Write("\",");
                sw.Write(Environment.NewLine);
                // WriteADData ends its last property with a comma, so "Connectivity" must be
                // written after it.
                WriteADData(sw);
                sw.Write("\"Connectivity\" : \"Success\"\n");
            }
            else
            {
                sw.Write("\"Reason\" : \"");
                // The failure reason goes through FormatData so that quotes or line breaks in the
                // message do not end the JSON string early.
                sw.Write(FormatData(ad_failed_reason));
                sw.Write("\",");
                sw.Write(Environment.NewLine);
                sw.Write("\"Connectivity\" : \"Failed\"\n");
            }
            sw.Write("},");
            sw.Write(Environment.NewLine);

        //##############################################################################

            sw.Write("\"Service\" :\n{");
            sw.Write(Environment.NewLine);
            service_status = global_data.RemoveDuplicateRows(service_status,"name");
            writeJson(sw, service_status);
            sw.Write("},");
            sw.Write(Environment.NewLine);

        //##############################################################################

            sw.Write("\"Process\" :\n{");
            sw.Write(Environment.NewLine);
            process_info = global_data.RemoveDuplicateRows(process_info,"name");
            writeJson(sw, process_info);
            sw.Write("},");
            sw.Write(Environment.NewLine);

        //##############################################################################

            sw.Write("\"Firewall\" :\n{");
            sw.Write(Environment.NewLine);
            if (firewall_status != null)
            {
                // When a status is known, "enabled" is followed by a comma and the firewall rows.
                sw.Write("\"enabled\" : \"");
                sw.Write(firewall_status);
                sw.Write("\",\n");
                firewall_info = global_data.RemoveDuplicateRows(firewall_info,"item");
                writeJson(sw, firewall_info);
            }
            else
            {
                // A null firewall_status writes "Not Available" as the "enabled" property.
                sw.Write("\"enabled\" : \"Not Available\"");
                sw.Write(Environment.NewLine);
            }
            sw.Write("},");
            sw.Write(Environment.NewLine);

        //##############################################################################

            sw.Write("\"Crash\" :\n{");
            sw.Write(Environment.NewLine);
            crash_info = global_data.RemoveDuplicateRows(crash_info,"item");
            writeJson(sw, crash_info);
            // Crash is the last section: it closes both itself and the root object with no comma,
            // so any section added later must come before it.
            sw.Write("}\n}");
        }

        /// <summary>
        /// Makes a value fit inside a JSON string. Null or empty input returns "". Backslashes are
        /// doubled only when the text holds a lone one (a run of odd length, as in
        /// "\\server\share"), and quotes are escaped only when it has no \" yet. This keeps text
        /// that is already escaped from being escaped twice, for example user names re-escaped in
        /// ReadJson. Line breaks are removed, then one trailing line break
        /// and one trailing comma are trimmed.
        /// </summary>
        public static string FormatData(String data)
        {
            if (!String.IsNullOrEmpty(data))
            {
                data.TrimEnd('\\');
                // The regex matches only a backslash run of odd length. When one exists, every
                // backslash is doubled: "a\\b\c" (runs of 2 and 1) becomes "a\\\\b\\c". "a\\b"
                // alone has no odd run and stays unchanged.
                if (System.Text.RegularExpressions.Regex.IsMatch(data, @"(?<!\\)(\\\\)*\\(?!\\)"))
                    data = data.Replace(@"\", @"\\");
                // The check covers the whole string, so 'say "hi"' becomes 'say \"hi\"', while
                // text that already holds one \" keeps all its quotes as they are.
                if (!data.Contains("\\\""))
                    data = data.Replace("\"", "\\\"");
                // Line breaks are dropped, not escaped, so "a\r\nb" becomes "ab".
                data = data.Replace("\n", "").Replace("\r", "");
                data.TrimEnd(' ');
                data = TrimStringNewLineEnd(data);
                data = TrimStringCommaEnd(data);
            }
            else
            {
                data = "";
            }

            return data;
        }
        public static void WriteADData(StreamWriter sw)
        {
            // Each of the six properties ends with a comma and a newline, so the caller must write
            // one more property afterwards. Each value is formatted and then stored back in its
            // shared field, so the field holds the escaped form from then on.
            sw.Write("\"Current_User\" : \"");
            json_current_user = FormatData(json_current_user);
            sw.Write(global_data.json_current_user);
            sw.Write("\",");
            sw.Write(Environment.NewLine);
            sw.Write("\"Current_user_OU\" : \"");
            json_current_user_OU = FormatData(json_current_user_OU);
            sw.Write(global_data.json_current_user_OU);
            sw.Write("\",");
            sw.Write(Environment.NewLine);
            sw.Write("\"Current_user_Groups\" : \"");
            json_current_user_Grp = FormatData(json_current_user_Grp);
            sw.Write(global_data.json_current_user_Grp);
            sw.Write("\",");
            sw.Write(Environment.NewLine);

            //#####################################

            sw.Write("\"Machine_name\" : \"");
            json_machine = FormatData(json_machine);
            sw.Write(global_data.json_machine);
            sw.Write("\",");
            sw.Write(Environment.NewLine);
            sw.Write("\"Machine_OU\" : \"");
            json_machine_OU = FormatData(json_machine_OU);
            sw.Write(global_data.json_machine_OU);
            sw.Write("\",");
            sw.Write(Environment.NewLine);
            sw.Write("\"Machine_Groups\" : \"");
            json_machine_Grp = FormatData(json_machine_Grp);
            sw.Write(global_data.json_machine_Grp);
            sw.Write("\",");
            sw.Write(Environment.NewLine);

            //#####################################
        }
        //####################################################################

        public static void writeJson(StreamWriter sw, scanDataTable table)
        {
            // Each row becomes one property: column 0 is the quoted key, column 1 opens the quoted
            // value, and later columns are appended inside that value after " , ". A row
            // ("a","b","c") writes "a" : "b , c", and a row ("Build","19045") writes "Build" :
            // "19045".
            if (table.Rows.Count > 0)
            {
                string attr = null;
                int count = 0;

                foreach (DataRow row in table.Rows)
                {
                    string final;
                    int column_count = table.Columns.Count;
                    int column_index = 0;
                    foreach (DataColumn col in table.Columns)
                    {
                        final = "";
                        attr = row[col].ToString();
                        attr = FormatData(attr);
                        if (column_index == 1)
                        {
                            final = " : ";
                        }
                        // Columns from index 2 on get a " , " prefix and no quotes of their own,
                        // so they become part of the column 1 string.
                        if (column_index > 1 && column_index != column_count)
                        {
                            final = final + " , ";
                        }
                        if (column_index == 0 || column_index == 1)
                        {
                            final = final + "\"";
                        }
                        final = final + attr;
                        if (column_index == 0)
                        {
                            final = final + "\"";
                        }
                        //##############################

                        final = TrimStringNewLineEnd(final);
                        // For an empty later column, final is just " , ", which this trim removes,
                        // so ("a","b","") writes "a" : "b".
                        final = TrimStringCommaEnd(final);


                        sw.Write(final);

                        column_index = column_index + 1;
                    }
                    count = count + 1;
                    // This closes the value string that column 1 opened.
                    sw.Write("\"");
                    // The comma goes only between rows, so the last property has none and the
                    // caller's closing brace follows validly.
                    if (count < table.Rows.Count)
                        sw.Write(",");
                    sw.Write(Environment.NewLine);
                }
            }
            else
            {
                // An empty table writes a placeholder, so the section object is never empty.
                sw.Write("\"Data\" : \"NULL\"");
                sw.Write(Environment.NewLine);
            }
        }

        //##################################################################################################################################

        public static string TrimStringEnd(string data, string totrim)
        {
            string timed_data = data;
            // Removes one case-insensitive match of totrim from the end, compared with the current
            // culture. A null totrim, or a suffix that does not match, returns data unchanged.
            // data must not be null.
            if (totrim != null && data.EndsWith(totrim, StringComparison.CurrentCultureIgnoreCase))
            {
                timed_data = data.Substring(0, data.Length - totrim.Length);
            }
            return timed_data;
        }
        public static string TrimStringCommaEnd(string data)
        {
            string timed_data = data;
            String trim = "";
            // " , " is tested before ", " and ",", so "x , " loses all three characters and gives
            // "x", while "x, " gives "x". Only one ending is removed.
            if (data.EndsWith(" , ", StringComparison.CurrentCultureIgnoreCase))
            {
                trim = " , ";
            }
            else if (data.EndsWith(", ", StringComparison.CurrentCultureIgnoreCase))
            {
                trim = ", ";
            }
            else if (data.EndsWith(",", StringComparison.CurrentCultureIgnoreCase))
            {
                trim = ",";
            }
            else if (data.EndsWith(" ,", StringComparison.CurrentCultureIgnoreCase))
            {
                trim = " ,";
            }
            // When nothing matched, trim stays "", EndsWith("") is true, and the Substring keeps
            // the whole string.
            if (trim != null && data.EndsWith(trim, StringComparison.CurrentCultureIgnoreCase))
            {
                timed_data = data.Substring(0, data.Length - trim.Length);
            }
            return timed_data;
        }
        public static string TrimStringNewLineEnd(string data)
        {
            string timed_data = data;
            string trim = "";
            // Two-character endings are tested before single ones, so "\r\n" is removed whole.
            // Only one ending goes, so "a\n\n" becomes "a\n".
            if (data.EndsWith("\n\r", StringComparison.CurrentCultureIgnoreCase))
            {
                trim = "\n\r";
            }
            else if (data.EndsWith("\r\n", StringComparison.CurrentCultureIgnoreCase))
            {
                trim = "\r\n";
            }
            else if (data.EndsWith("\r", StringComparison.CurrentCultureIgnoreCase))
            {
                trim = "\r";
            }
            else if (data.EndsWith("\n", StringComparison.CurrentCultureIgnoreCase))
            {
                trim = "\n";
            }
            if (trim != null && data.EndsWith(trim, StringComparison.CurrentCultureIgnoreCase))
            {
                timed_data = data.Substring(0, data.Length - trim.Length);
            }
            return timed_data;
        }
        public static void ReadJson()
        {
            String CurrPath = null;
            String json = null;
            // "NA" stays as the scan time when there is no file or no "Agent_Last_Scan" value.
            last_scan_time = "NA";
            try
            {
                // If the folder lookup throws, CurrPath stays null, File.Exists(null) returns
                // false, and control goes to the else branch.
                string versiondir = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
                CurrPath = versiondir + "\\UEMS_Agent\\Agent_Troubleshoot_Summary.json";
            }
            catch (Exception)
            { 
            }
            if (File.Exists(CurrPath))
            {
                StreamReader sr;
                using (sr = new StreamReader(CurrPath, Encoding.UTF8))
                {
                    json = sr.ReadToEnd();
                }
                sr.Close();
                var jss = new System.Web.Script.Serialization.JavaScriptSerializer();
                // Deserializing to dynamic gives nested dictionaries, indexed below by the section
                // and property names that writeResultAsJson writes.
                swcomplist = jss.Deserialize<dynamic>(json);

                if (swcomplist != null)
                {
                    Logger.USERMSG("Successfully read Touble Shooting data from JSON");

                    if (swcomplist["Agent_Last_Scan"] != null)
                    {
                        last_scan_time = swcomplist["Agent_Last_Scan"];
                    }

                    // Any exception in this block, such as a missing key or a null value, is
                    // swallowed, and fields already set keep the values read so far.
                    try
                    {
                        // Only when Skip_AD_query is set are the AD status, user and machine
                        // restored from the file.
                        if (Skip_AD_query)
                        {
                            string AD_status = swcomplist["Active_Directory_Connectivity"]["Connectivity"];
                            // Only "Success" sets ad_connectivity to true. Any other status leaves
                            // the flag as it was.
                            if (AD_status.CompareTo("Success") == 0)
                                ad_connectivity = true;
                            json_current_user = swcomplist["Active_Directory_Connectivity"]["Current_User"];
                            if (!json_current_user.Contains("\\\\"))
                                json_current_user = json_current_user.Replace(@"\", @"\\");
                            json_current_user.TrimEnd(' ');
                            json_machine = swcomplist["Active_Directory_Connectivity"]["Machine_name"];
                            if (!json_machine.Contains("\\\\"))
                                json_machine = json_machine.Replace(@"\", @"\\");
                            json_machine.TrimEnd(' ');
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else
            {
                // With no summary file, AD connectivity is assumed to be true.
                ad_connectivity = true;
            }

        }
    }
}
