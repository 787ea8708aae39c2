namespace agent_troubleshooting_tool
{
    /// <summary>
    /// The scan steps create it before their HTTP checks; it holds no state of its own.
    /// </summary>
    class http_oper
    {
    }
}
