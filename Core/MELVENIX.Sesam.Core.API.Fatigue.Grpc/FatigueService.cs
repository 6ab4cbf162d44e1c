#pragma warning disable 0414, 1591, 8981
#region Designer generated code

using grpc = global::Grpc.Core;

namespace MELVENIX.Sesam.Core.API.Fatigue.Grpc {
  /// <summary>
  ///Service definition for General Fatigue Endpoints
  /// </summary>
  public static partial class FatigueService
  {
    /// <summary>
    /// Full gRPC service name in "package.Service" form; clients and servers must agree on it
    /// exactly, so changing it breaks calls between builds that differ.
    /// </summary>
    static readonly string __ServiceName = "fatigue.FatigueService";

    /// <summary>
    /// A marshaller is needed for each message type. All of them share the helper serializer and
    /// deserializer and differ only by their parser.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.FatigueAnalysisInput> __Marshaller_fatigue_FatigueAnalysisInput = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.FatigueAnalysisInput.Parser));
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusInfo> __Marshaller_fatigue_WorkStatusInfo = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusInfo.Parser));
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusRequest> __Marshaller_fatigue_WorkStatusRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusRequest.Parser));

    /// <summary>
    /// Unary method. The method name together with __ServiceName forms the wire path, so renaming
    /// it breaks compatibility with existing peers.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.FatigueAnalysisInput, global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusInfo> __Method_Run = new grpc::Method<global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.FatigueAnalysisInput, global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusInfo>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Run",
        __Marshaller_fatigue_FatigueAnalysisInput,
        __Marshaller_fatigue_WorkStatusInfo);

    /// <summary>
    /// Unary single status check. Its request and response marshallers are shared with the
    /// streaming variant.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusRequest, global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusInfo> __Method_GetWorkStatus = new grpc::Method<global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusRequest, global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusInfo>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetWorkStatus",
        __Marshaller_fatigue_WorkStatusRequest,
        __Marshaller_fatigue_WorkStatusInfo);

    /// <summary>
    /// Server-streaming method: one WorkStatusRequest yields any number of WorkStatusInfo messages
    /// until the server completes the call. It uses the same request and response types as
    /// GetWorkStatus, so the two differ only in method type and name.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusRequest, global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusInfo> __Method_GetWorkStatusStream = new grpc::Method<global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusRequest, global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusInfo>(
        grpc::MethodType.ServerStreaming,
        __ServiceName,
        "GetWorkStatusStream",
        __Marshaller_fatigue_WorkStatusRequest,
        __Marshaller_fatigue_WorkStatusInfo);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      // Services[0] assumes this service is the first one declared in the proto file; adding
      // another service before it would make this return the wrong descriptor.
      get { return global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.FatigueReflection.Descriptor.Services[0]; }
    }

    /// <summary>Base class for server-side implementations of FatigueService</summary>
    [grpc::BindServiceMethod(typeof(FatigueService), "BindService")]
    public abstract partial class FatigueServiceBase
    {
      /// <summary>
      /// General Fatigue Methods
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusInfo> Run(global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.FatigueAnalysisInput request, grpc::ServerCallContext context)
      {
        // Answers Unimplemented until a subclass overrides it, so a server that binds the base
        // class still responds with a proper gRPC status instead of failing.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusInfo> GetWorkStatus(global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusRequest request, grpc::ServerCallContext context)
      {
        // Same default as Run: the client gets StatusCode.Unimplemented.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <param name="request">The request received from the client.</param>
      /// <param name="responseStream">Used for sending responses back to the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>A task indicating completion of the handler.</returns>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task GetWorkStatusStream(global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusRequest request, grpc::IServerStreamWriter<global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusInfo> responseStream, grpc::ServerCallContext context)
      {
        // The exception is thrown before anything is written to responseStream, so the client
        // receives no messages, only the Unimplemented status.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

    }

    /// <summary>Client for FatigueService</summary>
    public partial class FatigueServiceClient : grpc::ClientBase<FatigueServiceClient>
    {
      /// <summary>Creates a new client for FatigueService</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public FatigueServiceClient(grpc::ChannelBase channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for FatigueService that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public FatigueServiceClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      protected FatigueServiceClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      protected FatigueServiceClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      /// <summary>
      /// General Fatigue Methods
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusInfo Run(global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.FatigueAnalysisInput request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // The headers, deadline and token overload only wraps its arguments into CallOptions, so
        // all call paths go through the options overload.
        return Run(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusInfo Run(global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.FatigueAnalysisInput request, grpc::CallOptions options)
      {
        // Blocks the calling thread until the response arrives. The null host argument leaves the
        // target to the channel.
        return CallInvoker.BlockingUnaryCall(__Method_Run, null, options, request);
      }
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusInfo> RunAsync(global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.FatigueAnalysisInput request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return RunAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusInfo> RunAsync(global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.FatigueAnalysisInput request, grpc::CallOptions options)
      {
        // Returns without waiting. The caller awaits the response or reads headers and status from
        // the returned call object.
        return CallInvoker.AsyncUnaryCall(__Method_Run, null, options, request);
      }
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusInfo GetWorkStatus(global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetWorkStatus(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusInfo GetWorkStatus(global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusRequest request, grpc::CallOptions options)
      {
        // Blocking variant. It fails with RpcException when the server does not override
        // GetWorkStatus.
        return CallInvoker.BlockingUnaryCall(__Method_GetWorkStatus, null, options, request);
      }
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusInfo> GetWorkStatusAsync(global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetWorkStatusAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusInfo> GetWorkStatusAsync(global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusRequest request, grpc::CallOptions options)
      {
        // Non-blocking variant of GetWorkStatus.
        return CallInvoker.AsyncUnaryCall(__Method_GetWorkStatus, null, options, request);
      }
      /// <summary>
      /// Returns the status.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncServerStreamingCall<global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusInfo> GetWorkStatusStream(global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Delegates to the CallOptions overload. Cancelling the token ends the stream from the
        // client side.
        return GetWorkStatusStream(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Returns the status.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncServerStreamingCall<global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusInfo> GetWorkStatusStream(global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusRequest request, grpc::CallOptions options)
      {
        // The caller reads updates through ResponseStream and should dispose the returned call so
        // the stream is released.
        return CallInvoker.AsyncServerStreamingCall(__Method_GetWorkStatusStream, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      protected override FatigueServiceClient NewInstance(ClientBaseConfiguration configuration)
      {
        // ClientBase uses this to build copies with new configuration, for example through
        // WithHost, so a derived client should override it to keep its own type.
        return new FatigueServiceClient(configuration);
      }
    }

    /// <summary>Creates service definition that can be registered with a server</summary>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public static grpc::ServerServiceDefinition BindService(FatigueServiceBase serviceImpl)
    {
      // Binds all three methods to one implementation. Methods left unoverridden still get
      // registered and answer Unimplemented.
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_Run, serviceImpl.Run)
          .AddMethod(__Method_GetWorkStatus, serviceImpl.GetWorkStatus)
          .AddMethod(__Method_GetWorkStatusStream, serviceImpl.GetWorkStatusStream).Build();
    }

    /// <summary>Register service method with a service binder with or without implementation. Useful when customizing the service binding logic.
    /// Note: this method is part of an experimental API that can change or be removed without any prior notice.</summary>
    /// <param name="serviceBinder">Service methods will be bound by calling <c>AddMethod</c> on this object.</param>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public static void BindService(grpc::ServiceBinderBase serviceBinder, FatigueServiceBase serviceImpl)
    {
      // A null serviceImpl registers the method with no handler, which lets a binder learn the
      // methods without an implementation. A non-null one is bound as a delegate.
      serviceBinder.AddMethod(__Method_Run, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.FatigueAnalysisInput, global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusInfo>(serviceImpl.Run));
      serviceBinder.AddMethod(__Method_GetWorkStatus, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusRequest, global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusInfo>(serviceImpl.GetWorkStatus));
      // The streaming handler needs the ServerStreamingServerMethod delegate type; a unary
      // delegate would not fit the method type declared for this method.
      serviceBinder.AddMethod(__Method_GetWorkStatusStream, serviceImpl == null ? null : new grpc::ServerStreamingServerMethod<global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusRequest, global::MELVENIX.Sesam.Core.API.Fatigue.Grpc.WorkStatusInfo>(serviceImpl.GetWorkStatusStream));
    }

    /// <summary>
    /// The generic static class gives one cached flag per message type.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    private static class __Helper_MessageCache<T>
    {
      /// <summary>
      /// Computed once per message type T and cached in a static field, so the type check is not
      /// repeated for every message.
      /// </summary>
      public static readonly bool IsBufferMessage = global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::Google.Protobuf.IBufferMessage)).IsAssignableFrom(typeof(T));
    }

    /// <summary>
    /// Shared by every marshaller. The message is typed as IMessage, so the same method serves all
    /// the request and response types.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    private static void __Helper_SerializeMessage(global::Google.Protobuf.IMessage message, grpc::SerializationContext context)
    {
      // Messages that implement IBufferMessage are written straight into the transport buffer,
      // which avoids allocating an intermediate byte array.
      if (message is global::Google.Protobuf.IBufferMessage)
      {
        // The payload length must be set before the buffer writer is used, and it has to match the
        // bytes actually written.
        context.SetPayloadLength(message.CalculateSize());
        global::Google.Protobuf.MessageExtensions.WriteTo(message, context.GetBufferWriter());
        // Complete with no argument finishes a payload that was already written through the buffer
        // writer; calling it before WriteTo would send an empty or cut-off message.
        context.Complete();
        return;
      }
      // Other messages are serialized into a new byte array, which is handed over whole.
      context.Complete(global::Google.Protobuf.MessageExtensions.ToByteArray(message));
    }

    /// <summary>
    /// The parser comes from each message type's static Parser, which is passed in by the
    /// marshaller lambdas.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    private static T __Helper_DeserializeMessage<T>(grpc::DeserializationContext context, global::Google.Protobuf.MessageParser<T> parser) where T : global::Google.Protobuf.IMessage<T>
    {
      // Mirrors the serialize path, so buffer-capable messages parse from the read-only sequence
      // without copying the payload.
      if (__Helper_MessageCache<T>.IsBufferMessage)
      {
        return parser.ParseFrom(context.PayloadAsReadOnlySequence());
      }
      // Other messages parse from a fresh copy of the payload.
      return parser.ParseFrom(context.PayloadAsNewBuffer());
    }

  }
}
#endregion
