/*
 * Identifies message kinds: scan and ads request/response pairs plus server close, with Undefined
 * as value zero.
 */
using Newtonsoft.Json;
using Google.Protobuf;

namespace CommonStructuresNET
{
    public enum ContentScanAdsId
    {
        Undefined,
        ScanRequest,
        ScanResponse,
        AdsReqeuest,
        AdsResponse,
        CloseServer,
    }

}
