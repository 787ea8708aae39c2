/*
 * Reads a DLP policy JSON file into a JObject, copies the fields the Outlook add-in uses into an
 * OutlookPolicy, and finds label IDs by fixed label name. GetOutlookPolicyFromDlpPolicy indexes
 * into the JObject that GetDlpPolicyFromFile returns, and the label lookups take a list such as
 * its LabelInfos. No method here catches exceptions, so read, parse and missing-key failures reach
 * the caller.
 */
using CommonStructuresNET;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;

namespace AgentUtil
{
    class PolicyUtil
    {
        public static JObject GetDlpPolicyFromFile(string filePath)
        {
            // Throws if the file cannot be read or its text is not a JSON object.
            return JObject.Parse(File.ReadAllText(filePath));
        }

        public static OutlookPolicy GetOutlookPolicyFromDlpPolicy(JObject dlpPolicy)
        {
            OutlookPolicy policy = new OutlookPolicy();

            // The value is read as a string and then parsed, so policyVersion may be a JSON number
            // or a numeric string. Every key path in this method must exist, or the call throws.
            policy.PolicyVersion = long.Parse(dlpPolicy["policyVersion"].Value<string>());
            policy.ContentPolicyVersion = dlpPolicy["contentPolicyVersion"].Value<string>();
            policy.action = dlpPolicy["dlpLeakPreventRules"]["nativeEmail"].ToObject<PolicyAction>();
            policy.emailDomains = dlpPolicy["dlpBoundary"]["emailDomains"].ToObject<List<EmailDomain>>();
            policy.overRideIfFalsePositive = dlpPolicy["policySettings"]["overRideIfFalsePositive"].Value<bool>();
            policy.justificationInfos = dlpPolicy["dlpGlobalSettings"]["justificationInfo"].ToObject<List<JustificationInfo>>();
            policy.emailAuditConsent = dlpPolicy["Consentsetting"]["emailAuditConsent"].Value<int>();
            policy.LabelInfos = dlpPolicy["dlpGlobalSettings"]["labelInfo"].ToObject<List<LabelInfo>>();
            policy.AutoClassifyBoundaryData = dlpPolicy["policySettings"]["autoClassifyBoundaryData"].ToObject<bool>();

            return policy;
        }

        /// <summary>
        /// Returns the LabelID of the first entry whose name matches "Sensitive" exactly, with case
        /// counted. It returns 0 for an empty list or no match, so 0 also means not found.
        /// </summary>
        public static int GetSensitiveLabelId(List<LabelInfo> labelInfos)
        {
            int LabelId = 0;
            foreach (LabelInfo labelInfo in labelInfos)
            {
                if (labelInfo.LabelName == "Sensitive")
                {
                    LabelId = labelInfo.LabelID;
                    break;
                }
            }
            return LabelId;
        }

        /// <summary>
        /// Same search as GetSensitiveLabelId, but for "Public".
        /// </summary>
        public static int GetPublicLabelId(List<LabelInfo> labelInfos)
        {
            int LabelId = 0;
            foreach (LabelInfo labelInfo in labelInfos)
            {
                if (labelInfo.LabelName == "Public")
                {
                    LabelId = labelInfo.LabelID;
                    break;
                }
            }
            return LabelId;
        }
    }
}
