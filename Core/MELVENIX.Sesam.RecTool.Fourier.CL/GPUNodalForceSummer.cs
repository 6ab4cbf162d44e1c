/*
 * Accumulates per-node responses on an OpenCL device with the NodalForce kernel. The constructor
 * builds the context, program, kernel and queue. Initialize uploads a flattened table of force
 * signals over all time steps, entities and degrees of freedom, together with an entity
 * permutation and the entity count, as arguments 3 to 5. Each AddResponseFromForces call uploads
 * the node data, runs one work item per node, reads six values per node back and adds them into
 * the caller's arrays. A lock serializes these calls because they share kernel arguments and
 * buffers. Initialize must run before AddResponseFromForces.
 */
using Cloo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.RecTool.Fourier.CL
{
    // OCL code
    public class GPUNodalForceSummer
    {
        private ComputeProgram program;
        private ComputeContext context;
        private ComputeKernel kernel;
        private ComputeEventList eventList;
        private ComputeCommandQueue commands;

        // buffers
        private float[]? response;
        private float[]? cachedDataAsFloat;

        private ComputeBuffer<float>? cachedDataBuffer;
        private ComputeBuffer<float>? forcesDataBuffer;
        private ComputeBuffer<float>? physicalResponseAtNodeBuffer;
        private ComputeBuffer<int>? permutationBuffer;

        /// <summary>
        /// Guards the kernel arguments, the reused host arrays and the device buffers across
        /// concurrent AddResponseFromForces calls.
        /// </summary>
        private Object lockObject = new Object();

        public GPUNodalForceSummer()
        {
            Init();
        }

        public void Initialize(Parsers.ITimeDomainForce forceProvider,int numberOfDofsPerEntity, IEnumerable<int> permutation, int numberOfTimeSteps,  int internalTimeStepOffset)
        {

            var sortedPermutation = permutation.ToArray();

            // The permutation length must equal the number of loaded entities, which is also the
            // count passed as argument 5.
            if (sortedPermutation.Length != forceProvider.GetNumberOfLoadedEntities())
                throw new ArgumentException("The length of the permutation array must match the number of loaded entities.");


            var timeSteps = numberOfTimeSteps;
            var entitiesPerTimeStep = sortedPermutation.Length;
            var entityIndex = 0;



            // Populate the dataArray with signal data from the forceProvider.
            var dataArray = new float[timeSteps * entitiesPerTimeStep * numberOfDofsPerEntity];
            // Layout is time step, then entity, then dof, so value (t, e, d) sits at (t * entities
            // + e) * dofs + d. With 2 entities and 6 dofs, (1, 1, 3) is at index 21.
            for (int timeStep = 0; timeStep < timeSteps; timeStep++)
            {
                // Loop over the time steps as internally defined
                var internalTimeStep = timeStep + internalTimeStepOffset;
                // Row t of the table holds the provider's step t + internalTimeStepOffset, so row
                // 0 need not be the provider's first step.
                for (int entity = 0; entity < entitiesPerTimeStep; entity++)
                {

                    for (int dof = 0; dof < numberOfDofsPerEntity; dof++)
                    {

                        // collect the data into the data array

                        dataArray[entityIndex++] = (float)forceProvider.GetSignal(internalTimeStep, entity, dof);
                    }
                }
                        
            }

            // The data is copied once when the buffer is created. Arguments 3 to 5 then stay bound
            // for every later kernel run.
            forcesDataBuffer = new ComputeBuffer<float>(context, ComputeMemoryFlags.ReadOnly | ComputeMemoryFlags.CopyHostPointer, dataArray);
            kernel.SetMemoryArgument(3, forcesDataBuffer);


            permutationBuffer = new ComputeBuffer<int>(context, ComputeMemoryFlags.ReadOnly | ComputeMemoryFlags.CopyHostPointer, sortedPermutation);
            kernel.SetMemoryArgument(4, permutationBuffer);


            kernel.SetValueArgument(5, forceProvider.GetNumberOfLoadedEntities());    // counter

        }

        public void AddResponseFromForces(ReadOnlySpan<double> cachedDataForNode, List<double[]> physicalResponseAtNode,  double loadFactor)
        {
            lock(lockObject)
            {
                // move cachedDataForNode to a ComputeBuffer
                if (cachedDataAsFloat == null || cachedDataAsFloat.Length != cachedDataForNode.Length)
                    cachedDataAsFloat = new float[cachedDataForNode.Length];  // this should be good ....

                for (int i = 0; i < cachedDataForNode.Length; i++)
                    cachedDataAsFloat[i] = (float)cachedDataForNode[i];


                // A new device buffer is made on every call, after the previous one is released,
                // and bound as argument 0.
                cachedDataBuffer?.Dispose();
                cachedDataBuffer = new ComputeBuffer<float>(context, ComputeMemoryFlags.ReadOnly | ComputeMemoryFlags.CopyHostPointer, cachedDataAsFloat);
                // hook it up to the kernel

                kernel.SetMemoryArgument(0, cachedDataBuffer);


                // Six values per node serve both as the stride of response and as kernel argument
                // 2.
                var numberOfDofsPerNode = 6;

                // The device buffer is sized by the node count and grown when a later call has more
                // nodes.
                if (response == null || response.Length < physicalResponseAtNode.Count * numberOfDofsPerNode)
                {
                    // The host array and the device buffer are replaced together, so their lengths
                    // always match. A later call with fewer nodes keeps the larger pair. Example:
                    // 10 nodes give 60 floats, and a later call with 8 nodes reuses them and adds
                    // back only the first 48.
                    response = new float[physicalResponseAtNode.Count * numberOfDofsPerNode];
                    physicalResponseAtNodeBuffer?.Dispose();
          

                    physicalResponseAtNodeBuffer = new ComputeBuffer<float>(context, ComputeMemoryFlags.ReadWrite | ComputeMemoryFlags.AllocateHostPointer, response.Length);
                    // hook it up to the kernel
                    kernel.SetMemoryArgument(1, physicalResponseAtNodeBuffer);

                }

                kernel.SetValueArgument(2, numberOfDofsPerNode); // Nm

                kernel.SetValueArgument(6, (float)loadFactor);   // factor





                // Execute it over all nodes in parallel on the GPU
                commands.Execute(kernel, null, new long[] { physicalResponseAtNode.Count() }, null, eventList);

                    // read the accumulated response:
                    Array.Fill(response, 0);

                    // The read is non-blocking. Finish waits for both the kernel and the read
                    // before the values are summed into the caller's arrays, each of which needs
                    // at least six entries.
                    commands.ReadFromBuffer(physicalResponseAtNodeBuffer, ref response, false, eventList);

                    commands.Finish();

                    // Apply it to physicalResponseAtNode
               


                for (int i = 0; i < physicalResponseAtNode.Count(); i++)
                    for (int j = 0; j < numberOfDofsPerNode; j++)
                        physicalResponseAtNode[i][j] += response[i * numberOfDofsPerNode + j];
            }

        }


        /// <summary>
        /// Runs once, from the constructor. It creates the queue on the first device of the context
        /// that InitKernel builds.
        /// </summary>
        private void Init()
        {
            if (context == null)
            {

                InitKernel();
                eventList = new ComputeEventList();
                commands = new ComputeCommandQueue(context, context.Devices[0], 0);
            }
        }


        private void InitKernel()
        {
            if (program != null) return;
            var kernelSource = GPU.GetOclCode("MELVENIX.Sesam.RecTool.Fourier.CL.NodalForce.cl");
            context = Build(kernelSource);
            kernel = program.CreateKernel("NodalForce");
        }
        private void BuildNotify(Cloo.Bindings.CLProgramHandle programHandle, IntPtr userDataPtr)
        {
            if (program == null) return;
            var _buildStatus = program.Binaries[0];
        }
        private ComputeContext Build(string clCode)
        {
            // With no OpenCL platform this returns null without creating a program.
            if (ComputePlatform.Platforms.Count == 0) return null;
            var platform = ComputePlatform.Platforms[0];
            var context = new ComputeContext(platform.Devices, new ComputeContextPropertyList(platform), null, IntPtr.Zero);
            program = new ComputeProgram(context, clCode);
            program.Build(platform.Devices, null, this.BuildNotify, IntPtr.Zero);
            return context;
        }
    }
}
