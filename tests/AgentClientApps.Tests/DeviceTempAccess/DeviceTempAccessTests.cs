using System;
using AgentUtil;
using DeviceTempAccess;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AgentClientApps.Tests.DeviceTempAccessTests
{
    public class DeviceTempAccessTests
    {
        [Fact]
        public void TheRequestCarriesEncodedDeviceFieldsAndTheExpiryInMilliseconds()
        {
            DateTime before = DateTime.UtcNow;
            // Built as RequestTab's Send does.
            JObject json = (JObject)JToken.FromObject(new TemporaryAccessRequestData()
            {
                device_instance_path = StringUtil.StringEncode(@"USBSTOR\DISK&VEN_KINGSTON&PROD_DT\0019E06B"),
                duration_time = 180,
                duration_type = 1,
                expiry_time = long.Parse(GlobalVariables.DateTimeToMillisecondsString(DateTime.UtcNow + TimeSpan.FromMinutes(180))),
                product_id = "PROD_DT".ToLowerInvariant(),
                reason = StringUtil.StringEncode("copy the <release> files"),
                supported_device_id = 2,
            });

            // StringEncode turns & < > into XML entities. DIP, PRODID and reason are the
            // serialized names checked.
            Assert.Equal(@"USBSTOR\DISK&amp;VEN_KINGSTON&amp;PROD_DT\0019E06B", (string)json["DIP"]);
            Assert.Equal("prod_dt", (string)json["PRODID"]);
            Assert.Equal("copy the &lt;release&gt; files", (string)json["reason"]);
            long expiry = (long)json["expiry_time"];
            // The request read the clock between the two bounds, so its expiry lies between them
            // (180 min = 10,800,000 ms ahead).
            Assert.InRange(expiry, long.Parse(GlobalVariables.DateTimeToMillisecondsString(before.AddMinutes(180))),
                                   long.Parse(GlobalVariables.DateTimeToMillisecondsString(DateTime.UtcNow.AddMinutes(180))));
        }

        [Fact]
        public void OnlyAJsonCodeFileIsApplied()
        {
            using (TempFolder folder = new TempFolder())
            {
                // Non-JSON text, empty content and a missing file all give null rather than
                // throwing.
                Assert.NotNull(TemporaryAccess.LoadJSON(folder.File("TA.tac", "{\"code\":\"4F2A\",\"expiry\":1797242400000}")));
                Assert.Null(TemporaryAccess.LoadJSON(folder.File("notes.txt", "temporary access please")));
                Assert.Null(TemporaryAccess.LoadJSON(folder.File("empty.tac", "")));
                Assert.Null(TemporaryAccess.LoadJSON(folder.Path + "missing.tac"));
            }
        }
    }
}
