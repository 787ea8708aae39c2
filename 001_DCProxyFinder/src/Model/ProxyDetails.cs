/*
 * Plain holder for one proxy's host, port (the Prot property) and credentials.
 */
namespace DCProxyFinder.Model
{
    class ProxyDetails
    {
        public string ProxyAddress { get; set; }
        public int Prot { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
