/*
 * Reads events from a named Windows event log that match one provider and one event ID, using an
 * XPath query through EventLogReader. Results come back as a list, oldest or newest first,
 * optionally capped at a count. Errors are logged, and whatever was read before the error is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.Eventing.Reader;

namespace AgentUtil
{
    class EventsUtil
    {
        /// <summary>
        /// A noOfEvents below zero means no limit, and a noOfEvents of zero returns an empty list
        /// because the first record read hits the break.
        /// </summary>
        public static List<EventRecord> GetEvents(string logName, string sourceName, int eventId, bool isNewestFirst, int noOfEvents = -1)
        {
            var query = string.Empty;
            EventLogQuery log = null;
            EventRecord eventData = null;
            var eventsList = new List<EventRecord>();

            try
            {
                // The source name and ID are placed into the XPath text as given; for example,
                // source Foo with ID 7 gives *[System[Provider[@Name='Foo'] and (EventID=7)]].
                query = string.Format("*[System[Provider[@Name='{0}'] and (EventID={1})]]",
                                                                         sourceName, eventId);
                LoggerUtil.InfoLog("GetEvents : query : {0}", query);

                log = new EventLogQuery(logName, PathType.LogName, query);
                // Setting ReverseDirection to true makes the reader start from the newest matching
                // record.
                log.ReverseDirection = isNewestFirst;

                using (EventLogReader eventLogReader = new EventLogReader(log))
                {
                    while ((eventData = eventLogReader.ReadEvent()) != null)
                    {
                        if (noOfEvents < 0)
                        {
                            eventsList.Add(eventData);
                        }
                        else if (eventsList.Count < noOfEvents)
                        {
                            eventsList.Add(eventData);
                        }
                        else
                        {
                            // With a limit of 3, the fourth record read finds Count already at 3
                            // and stops, so at most 3 records are kept.
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("GetConversionStatus : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            return eventsList;
        }
    }
}
