namespace AgentUtil
{
    /// <summary>
    /// Registry based group policy data models
    /// </summary>
    public class GroupPolicyRegData
    {
        /// <summary>
        /// Set registry key that was changed by Group Policy
        /// </summary>
        public string sKey = string.Empty;

        /// <summary>
        /// Set registry value name
        /// </summary>
        public string sValueName = string.Empty;

        /// <summary>
        /// Set value
        /// </summary>
        public byte[] bvalue;

        /// <summary>
        /// Set value type (https://docs.microsoft.com/en-us/dotnet/api/microsoft.win32.registryvaluekind?view=netframework-4.7.2)
        /// </summary>
        public uint uValueType;

        /// <summary>
        /// Sets required data required to load in collection class
        /// </summary>
        /// <param name="key">Registry key</param>
        /// <param name="valueName">Registry value name</param>
        /// <param name="value">Registry value</param>
        /// <param name="valueType">Registry value type</param>
        public GroupPolicyRegData(string key, string valueName, byte[] value, uint valueType)
        {
            // Fields keep the arguments as passed, nulls included. The value stays as raw bytes,
            // so a reader must use uValueType to decide how to interpret it.
            this.sKey = key;
            this.sValueName = valueName;
            this.bvalue = value;
            this.uValueType = valueType;
        }
    }
}
