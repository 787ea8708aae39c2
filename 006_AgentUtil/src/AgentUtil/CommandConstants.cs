namespace AgentUtil
{
    /// <summary>
    /// Commands of the duplex channel to the agent.
    /// </summary>
    static class CommandConstants
    {
        public const int IsServerResponsive = 1;
        public const int GetScanResult = 2;
    }
}
