/*
 * Runs the F2T kernel on an OpenCL device to produce one float per degree of freedom for a chosen
 * time step. Its inputs are a set of complex coefficients with their own frequencies, and a
 * complex response table with one row per degree of freedom over a second frequency set. Init
 * converts all of it to float, flattens the table, uploads everything into device buffers and
 * binds kernel arguments 1 to 9. Compute then sets only argument 0, the time step, runs the kernel
 * and copies the float results into a double array. Init must run before Compute.
 */
using Cloo;
using Cloo.Bindings;
using MELVENIX.Sesam.RecTool.Core;
using System;
using System.Linq;
using System.Numerics;




namespace MELVENIX.Sesam.RecTool.Fourier.CL
{
    // OCL code
    public class GPUInverseFourierTransformer : IInverseFourierTransformer
    {
        /// <summary>
        /// Built once by Build and kept. InitKernel treats a non-null program as the sign that the
        /// kernel already exists.
        /// </summary>
        private ComputeProgram program;
        private ComputeContext context;
        private ComputeKernel kernel;
        private ComputeEventList eventList;
        private ComputeCommandQueue commands;
        // buffers
        private ComputeBuffer<float> reSimaCoefficientsBuffer;
        private ComputeBuffer<float> imSimaCoefficientsBuffer;
        private ComputeBuffer<float> simaFrequenciesBuffer;
        private ComputeBuffer<float> reSestraResponsesBuffer;
        private ComputeBuffer<float> imSestraResponsesBuffer;
        private ComputeBuffer<float> sestraFrequenciesBuffer;
        private ComputeBuffer<float> resultBuffer;
        // arrays
        private float[] reSimaCoefficients;
        private float[] imSimaCoefficients;
        private float[] simaFrequencies;
        private float[] reSestraResponses;
        private float[] imSestraResponses;
        private float[] sestraFrequencies;
        private float[] result;
        /// <summary>
        /// Double copy of result that Compute returns. The same array is overwritten on every call,
        /// so a caller that keeps values across time steps must copy them.
        /// </summary>
        private double[] response;
        /// <summary>
        /// Number of degrees of freedom. It is the row count of the response table and the global
        /// work size of each kernel run.
        /// </summary>
        private int ndof;
        public double[] Compute(int timeStep)
        {
            kernel.SetValueArgument(0, timeStep);
            // Runs one work item per degree of freedom. No local size is given, so the OpenCL
            // runtime picks the work-group size.
            commands.Execute(kernel, null, new long[] { ndof }, null, eventList);
            // The read is non-blocking. Only the Finish below guarantees that result holds the
            // kernel output before it is copied.
            commands.ReadFromBuffer(resultBuffer, ref result, false, eventList);
            commands.Finish();
            // cast result to doubles
            for (int i = 0; i < ndof; i++)
            {
                response[i] = result[i];
            }
            return response;
        }
        public void Init(Complex[] simaCoefficients, double[] simaFrequencies, Complex[][] sestraResponses, double[] sestraFrequencies
            )
        {
            // Device setup happens only on the first Init. Later calls reuse the context, kernel
            // and queue, and only replace the buffers and arguments.
            if (context == null)
            {
                InitKernel();
                eventList = new ComputeEventList();
                commands = new ComputeCommandQueue(context, context.Devices[0], 0);
            }
            var numberOfSimaFrequencies = simaCoefficients.Length;
            // For a jagged array GetLength(0) is the number of rows. Each row must hold at least
            // sestraFrequencies.Length entries, or the flattening loop throws
            // IndexOutOfRangeException.
            ndof = sestraResponses.GetLength(0);
            response = new double[ndof];
            this.sestraFrequencies = sestraFrequencies.Select(f => (float)f).ToArray();
            this.simaFrequencies = new float[numberOfSimaFrequencies];
            reSimaCoefficients = new float[numberOfSimaFrequencies];
            imSimaCoefficients = new float[numberOfSimaFrequencies];
            reSestraResponses = new float[ndof * sestraFrequencies.Length];
            imSestraResponses = new float[ndof * sestraFrequencies.Length];
            result = new float[ndof];
            for (int i = 0; i < numberOfSimaFrequencies; i++)
            {
                reSimaCoefficients[i] = (float)simaCoefficients[i].Real;
                imSimaCoefficients[i] = (float)simaCoefficients[i].Imaginary;
                this.simaFrequencies[i] = (float)simaFrequencies[i];
            }
            // Flattens the table row by row, so entry [i][j] lands at i * frequencyCount + j. With
            // 4 frequencies, degree of freedom 2 at frequency 1 is at index 9.
            int index = 0;
            for (int i = 0; i < ndof; i++)
            {
                for (int j = 0; j < sestraFrequencies.Length; j++)
                {
                    reSestraResponses[index] = (float)sestraResponses[i][j].Real;
                    imSestraResponses[index] = (float)sestraResponses[i][j].Imaginary;
                    index++;
                }
            }
            // With UseHostPointer the buffers are created over the host float arrays. Those arrays
            // stay referenced by fields for as long as the buffers exist.
            reSimaCoefficientsBuffer = new ComputeBuffer<float>(context, ComputeMemoryFlags.ReadOnly | ComputeMemoryFlags.UseHostPointer, reSimaCoefficients);
            imSimaCoefficientsBuffer = new ComputeBuffer<float>(context, ComputeMemoryFlags.ReadOnly | ComputeMemoryFlags.UseHostPointer, imSimaCoefficients);
            simaFrequenciesBuffer = new ComputeBuffer<float>(context, ComputeMemoryFlags.ReadOnly | ComputeMemoryFlags.UseHostPointer, this.simaFrequencies);
            reSestraResponsesBuffer = new ComputeBuffer<float>(context, ComputeMemoryFlags.ReadOnly | ComputeMemoryFlags.UseHostPointer, reSestraResponses);
            imSestraResponsesBuffer = new ComputeBuffer<float>(context, ComputeMemoryFlags.ReadOnly | ComputeMemoryFlags.UseHostPointer, imSestraResponses);
            sestraFrequenciesBuffer = new ComputeBuffer<float>(context, ComputeMemoryFlags.ReadOnly | ComputeMemoryFlags.UseHostPointer, this.sestraFrequencies);
            resultBuffer = new ComputeBuffer<float>(context, ComputeMemoryFlags.WriteOnly | ComputeMemoryFlags.UseHostPointer, result);
            kernel.SetMemoryArgument(3, reSimaCoefficientsBuffer);
            kernel.SetMemoryArgument(4, imSimaCoefficientsBuffer);
            kernel.SetMemoryArgument(5, simaFrequenciesBuffer);
            kernel.SetMemoryArgument(6, reSestraResponsesBuffer);
            kernel.SetMemoryArgument(7, imSestraResponsesBuffer);
            kernel.SetMemoryArgument(8, sestraFrequenciesBuffer);
            kernel.SetMemoryArgument(9, resultBuffer);
            // Counts for the two frequency sets. Argument 0 is the only one left for Compute to
            // set.
            kernel.SetValueArgument(1, numberOfSimaFrequencies);
            kernel.SetValueArgument(2, sestraFrequencies.Length);
        }
        private void InitKernel()
        {
            if (program != null) return;
            var kernelSource = GPU.GetOclCode("MELVENIX.Sesam.RecTool.Fourier.CL.F2T.cl");
            context = Build(kernelSource);
            kernel = program.CreateKernel("F2T");
        }
        private void BuildNotify(CLProgramHandle programHandle, IntPtr userDataPtr)
        {
            if (program == null) return;
            var _buildStatus = program.Binaries[0];
        }
        private ComputeContext Build(string clCode)
        {
            // With no OpenCL platform this returns null without creating a program.
            if (ComputePlatform.Platforms.Count == 0) return null;
            // Uses the first platform, with a context spanning all of its devices. The program is
            // built for every device, but Init queues work only on the first one.
            var platform = ComputePlatform.Platforms[0];
            var context = new ComputeContext(platform.Devices, new ComputeContextPropertyList(platform), null, IntPtr.Zero);
            program = new ComputeProgram(context, clCode);
            program.Build(platform.Devices, null, this.BuildNotify, IntPtr.Zero);
            return context;
        }
    }
}
