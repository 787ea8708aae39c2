/*
 * Plain property bag for a server's connection details: its names, primary and secondary IP
 * addresses, protocol, and its plain and secure port numbers.
 */
namespace DCProxyFinder.Model
{
    class ServerInfo
    {
        public string DCLastAccessName { get; set; }
        public string DCServerFlatName { get; set; }
        public string DCServerIPAddress { get; set; }
        public string DCServerName { get; set; }
        public int DCServerPort { get; set; }
        public string DCServerProtocol { get; set; }
        public string DCServerSecIPAddress { get; set; }
        public int DCServerSecurePort { get; set; }
    }
}
