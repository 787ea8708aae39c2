using System.Collections.Generic;

namespace CommonStructuresNET
{
    /// <summary>
    /// What the leak-prevention rules do with native e-mail; the numbers come from the policy
    /// file. Both names of 0 mean that no action is set.
    /// </summary>
    public enum PolicyAction
    {
        Undefined = 0,
        POLICY_ACTION_INVALID = Undefined,
    }

    public class EmailDomain
    {
        public string emailDomainName;
    }

    public class JustificationInfo
    {
    }

    public class LabelInfo
    {
        public string LabelName;
        public int LabelID;
    }

    /// <summary>
    /// The part of the leak-prevention policy that the Outlook add-in applies.
    /// </summary>
    public class OutlookPolicy
    {
        public long PolicyVersion;
        public string ContentPolicyVersion;
        public PolicyAction action;
        public List<EmailDomain> emailDomains = new List<EmailDomain>();
        public bool overRideIfFalsePositive;
        public List<JustificationInfo> justificationInfos = new List<JustificationInfo>();
        public int emailAuditConsent;
        public List<LabelInfo> LabelInfos = new List<LabelInfo>();
        public bool AutoClassifyBoundaryData;
    }
}
