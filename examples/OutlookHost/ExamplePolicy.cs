// The leak-prevention policy of this example: mail action set, one work domain (corp.example),
// the Sensitive label (3), boundary data classified.
using System.IO;

namespace OutlookHost
{
    public static class ExamplePolicy
    {
        public const string Json = @"{ ""policyVersion"": ""42"", ""contentPolicyVersion"": ""7"",
            ""dlpLeakPreventRules"": { ""nativeEmail"": 1 }, ""dlpBoundary"": { ""emailDomains"": [ { ""emailDomainName"": ""corp.example"" } ] },
            ""policySettings"": { ""overRideIfFalsePositive"": false, ""autoClassifyBoundaryData"": true },
            ""dlpGlobalSettings"": { ""justificationInfo"": [], ""labelInfo"": [ { ""LabelName"": ""Public"", ""LabelID"": 1 }, { ""LabelName"": ""Sensitive"", ""LabelID"": 3 } ] },
            ""Consentsetting"": { ""emailAuditConsent"": 1 } }";

        /// <summary>
        /// These repeat policyVersion 42 and the Sensitive LabelID 3 from Json, and the host hands
        /// them to the agent. Change them together with Json.
        /// </summary>
        public const long Version = 42;
        public const int SensitiveLabelId = 3;

        public static string Write(string folder)
        {
            // The file name is fixed, so a second Write to the same folder overwrites the first
            // policy.
            string path = Path.Combine(folder, "dlp_policy.json");
            File.WriteAllText(path, Json);
            return path;
        }
    }
}
