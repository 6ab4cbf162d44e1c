// Stand-in for the OpenCL binding Cloo, which no registry serves, written from the callers in part 157: it
// reports no OpenCL platform or device, so the callers' CPU paths run. A context cannot be created on it.
using System.Collections.ObjectModel;
using Cloo.Bindings;

namespace Cloo.Bindings
{
    public struct CLProgramHandle
    {
        public IntPtr Value { get; }
    }
}

namespace Cloo
{
    public delegate void ComputeContextNotifier(string errorInfo, IntPtr clDataPtr, IntPtr clDataSize, IntPtr userDataPtr);

    public delegate void ComputeProgramBuildNotifier(CLProgramHandle programHandle, IntPtr notifyDataPtr);

    [Flags]
    public enum ComputeMemoryFlags : long
    {
        None = 0,
        ReadWrite = 1,
        WriteOnly = 2,
        ReadOnly = 4,
        UseHostPointer = 8,
        AllocateHostPointer = 16,
        CopyHostPointer = 32,
    }

    [Flags]
    public enum ComputeCommandQueueFlags : long
    {
        None = 0,
        OutOfOrderExecution = 1,
    }

    public sealed class ComputeDevice
    {
        /// <summary>
        /// Always empty in this stub; in Cloo this is the device name that the OpenCL driver
        /// reports.
        /// </summary>
        public string Name { get; } = "";
    }

    public sealed class ComputePlatform
    {
        /// <summary>No OpenCL platform on this machine.</summary>
        public static ReadOnlyCollection<ComputePlatform> Platforms { get; } = new([]);

        public ReadOnlyCollection<ComputeDevice> Devices { get; } = new([]);
    }

    public sealed class ComputeContextPropertyList(ComputePlatform platform)
    {
        public ComputePlatform Platform { get; } = platform;
    }

    public abstract class ComputeResource : IDisposable
    {
        /// <summary>
        /// Releases nothing in this stub; in Cloo, Dispose frees the OpenCL object that the
        /// resource wraps.
        /// </summary>
        public void Dispose() { }
    }

    public sealed class ComputeContext : ComputeResource
    {
        public ComputeContext(ICollection<ComputeDevice> devices, ComputeContextPropertyList properties, ComputeContextNotifier? notify, IntPtr notifyDataPtr) =>
            throw new NotSupportedException("No OpenCL device is present.");

        public ReadOnlyCollection<ComputeDevice> Devices { get; } = new([]);
    }

    public class ComputeMemory : ComputeResource
    {
    }

    public sealed class ComputeBuffer<T> : ComputeMemory where T : struct
    {
        public ComputeBuffer(ComputeContext context, ComputeMemoryFlags flags, T[] data) => throw new NotSupportedException();

        public ComputeBuffer(ComputeContext context, ComputeMemoryFlags flags, long count) => throw new NotSupportedException();

        public ComputeBuffer(ComputeContext context, ComputeMemoryFlags flags, long count, IntPtr dataPtr) => throw new NotSupportedException();
    }

    public sealed class ComputeEventList : List<object>
    {
    }

    public sealed class ComputeKernel : ComputeResource
    {
        public void SetMemoryArgument(int index, ComputeMemory memory) => throw new NotSupportedException();

        public void SetValueArgument<T>(int index, T value) where T : struct => throw new NotSupportedException();

        public long GetWorkGroupSize(ComputeDevice device) => throw new NotSupportedException();
    }

    public sealed class ComputeProgram : ComputeResource
    {
        public ComputeProgram(ComputeContext context, string source) => throw new NotSupportedException();

        public ReadOnlyCollection<byte[]> Binaries { get; } = new([]);

        public void Build(ICollection<ComputeDevice> devices, string? options, ComputeProgramBuildNotifier? notify, IntPtr notifyDataPtr) => throw new NotSupportedException();

        public ComputeKernel CreateKernel(string functionName) => throw new NotSupportedException();
    }

    public sealed class ComputeCommandQueue : ComputeResource
    {
        public ComputeCommandQueue(ComputeContext context, ComputeDevice device, ComputeCommandQueueFlags properties) => throw new NotSupportedException();

        public void Execute(ComputeKernel kernel, long[]? globalWorkOffset, long[] globalWorkSize, long[]? localWorkSize, ICollection<object>? events) => throw new NotSupportedException();

        public void ReadFromBuffer<T>(ComputeBuffer<T> source, ref T[] destination, bool blocking, ICollection<object>? events) where T : struct => throw new NotSupportedException();

        public void WriteToBuffer<T>(T[] source, ComputeBuffer<T> destination, bool blocking, ICollection<object>? events) where T : struct => throw new NotSupportedException();

        public ComputeDevice Device => throw new NotSupportedException();

        /// <summary>
        /// Returns at once in this stub; in Cloo, Finish blocks until every command on the queue
        /// has completed.
        /// </summary>
        public void Finish() { }
    }
}
