/*
 * Builds the protobuf file descriptor for the classification messages once per process and exposes
 * it through a static property. The static constructor decodes an embedded base64 descriptor and
 * hands it to FileDescriptor.FromGeneratedCode. Alongside it goes a table that maps one enum,
 * AttributeMatch, and twelve message classes to their CLR types, parsers and property names.
 * Protobuf reflection then uses that table to bind each descriptor field to a generated property.
 * The constructor runs before the first use of this class, so the descriptor is ready on first
 * read.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Edlp.DataClassification {

/// <summary>
/// Classification Proto
/// </summary>
public static class ClassificationReflection {

  #region Descriptor
  /// <summary>
  /// Assigned only in the static constructor and never changed after that.
  /// </summary>
  private static pbr::FileDescriptor descriptor;
  
    /// <summary>
    /// Reading this runs the static constructor first, so a caller never sees an unset value. If
    /// construction throws, the read fails with a TypeInitializationException instead.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
    
      // Returns the same shared instance on every read, so callers can cache it or compare it by
      // reference.
      get { return descriptor; }
  }

  /// <summary>
  /// The runtime runs this exactly once, before the first access to any member of this class.
  /// </summary>
  static ClassificationReflection() {
    // The decoded bytes are a serialized FileDescriptorProto. If the literal is changed into
    // invalid base64, FromBase64String throws a FormatException, and that exception surfaces as a
    // type initializer failure.
    byte[] descriptorData = global::System.Convert.FromBase64String(
        "ChRjbGFzc2lmaWNhdGlvbi5wcm90bxIXRWRscC5EYXRhQ2xhc3NpZmljYXRp" + 
        "b24iugEKDkNsYXNzaWZpY2F0aW9uEkEKDWNvbnRleHRfbWF0Y2gYASABKAsy" + 
        "JS5FZGxwLkRhdGFDbGFzc2lmaWNhdGlvbi5Db250ZXh0TWF0Y2hIAIgBARJB" + 
        "Cg1jb250ZW50X21hdGNoGAIgASgLMiUuRWRscC5EYXRhQ2xhc3NpZmljYXRp" + 
        "b24uQ29udGVudE1hdGNoSAGIAQFCEAoOX2NvbnRleHRfbWF0Y2hCEAoOX2Nv" + 
        "bnRlbnRfbWF0Y2giUQoMQ29udGV4dE1hdGNoEkEKDW1hdGNoZWRfcnVsZXMY" + 
        "ASADKAsyKi5FZGxwLkRhdGFDbGFzc2lmaWNhdGlvbi5Db250ZXh0UnVsZXNN" + 
        "YXRjaCJRCgxDb250ZW50TWF0Y2gSQQoNbWF0Y2hlZF9ydWxlcxgBIAMoCzIq" + 
        "LkVkbHAuRGF0YUNsYXNzaWZpY2F0aW9uLkNvbnRlbnRSdWxlc01hdGNoIroD" + 
        "ChFDb250ZXh0UnVsZXNNYXRjaBIQCghsYWJlbF9pZBgBIAEoBRJFCg9leHRl" + 
        "bnNpb25fbWF0Y2gYAiABKAsyJy5FZGxwLkRhdGFDbGFzc2lmaWNhdGlvbi5F" + 
        "eHRlbnNpb25NYXRjaEgAiAEBEkcKEHdvcmtfYXBwbGljYXRpb24YAyABKAsy" + 
        "KC5FZGxwLkRhdGFDbGFzc2lmaWNhdGlvbi5Xb3JrQXBwbGljYXRpb25IAYgB" + 
        "ARJDCg5lbWFpbF9kb3dubG9hZBgEIAEoCzImLkVkbHAuRGF0YUNsYXNzaWZp" + 
        "Y2F0aW9uLkVtYWlsRG93bmxvYWRIAogBARI/Cgx3ZWJfZG93bmxvYWQYBSAB" + 
        "KAsyJC5FZGxwLkRhdGFDbGFzc2lmaWNhdGlvbi5XZWJEb3dubG9hZEgDiAEB" + 
        "EhwKD2F0dHJpYnV0ZV9tYXRjaBgGIAEoDUgEiAEBQhIKEF9leHRlbnNpb25f" + 
        "bWF0Y2hCEwoRX3dvcmtfYXBwbGljYXRpb25CEQoPX2VtYWlsX2Rvd25sb2Fk" + 
        "Qg8KDV93ZWJfZG93bmxvYWRCEgoQX2F0dHJpYnV0ZV9tYXRjaCLpAQoRQ29u" + 
        "dGVudFJ1bGVzTWF0Y2gSEAoIbGFiZWxfaWQYASABKAUSOgoNcmVnZXhfbWF0" + 
        "Y2hlcxgCIAMoCzIjLkVkbHAuRGF0YUNsYXNzaWZpY2F0aW9uLlJlZ2V4TWF0" + 
        "Y2gSPgoPa2V5d29yZF9tYXRjaGVzGAMgAygLMiUuRWRscC5EYXRhQ2xhc3Np" + 
        "ZmljYXRpb24uS2V5d29yZE1hdGNoEkYKE2ZpbmdlcnByaW50X21hdGNoZXMY" + 
        "BCADKAsyKS5FZGxwLkRhdGFDbGFzc2lmaWNhdGlvbi5GaW5nZXJwcmludE1h" + 
        "dGNoIiIKDkV4dGVuc2lvbk1hdGNoEhAKCHJ1bGVfaWRzGAEgAygFIjIKClJl" + 
        "Z2V4TWF0Y2gSDwoHcnVsZV9pZBgBIAEoBRITCgttYXRjaF9jb3VudBgCIAEo" + 
        "BSI0CgxLZXl3b3JkTWF0Y2gSDwoHcnVsZV9pZBgBIAEoBRITCgttYXRjaF9j" + 
        "b3VudBgCIAEoBSI9ChBGaW5nZXJwcmludE1hdGNoEg8KB3J1bGVfaWQYASAB" + 
        "KAUSGAoQbWF0Y2hfcGVyY2VudGFnZRgCIAEoBSInCg9Xb3JrQXBwbGljYXRp" + 
        "b24SFAoMcHJvZHVjdF9uYW1lGAEgASgJIiAKDUVtYWlsRG93bmxvYWQSDwoH" + 
        "ZG9tYWlucxgBIAMoCSIfCgtXZWJEb3dubG9hZBIQCghob3N0bmFtZRgBIAEo" + 
        "CSpSCg5BdHRyaWJ1dGVNYXRjaBIYChRBVFRSSUJVVEVfTUFUQ0hfTk9ORRAA" + 
        "EiYKIkFUVFJJQlVURV9NQVRDSF9QQVNTV09SRF9QUk9URUNURUQQAUICSANi" + 
        "BnByb3RvMw==");
    // The empty array means this descriptor depends on no other proto files. The outer
    // GeneratedClrTypeInfo declares the top-level enum and the message mappings. Mappings bind by
    // position, so the message entries must follow the order of message types inside the
    // descriptor, and each property-name array must follow its message's field order. The second
    // name array lists oneofs: Classification and ContextRulesMatch put every optional field in
    // its own oneof, while LabelId in ContextRulesMatch has none. Reordering or dropping an entry
    // would misbind fields at reflection time.
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { },
        new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Edlp.DataClassification.AttributeMatch), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Edlp.DataClassification.Classification), global::Edlp.DataClassification.Classification.Parser, new[]{ "ContextMatch", "ContentMatch" }, new[]{ "ContextMatch", "ContentMatch" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Edlp.DataClassification.ContextMatch), global::Edlp.DataClassification.ContextMatch.Parser, new[]{ "MatchedRules" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Edlp.DataClassification.ContentMatch), global::Edlp.DataClassification.ContentMatch.Parser, new[]{ "MatchedRules" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Edlp.DataClassification.ContextRulesMatch), global::Edlp.DataClassification.ContextRulesMatch.Parser, new[]{ "LabelId", "ExtensionMatch", "WorkApplication", "EmailDownload", "WebDownload", "AttributeMatch" }, new[]{ "ExtensionMatch", "WorkApplication", "EmailDownload", "WebDownload", "AttributeMatch" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Edlp.DataClassification.ContentRulesMatch), global::Edlp.DataClassification.ContentRulesMatch.Parser, new[]{ "LabelId", "RegexMatches", "KeywordMatches", "FingerprintMatches" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Edlp.DataClassification.ExtensionMatch), global::Edlp.DataClassification.ExtensionMatch.Parser, new[]{ "RuleIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Edlp.DataClassification.RegexMatch), global::Edlp.DataClassification.RegexMatch.Parser, new[]{ "RuleId", "MatchCount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Edlp.DataClassification.KeywordMatch), global::Edlp.DataClassification.KeywordMatch.Parser, new[]{ "RuleId", "MatchCount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Edlp.DataClassification.FingerprintMatch), global::Edlp.DataClassification.FingerprintMatch.Parser, new[]{ "RuleId", "MatchPercentage" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Edlp.DataClassification.WorkApplication), global::Edlp.DataClassification.WorkApplication.Parser, new[]{ "ProductName" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Edlp.DataClassification.EmailDownload), global::Edlp.DataClassification.EmailDownload.Parser, new[]{ "Domains" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Edlp.DataClassification.WebDownload), global::Edlp.DataClassification.WebDownload.Parser, new[]{ "Hostname" }, null, null, null, null)
          }));
  }
  #endregion
}

}

#endregion Designer generated code
