/*
 * Sums wave components on an OpenCL device with the CosineSummationCartesian kernel, giving one
 * float result per time step. Initialize runs once: it converts the inputs to float, uploads them,
 * sorts the response headings and pins a host result array for the output buffer. It then binds
 * every kernel argument except 3 and 4 and sizes the work. Each Compute call has an interpolator
 * fill heading-major real and imaginary response tables, uploads them into reusable buffers bound
 * as arguments 3 and 4, runs the kernel and reads the results back into the same array. Dispose,
 * or a failed Initialize, ends the instance's use.
 */
using Cloo;
using MELVENIX.Sesam.RecTool.Core;
using MELVENIX.Sesam.RecTool.Interpolation;
using System;
using System.Linq;
using System.Runtime.InteropServices;


namespace MELVENIX.Sesam.RecTool.Fourier.CL
{
    /// <summary>
    /// Evaluator for GPU computation
    /// </summary>
    public class GPUCosineSummation : IDisposable
    {
        // Implementation-level resources
        private ComputeContext context;
        private ComputeProgram programInterpolation;
        private ComputeKernel interpolationKernel;
        private ComputeCommandQueue commandQueue;
        /// <summary>
        /// Set only after every buffer and argument is in place. Compute refuses to run while it is
        /// false, and Initialize returns early once it is true.
        /// </summary>
        private bool initialized = false;
        /// <summary>
        /// Once true it stays true. Compute then throws ObjectDisposedException, and further
        /// Dispose calls do nothing.
        /// </summary>
        private bool disposed = false;

        // Implementation-level buffers


        ComputeBuffer<float> waveComponentAmplitudeBuffer;
        ComputeBuffer<float> waveComponentPhaseBuffer;
        ComputeBuffer<float> waveComponentFrequencyBuffer;
        ComputeBuffer<float> phaseShiftOnRunningIndexBuffer;
        ComputeBuffer<float> headingDriftAdjustedOnRunningIndexBuffer;
        ComputeBuffer<float> timesBuffer;
        ComputeBuffer<float> resultsBuffer;
        ComputeBuffer<float> responseRealAllHeadingsBuffer;
        ComputeBuffer<float> responseImaginaryAllHeadingsBuffer;
        ComputeBuffer<int>   responseHeadingsPermutationBuffer;
        ComputeBuffer<float> responseHeadingsBuffer;

        // Host-side arrays
        float[] times;
        /// <summary>
        /// Returned directly by Compute, so each call overwrites the values a caller received from
        /// the previous one.
        /// </summary>
        float[] results;  // Re-usable output array
        /// <summary>
        /// Host staging tables of waveComponents * headings floats each. The interpolator refills
        /// them on every Compute before they are uploaded to the two response buffers.
        /// </summary>
        float[] sectorRealValsHeadingMajor;
        float[] sectorImagValsHeadingMajor;
        // Pin the results array to get a direct pointer
        GCHandle pinnedResults;

        // Computation dimensions
        private long workGroupSize;
        /// <summary>
        /// The time-step count rounded up to a multiple of workGroupSize.
        /// </summary>
        private long globalSize;

        private int numberOfResponseHeadings;
        /// <summary>
        /// Deallocates all allocated GPU memory .
        /// </summary>
        ~GPUCosineSummation()
        {
            // Finalizer calls Dispose(false)
            Dispose(false);
        }



