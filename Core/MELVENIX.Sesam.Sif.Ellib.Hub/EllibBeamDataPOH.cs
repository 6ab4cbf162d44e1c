/*
 * Owns the pinned buffers that unmanaged code reads beam-element input from and writes the
 * resulting load vector into, sized for a given node count. The constructor allocates each array
 * on the pinned object heap, takes the address of its first element and registers those addresses
 * once with the input and output wrapper objects. After that, writes to the managed arrays reach
 * the unmanaged side without copying. For each element, a caller fills the coordinate,
 * eccentricity, unit-vector and intensity arrays, then calls Set or SetBtss, which clear the
 * previous load vector and pass the element id, section and switch. Dispose releases the two
 * wrapper objects.
 */
using System;
using System.Runtime.InteropServices;
using MELVENIX.Sesam.Sif.Ellib.Cpp;
using MELVENIX.Sesam.Sif.Ellib.Hub;

namespace MELVENIX.Sesam.Sif.Ellib.Hub
{
  public class EllibBeamDataPOH : IDisposable
  {
    // to be filled in by caller

    public LoadInputDataBeamElements LoadInputData;
    public LoadOutputData LoadOutputData;

    // filled in ellib
    // 6 * n
    public double[] LoadVector;

    // local
    // 3*n
    public double[] LoadIntensities;

    // 1*n each
    public double[] CoordX;
    public double[] CoordY;
    public double[] CoordZ;
    public double[] EccX;
    public double[] EccY;
    public double[] EccZ;
    public double[] GunivecX;
    public double[] GunivecY;
    public double[] GunivecZ;
    public double[] Distances;

    // to local double array 
    public readonly IntPtr LoadVectorPtr;
    public readonly IntPtr LoadIntensitiesPtr;
    public readonly IntPtr CoordXPtr;
    public readonly IntPtr CoordYPtr;
    public readonly IntPtr CoordZPtr;
    public readonly IntPtr EccXPtr;
    public readonly IntPtr EccYPtr;
    public readonly IntPtr EccZPtr;
    public readonly IntPtr GunivecXPtr;
    public readonly IntPtr GunivecYPtr;
    public readonly IntPtr GunivecZPtr;
    public readonly IntPtr DistancesPtr;

    public int NNodes { get; }

    public EllibBeamDataPOH(int nNodes)
    {
      NNodes = nNodes;

      LoadInputData = new LoadInputDataBeamElements();

      // Six entries per node. With nNodes = 2 this gives 12 doubles, and that length is what
      // LoadOutputData is given at construction.
      LoadVector = GC.AllocateArray<double>(nNodes * 6, pinned: true);

      LoadIntensities = GC.AllocateArray<double>(nNodes * 3, pinned: true);
      CoordX = GC.AllocateArray<double>(nNodes, pinned: true);
      CoordY = GC.AllocateArray<double>(nNodes, pinned: true);
      CoordZ = GC.AllocateArray<double>(nNodes, pinned: true);
      EccX = GC.AllocateArray<double>(nNodes, pinned: true);
      EccY = GC.AllocateArray<double>(nNodes, pinned: true);
      EccZ = GC.AllocateArray<double>(nNodes, pinned: true);
      GunivecX = GC.AllocateArray<double>(nNodes, pinned: true);
      GunivecY = GC.AllocateArray<double>(nNodes, pinned: true);
      GunivecZ = GC.AllocateArray<double>(nNodes, pinned: true);
      // Distances always has two entries, whatever the node count.
      Distances = GC.AllocateArray<double>(2, pinned: true);

      // Pinned allocation keeps these addresses valid for as long as the arrays live. The pointers
      // refer to the arrays allocated here, so a new array assigned to one of the public fields
      // afterwards would not reach the wrapper objects.
      LoadIntensitiesPtr = Marshal.UnsafeAddrOfPinnedArrayElement<double>(LoadIntensities, 0);
      LoadVectorPtr = Marshal.UnsafeAddrOfPinnedArrayElement<double>(LoadVector, 0);
      CoordXPtr = Marshal.UnsafeAddrOfPinnedArrayElement<double>(CoordX, 0);
      CoordYPtr = Marshal.UnsafeAddrOfPinnedArrayElement<double>(CoordY, 0);
      CoordZPtr = Marshal.UnsafeAddrOfPinnedArrayElement<double>(CoordZ, 0);
      EccXPtr = Marshal.UnsafeAddrOfPinnedArrayElement<double>(EccX, 0);
      EccYPtr = Marshal.UnsafeAddrOfPinnedArrayElement<double>(EccY, 0);
      EccZPtr = Marshal.UnsafeAddrOfPinnedArrayElement<double>(EccZ, 0);
      GunivecXPtr = Marshal.UnsafeAddrOfPinnedArrayElement<double>(GunivecX, 0);
      GunivecYPtr = Marshal.UnsafeAddrOfPinnedArrayElement<double>(GunivecY, 0);
      GunivecZPtr = Marshal.UnsafeAddrOfPinnedArrayElement<double>(GunivecZ, 0);
      DistancesPtr = Marshal.UnsafeAddrOfPinnedArrayElement<double>(Distances, 0);

      LoadOutputData = new LoadOutputData(LoadVectorPtr, LoadVector.Length);

      LoadInputData.SetX(CoordXPtr);
      LoadInputData.SetY(CoordYPtr);
      LoadInputData.SetZ(CoordZPtr);
      LoadInputData.SetEccX(EccXPtr);
      LoadInputData.SetEccY(EccYPtr);
      LoadInputData.SetEccZ(EccZPtr);
      LoadInputData.SetGunivecX(GunivecXPtr);
      LoadInputData.SetGunivecY(GunivecYPtr);
      LoadInputData.SetGunivecZ(GunivecZPtr);
      LoadInputData.SetLoadIntensities(LoadIntensitiesPtr);
      LoadInputData.SetDistances(DistancesPtr);
    }

    public void Set(int id, Material material, Section section, int lineLoadSwitch)
    {
      // Zeroes the output so values left from the previous element are not carried into this one.
      Array.Clear(LoadVector);

      LoadInputData.SetId(id);
      LoadInputData.SetMaterial(material);
      LoadInputData.SetSection(section);
      // Re-registers the distances buffer, because SetBtss may have replaced it with a null
      // pointer.
      LoadInputData.SetDistances(DistancesPtr);
      LoadInputData.SetLineLoadSwitch(lineLoadSwitch);
    }

    public void SetBtss(int id, Section section, int lineLoadSwitch)
    {
      Array.Clear(LoadVector);

      LoadInputData.SetId(id);
      LoadInputData.SetSection(section);
      // A null pointer is passed for distances here, and no material is set. A later Set call
      // restores the distances pointer.
      LoadInputData.SetDistances(IntPtr.Zero);
      LoadInputData.SetLineLoadSwitch(lineLoadSwitch);
    }

    public void Dispose()
    {
      LoadInputData?.Dispose();
      LoadOutputData?.Dispose();

      // Nulling the fields makes a second Dispose a no-op through the null-conditional calls.
      // Calling Set or SetBtss after Dispose would throw NullReferenceException.
      LoadInputData = null;
      LoadOutputData = null;
    }
  }
}
