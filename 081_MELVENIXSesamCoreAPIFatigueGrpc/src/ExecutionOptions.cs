/*
 * Holds the three execution settings (working directory, parallelism count, verbose flag) as a
 * protobuf message, and handles its binary encoding, decoding, merging, copying and equality. A
 * value is written to the wire only when it differs from its default: an empty string, 0 or false.
 * Reading takes the mirror path through InternalMergeFrom. Tags the class does not know are kept
 * in _unknownFields and written back out, so they survive a read and write round trip. Equality,
 * hashing, size and merge all follow the same rule of skipping default values.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace MELVENIX.Sesam.Core.API.Fatigue.Grpc {

#region Messages

[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class ExecutionOptions : pb::IMessage<ExecutionOptions>
    , pb::IBufferMessage
{
  /// <summary>
  /// One shared parser whose factory makes an empty instance for each parse, which decoding then
  /// fills through MergeFrom.
  /// </summary>
  private static readonly pb::MessageParser<ExecutionOptions> _parser = new pb::MessageParser<ExecutionOptions>(() => new ExecutionOptions());
  /// <summary>
  /// Collects fields with unknown tags read from input. It stays null until the first such field
  /// arrives, so every use below checks for null or goes through UnknownFieldSet helpers that
  /// accept null.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public static pb::MessageParser<ExecutionOptions> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    // Index 0 only holds while ExecutionOptions stays the first message type in the file
    // descriptor built by FatigueReflection.
    get { return global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.FatigueReflection.Descriptor.MessageTypes[0]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public ExecutionOptions() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public ExecutionOptions(ExecutionOptions other) : this() {
    workingDirectory_ = other.workingDirectory_;
    degreeOfParallelism_ = other.degreeOfParallelism_;
    verboseLogging_ = other.verboseLogging_;
    // The string can be shared because strings are immutable, but the unknown field set is cloned
    // so the copy and the source never share a mutable set.
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public ExecutionOptions Clone() {
    return new ExecutionOptions(this);
  }

  /// <summary>Field number for the "WorkingDirectory" field.</summary>
  public const int WorkingDirectoryFieldNumber = 1;
  /// <summary>
  /// Starts empty rather than null, and the setter rejects null, so the Length checks below never
  /// need a null test.
  /// </summary>
  private string workingDirectory_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  /// <summary>
  /// Working directory for the execution
  /// </summary>
  public string WorkingDirectory {
    get { return workingDirectory_; }
    set {
      // Throws ArgumentNullException on null. To clear the value, assign an empty string, which is
      // also what stops the field from being written.
      workingDirectory_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "DegreeOfParallelism" field.</summary>
  public const int DegreeOfParallelismFieldNumber = 2;
  private int degreeOfParallelism_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  /// <summary>
  /// How many cores to be used for execution, 0=default
  /// </summary>
  public int DegreeOfParallelism {
    get { return degreeOfParallelism_; }
    set {
      degreeOfParallelism_ = value;
    }
  }

  /// <summary>Field number for the "VerboseLogging" field.</summary>
  public const int VerboseLoggingFieldNumber = 3;
  private bool verboseLogging_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  /// <summary>
  /// Enable verbose logging during execution
  /// </summary>
  public bool VerboseLogging {
    get { return verboseLogging_; }
    set {
      verboseLogging_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override bool Equals(object other) {
    // A null or a different type becomes null through the as cast, which the typed overload then
    // reports as not equal.
    return Equals(other as ExecutionOptions);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public bool Equals(ExecutionOptions other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // String inequality here compares by ordinal value, not by reference.
    if (WorkingDirectory != other.WorkingDirectory) return false;
    if (DegreeOfParallelism != other.DegreeOfParallelism) return false;
    if (VerboseLogging != other.VerboseLogging) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override int GetHashCode() {
    // Default-valued fields leave the hash untouched, so two empty messages both hash to 1, which
    // agrees with Equals.
    int hash = 1;
    if (WorkingDirectory.Length != 0) hash ^= WorkingDirectory.GetHashCode();
    if (DegreeOfParallelism != 0) hash ^= DegreeOfParallelism.GetHashCode();
    if (VerboseLogging != false) hash ^= VerboseLogging.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    output.WriteRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    if (WorkingDirectory.Length != 0) {
      // Tag 10 is field 1 with the length-delimited wire type: (1 << 3) | 2.
      output.WriteRawTag(10);
      output.WriteString(WorkingDirectory);
    }
    if (DegreeOfParallelism != 0) {
      // Tag 16 is field 2 with the varint wire type: (2 << 3) | 0.
      output.WriteRawTag(16);
      output.WriteInt32(DegreeOfParallelism);
    }
    if (VerboseLogging != false) {
      // Tag 24 is field 3 with the varint wire type: (3 << 3) | 0.
      output.WriteRawTag(24);
      output.WriteBool(VerboseLogging);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public int CalculateSize() {
    int size = 0;
    if (WorkingDirectory.Length != 0) {
      // One tag byte plus the length prefix plus the UTF-8 bytes. For example, "ab" costs 1 + (1 +
      // 2) = 4 bytes.
      size += 1 + pb::CodedOutputStream.ComputeStringSize(WorkingDirectory);
    }
    if (DegreeOfParallelism != 0) {
      // A value of 4 costs 1 + 1 = 2 bytes. A negative value is sign-extended to a 10-byte varint,
      // so it costs 11 bytes.
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(DegreeOfParallelism);
    }
    if (VerboseLogging != false) {
      // One tag byte plus one byte for the encoded true.
      size += 1 + 1;
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void MergeFrom(ExecutionOptions other) {
    if (other == null) {
      return;
    }
    // Only non-default values overwrite this instance. Merging a message whose DegreeOfParallelism
    // is 0 therefore leaves the current value unchanged, and a merge can never reset a field to
    // its default.
    if (other.WorkingDirectory.Length != 0) {
      WorkingDirectory = other.WorkingDirectory;
    }
    if (other.DegreeOfParallelism != 0) {
      DegreeOfParallelism = other.DegreeOfParallelism;
    }
    if (other.VerboseLogging != false) {
      VerboseLogging = other.VerboseLogging;
    }
    // Combines both unknown field sets. The result stays null if both are null.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    // Hands off to InternalMergeFrom through the buffer-based parse path. Fields already set are
    // overwritten only by fields present in the input.
    input.ReadRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
    // Wire type 4 marks the end of a group. Returning here stops the loop and hands control back
    // to the reader that opened the group.
    if ((tag & 7) == 4) {
      // Abort on any end group tag.
      return;
    }
    switch(tag) {
        default:
          // Any unrecognised tag is stored rather than skipped, so InternalWriteTo emits it again.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 10: {
          // If a tag repeats in the input, the last occurrence wins because each read simply
          // overwrites the field.
          WorkingDirectory = input.ReadString();
          break;
        }
        case 16: {
          DegreeOfParallelism = input.ReadInt32();
          break;
        }
        case 24: {
          VerboseLogging = input.ReadBool();
          break;
        }
      }
    }
  }

}
#endregion

}

#endregion Designer generated code