        public bool Initialize(
                double[] times,
                double[] phaseShiftsOnRunningIndex,
                double[] waveComponentPhases, 
                double[] waveComponentAmplitudes,
                double[] waveComponentFrequncies,
                double[] headingDriftAdjustedOnRunningIndex,
                double[] responseHeadings)
        {
            // A second call returns true without looking at its new arrays. Changing the inputs
            // takes a new instance.
            if (initialized)
                return true;

            try
            {
                this.times = times.Select(t => (float)t).ToArray();

                // With no device this returns false before any OpenCL object is created. The
                // instance is left uninitialized but not disposed.
                if (!GPU.HasGPU())
                    return false;



                // This exception is caught below like any other. An empty times array therefore
                // makes Initialize dispose the instance and return false instead of throwing to
                // the caller.
                if (times == null || times.Length == 0)
                    throw new ArgumentException("Times array cannot be null or empty");

                // Create compute context with GPU
                var platform = ComputePlatform.Platforms.FirstOrDefault();
                if (platform == null) return false;

                // Must pass the platform to have the context come from the right device - in this case the GPU
                var contextProperties = new ComputeContextPropertyList(platform);


                // The context spans every device of the first platform. The kernel later runs only
                // on the queue of the first device.
                context = new ComputeContext(
                    platform.Devices,
                    contextProperties,
                    null,
                    IntPtr.Zero);

                // Load OpenCL code
                string kernelSource = GPU.GetOclCode("MELVENIX.Sesam.RecTool.Fourier.CL.CosineSummation.cl");

                programInterpolation = new ComputeProgram(context, kernelSource);
                programInterpolation.Build(platform.Devices, null, null, IntPtr.Zero);

                interpolationKernel = programInterpolation.CreateKernel("CosineSummationCartesian");
                // Create command queue
                commandQueue = new ComputeCommandQueue(
                    context,
                    context.Devices[0],
                    ComputeCommandQueueFlags.None);

                // Create buffers and copy data to GPU
                int numberOfSpectralComponents = waveComponentAmplitudes.Count();

                // Releases any buffers still held before new ones are created. It also waits on
                // the queue that was just made.
                DisposeAllBuffers();





                // Prepare Input data: Times, Phases, Amplitudes, Frequencies
                // Create OpenCL buffer objects
                // CL_MEM_COPY_HOST_PTR: Data is copied from host memory to OpenCL memory
                int numberOfTimesteps = times.Length;
                numberOfResponseHeadings = responseHeadings.Length;
                int numberOfWaveComponents = waveComponentAmplitudes.Length;


                // Each of these arrays is uploaded at its own length. None of them is checked here
                // against the component count passed as argument 2.
                phaseShiftOnRunningIndexBuffer = new ComputeBuffer<float>(
                    context,
                    ComputeMemoryFlags.ReadOnly | ComputeMemoryFlags.CopyHostPointer,
                    phaseShiftsOnRunningIndex.Select(x => (float)x).ToArray());

                waveComponentAmplitudeBuffer = new ComputeBuffer<float>(
                       context,
                       ComputeMemoryFlags.ReadOnly | ComputeMemoryFlags.CopyHostPointer,
                       waveComponentAmplitudes.Select(x => (float)x).ToArray());

                waveComponentPhaseBuffer = new ComputeBuffer<float>(
                       context,
                       ComputeMemoryFlags.ReadOnly | ComputeMemoryFlags.CopyHostPointer,
                       waveComponentPhases.Select(x => (float)x).ToArray());

                waveComponentFrequencyBuffer = new ComputeBuffer<float>(
                     context,
                     ComputeMemoryFlags.ReadOnly | ComputeMemoryFlags.CopyHostPointer,
                    waveComponentFrequncies.Select(x => (float)x).ToArray());

                timesBuffer = new ComputeBuffer<float>(
                     context,
                     ComputeMemoryFlags.ReadOnly | ComputeMemoryFlags.CopyHostPointer,
                     this.times);

                headingDriftAdjustedOnRunningIndexBuffer = new ComputeBuffer<float>(
                     context,
                     ComputeMemoryFlags.ReadOnly | ComputeMemoryFlags.CopyHostPointer,
                    headingDriftAdjustedOnRunningIndex.Select(x => (float)x).ToArray() );





                // Sort responseHeadings and create permutation array for wave response buffers
                InterpolationHelpers.GetSortedWithPermutation (out var responseHeadingsSorted, out var responseHeadingsPermutation, responseHeadings, 0, 360);

                // The permutation becomes argument 5, the sorted headings argument 12, and their
                // count argument 13.
                responseHeadingsPermutationBuffer = new ComputeBuffer<int>(
                    context,
                    ComputeMemoryFlags.ReadOnly | ComputeMemoryFlags.CopyHostPointer,
                    responseHeadingsPermutation);


                responseHeadingsBuffer = new ComputeBuffer<float>(
                    context,
                    ComputeMemoryFlags.ReadOnly | ComputeMemoryFlags.CopyHostPointer,
                    responseHeadingsSorted.Select(x => (float)x).ToArray());




                // One float per time step. Its length matches the element count given to the
                // output buffer below.
                results = new float[times.Length];  // OpenCL output buffer

                // Pin the results array to get a direct pointer without copying
                pinnedResults = GCHandle.Alloc(results, GCHandleType.Pinned);

                // The output buffer is created over the pinned array's address rather than from
                // the managed array. The pin keeps that address valid for the buffer's lifetime.
                resultsBuffer = new ComputeBuffer<float>(
                    context,
                    ComputeMemoryFlags.WriteOnly | ComputeMemoryFlags.UseHostPointer,
                    times.Length,
                    pinnedResults.AddrOfPinnedObject());


                

                // Set OpenCL kernel parameters
                // Inputs first
                interpolationKernel.SetMemoryArgument(0, timesBuffer); // time
                // Arguments 3 and 4 are left unset here. Compute binds them to the response
                // buffers before every run.
                interpolationKernel.SetValueArgument(1, numberOfTimesteps);  // devicesCount
                interpolationKernel.SetValueArgument(2, numberOfSpectralComponents);  // spectralComponentsCount

                interpolationKernel.SetMemoryArgument(5, responseHeadingsPermutationBuffer);  // responseHeadingsPermutationBuffer
                interpolationKernel.SetMemoryArgument(6, headingDriftAdjustedOnRunningIndexBuffer);  // headingDriftAdjustedOnRunningIndex

                interpolationKernel.SetMemoryArgument(7, phaseShiftOnRunningIndexBuffer);  // phaseShiftOnRunningIndex
                interpolationKernel.SetMemoryArgument(8, waveComponentAmplitudeBuffer);  // waveComponentAmplitude
                interpolationKernel.SetMemoryArgument(9, waveComponentPhaseBuffer);  // waveComponentPhase
                interpolationKernel.SetMemoryArgument(10, waveComponentFrequencyBuffer);  // waveComponentFrequenncy
                interpolationKernel.SetMemoryArgument(11, resultsBuffer);  // output

               


                interpolationKernel.SetMemoryArgument(12, responseHeadingsBuffer); // responseHeadingsBuffer
                interpolationKernel.SetValueArgument(13, numberOfResponseHeadings);  // numberOfResponseHeadings


                // Now the buffers per dof
                sectorRealValsHeadingMajor = new float[numberOfWaveComponents * responseHeadings.Length];
                sectorImagValsHeadingMajor = new float[numberOfWaveComponents * responseHeadings.Length];
                // These buffers start with no data. Their contents come only from the writes in
                // Compute, so the kernel has valid response tables only after Compute has uploaded
                // them.
                responseRealAllHeadingsBuffer = new ComputeBuffer<float>(
                    context,
                    ComputeMemoryFlags.ReadOnly | ComputeMemoryFlags.AllocateHostPointer,
                    responseHeadings.Length * numberOfWaveComponents);
                responseImaginaryAllHeadingsBuffer = new ComputeBuffer<float>(
                    context,
                    ComputeMemoryFlags.ReadOnly | ComputeMemoryFlags.AllocateHostPointer,
                    responseHeadings.Length * numberOfWaveComponents);




                // Calculate optimal work group size based in total number of threads.
                // Note: Work group size must fit in the GPU resources per group


                workGroupSize =Math.Min(256,
                    interpolationKernel.GetWorkGroupSize(commandQueue.Device));


                // Global size must be a multiple of the work group size
                globalSize = ((numberOfTimesteps + workGroupSize - 1) / workGroupSize) * workGroupSize;


                initialized = true;
                return true;
            }
            catch (Exception)
            {
                // Clean up partial initialization on failure
                Dispose();
                return false;
            }
        }

