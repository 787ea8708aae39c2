/*
 * Shared timeouts: five seconds for server-responsiveness checks, fifteen for
 * InitializeCodeCheckTimeout.
 */
using System;

namespace AgentUtil
{
    public static class NetMQConstants
    {
        public static readonly TimeSpan ServerResponseCheckTimeout = TimeSpan.FromSeconds(5);
        public static readonly TimeSpan InitializeCodeCheckTimeout = TimeSpan.FromSeconds(15);
    }
}
