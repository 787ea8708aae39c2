/*
 * Holds braced GUID strings, each under a fixed name, as static read-only fields that callers read
 * at run time instead of having them compiled in as constants.
 */
namespace AgentUtil
{
    public static class PortIds
    {
        public static readonly string MedlpSimplex = "{7F12ED93-963C-4989-A3BA-602D787B2E3D}";
        public static readonly string MedlpDuplex = "{37669676-A539-4FAF-BB0E-FBCE2F90B099}";
        public static readonly string MedlpPublisher = "{40CB1477-06E8-4D87-A77D-2B4762DE6033}";
        public static readonly string UemsProcDuplex = "{51AAC13F-A97B-4EA7-9DE5-611822052DA9}";
        public static readonly string OutlookReqRes = "{70187FD1-51B0-4D53-AFAD-633AF6F4D3B5}";
        public static readonly string LorroriaSimplex = "{3C0B6E52-8E1F-4D5A-9C47-2B9E6F1A7D30}";
    }
}