        public float[] Compute(IInterpolator2DInSteps interpolator)
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(GPUCosineSummation));
            if (!initialized)
                throw new InvalidOperationException("GPU is not initialized");

            try
            {

                // Get the data ...

                interpolator.FillStepResponseBuffersHeadingMajor(sectorRealValsHeadingMajor, sectorImagValsHeadingMajor);


                // Copy in the buffers to the compute command queue.
                commandQueue.WriteToBuffer(sectorRealValsHeadingMajor, responseRealAllHeadingsBuffer, false, null);
                commandQueue.WriteToBuffer(sectorImagValsHeadingMajor, responseImaginaryAllHeadingsBuffer, false, null);



                // Set OpenCL kernel parameters
                interpolationKernel.SetMemoryArgument(3, responseRealAllHeadingsBuffer);  // Response real Map
                interpolationKernel.SetMemoryArgument(4, responseImaginaryAllHeadingsBuffer);   // Response imag Map


                // --------------------------------------------------------------------------------------------------------  Execute in Work groups


                commandQueue.Execute(
                    interpolationKernel,
                    null,
                    new long[] { globalSize },
                    new long[] { workGroupSize },
                    null);

                // Read results

                commandQueue.ReadFromBuffer(resultsBuffer, ref results, true, null);



                // The same array on every call. The blocking read has already waited for the
                // kernel to finish.
                return results;
            }
            catch (Exception)
            {
                // Ensure we don't leave the queue in bad state
                commandQueue?.Finish();
                // The queue is drained and the exception rethrown. The instance stays initialized,
                // so a later call can try again.
                throw;
            }
        }

        /// <summary>
        /// Releases the device objects and stops the finalizer from running afterwards.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// disposing is false only on the finalizer path. That path releases no OpenCL object and
        /// frees no pinned handle; it only clears references and sets the flags.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                // Dispose managed resources
                try
                {

                    // Pending commands are drained before any buffer they use is released. A
                    // failure in any step is swallowed, so the flags below are still set.
                    commandQueue?.Finish();  // make sure to complete all pending commands
                    DisposeAllBuffers();
                    if (pinnedResults.IsAllocated)
                        pinnedResults.Free();
                    interpolationKernel?.Dispose();
                    commandQueue?.Dispose();
                    context?.Dispose();
                }
                catch (Exception)
                {
                    // Continue cleanup even if some disposals fail
                }
            }

            // Clear references
            commandQueue = null;
            context = null;
            initialized = false;
            disposed = true;
        }

        /// <summary>
        /// Finishes the queue, then releases each device buffer. The finally block clears every
        /// reference even if a release throws, so a second call finds nothing left to release.
        /// </summary>
        private void DisposeAllBuffers()
        {
            try
            {
                commandQueue?.Finish();  // make sure to complete all pending commands
                waveComponentAmplitudeBuffer?.Dispose();
                waveComponentPhaseBuffer?.Dispose();
                waveComponentFrequencyBuffer?.Dispose();
                phaseShiftOnRunningIndexBuffer?.Dispose();
                timesBuffer?.Dispose(); ;
                resultsBuffer?.Dispose(); ;
                responseRealAllHeadingsBuffer?.Dispose();
                responseImaginaryAllHeadingsBuffer?.Dispose();
                headingDriftAdjustedOnRunningIndexBuffer?.Dispose();
                responseHeadingsPermutationBuffer?.Dispose(); ;
                responseHeadingsBuffer?.Dispose();

            }
            catch (Exception)
            {
                // Continue cleanup even if some disposals fail
            }
            finally
            {
                // Clear references
                waveComponentAmplitudeBuffer = null;
                waveComponentPhaseBuffer = null;
                waveComponentFrequencyBuffer = null;
                phaseShiftOnRunningIndexBuffer = null;
                timesBuffer = null;
                resultsBuffer = null;
                responseRealAllHeadingsBuffer = null;
                responseImaginaryAllHeadingsBuffer = null;
                headingDriftAdjustedOnRunningIndexBuffer = null;
                responseHeadingsPermutationBuffer = null;
                responseHeadingsBuffer = null;
            }
        }
    }
}
