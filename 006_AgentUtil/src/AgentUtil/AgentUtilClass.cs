namespace AgentUtil
{
    class AgentUtil
    {
        /// <summary>
        /// A file's stored classification counts only for the policy it was made under; with
        /// another policy version the file must be scanned again.
        /// </summary>
        public static bool IsActiveScanRequired(string filePath, Edlp.DataClassification.MetaData metaData, long policyVersion)
        {
            return metaData.PolicyVersion != policyVersion;
        }
    }
}
