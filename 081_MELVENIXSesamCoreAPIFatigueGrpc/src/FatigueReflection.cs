/*
 * Builds the protobuf file descriptor for the fatigue messages once, in the static constructor,
 * and exposes it through Descriptor. Each message class looks up its own descriptor here by index,
 * as ExecutionOptions does with MessageTypes[0]. The order of the type entries registered below
 * must therefore match the order of message types inside the encoded descriptor.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace MELVENIX.Sesam.Core.API.Fatigue.Grpc {

/// <summary>Holder for reflection information generated from Protos/fatigue.proto</summary>
public static class FatigueReflection {
    #region Descriptor
    /// <summary>
    /// The null-forgiving initializer only silences the nullable warning. The runtime runs the
    /// static constructor before the first read of Descriptor, so callers see the built descriptor
    /// unless that constructor threw.
    /// </summary>
    private static pbr::FileDescriptor descriptor = null!;
    public static pbr::FileDescriptor Descriptor {
    get { return descriptor; }
    }
    
    static FatigueReflection() {
    // The serialized descriptor is stored as Base64 text split across several literals. These are
    // joined and decoded into the raw bytes that FromGeneratedCode parses.
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
      "ChRQcm90b3MvZmF0aWd1ZS5wcm90bxIHZmF0aWd1ZSJhChBFeGVjdXRpb25P",
      "cHRpb25zEhgKEFdvcmtpbmdEaXJlY3RvcnkYASABKAkSGwoTRGVncmVlT2ZQ",
      "YXJhbGxlbGlzbRgCIAEoBRIWCg5WZXJib3NlTG9nZ2luZxgDIAEoCCL3AgoU",
      "RmF0aWd1ZUFuYWx5c2lzSW5wdXQSKgoHT3B0aW9ucxgBIAEoCzIZLmZhdGln",
      "dWUuRXhlY3V0aW9uT3B0aW9ucxIaChJJbnB1dFJvb3REaXJlY3RvcnkYAiAB",
      "KAkSFwoPU2VzdHJhSW5wdXRGaWxlGAMgASgJEhEKCU1vZGVsRmlsZRgEIAEo",
      "CRIQCghMb2FkRmlsZRgFIAEoCRIcChRTY3JlZW5pbmdDb21tYW5kRmlsZRgG",
      "IAEoCRIaChJIb3RTcG90Q29tbWFuZEZpbGUYByABKAkSGgoSU2NyZWVuaW5n",
      "TW9kZWxGaWxlGAggASgJEhgKEEhvdFNwb3RNb2RlbEZpbGUYCSABKAkSFAoM",
      "U25DdXJ2ZXNQYXRoGAogASgJEh8KF1VzZXJEZWZpbmVkU25DdXJ2ZXNQYXRo",
      "GAsgASgJEhkKEVJ1blNjcmVlbmluZ0NoZWNrGAwgASgIEhcKD1J1bkhvdFNw",
      "b3RDaGVjaxgNIAEoCCJECgxUYXNrUHJvZ3Jlc3MSDgoGVGFza0lkGAEgASgJ",
      "EhEKCUNvbXBsZXRlZBgCIAEoBRIRCglSZW1haW5pbmcYAyABKAUiIwoRV29y",
      "a1N0YXR1c1JlcXVlc3QSDgoGV29ya0lkGAEgASgJIokBCg5Xb3JrU3RhdHVz",
      "SW5mbxIOCgZXb3JrSWQYASABKAkSDwoHTWVzc2FnZRgCIAEoCRISCgpTdGF0",
      "dXNDb2RlGAMgASgFEhUKDVRvdGFsUHJvZ3Jlc3MYBCABKAESKwoMVGFza1By",
      "b2dyZXNzGAUgAygLMhUuZmF0aWd1ZS5UYXNrUHJvZ3Jlc3My4wEKDkZhdGln",
      "dWVTZXJ2aWNlEj0KA1J1bhIdLmZhdGlndWUuRmF0aWd1ZUFuYWx5c2lzSW5w",
      "dXQaFy5mYXRpZ3VlLldvcmtTdGF0dXNJbmZvEkQKDUdldFdvcmtTdGF0dXMS",
      "Gi5mYXRpZ3VlLldvcmtTdGF0dXNSZXF1ZXN0GhcuZmF0aWd1ZS5Xb3JrU3Rh",
      "dHVzSW5mbxJMChNHZXRXb3JrU3RhdHVzU3RyZWFtEhouZmF0aWd1ZS5Xb3Jr",
      "U3RhdHVzUmVxdWVzdBoXLmZhdGlndWUuV29ya1N0YXR1c0luZm8wAUIiqgIf",
      "RE5WLlNlc2FtLkNvcmUuQVBJLkZhdGlndWUuR3JwY2IGcHJvdG8z"));
      // The empty array declares no dependency on other proto files, and the outer entry's nulls
      // mean no file-level enums or extensions. Each inner GeneratedClrTypeInfo binds one message
      // to its CLR type, its static parser and its property names, which must follow the field
      // order in the descriptor so that reflection and JSON formatting reach the right accessors.
      // The trailing nulls mean that message has no oneofs, nested enums, extensions or nested
      // types.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.ExecutionOptions), global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.ExecutionOptions.Parser, new[]{ "WorkingDirectory", "DegreeOfParallelism", "VerboseLogging" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.FatigueAnalysisInput), global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.FatigueAnalysisInput.Parser, new[]{ "Options", "InputRootDirectory", "SestraInputFile", "ModelFile", "LoadFile", "ScreeningCommandFile", "HotSpotCommandFile", "ScreeningModelFile", "HotSpotModelFile", "SnCurvesPath", "UserDefinedSnCurvesPath", "RunScreeningCheck", "RunHotSpotCheck" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.TaskProgress), global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.TaskProgress.Parser, new[]{ "TaskId", "Completed", "Remaining" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusRequest), global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusRequest.Parser, new[]{ "WorkId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusInfo), global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusInfo.Parser, new[]{ "WorkId", "Message", "StatusCode", "TotalProgress", "TaskProgress" }, null, null, null, null)
          }));
    }
    #endregion
}

}

#endregion Designer generated code
