// Stand-in for the native SWIG module "EllibCppSwig" (the C++ element library Ellib and its SWIG glue
// class EllibCppSwigPINVOKE), which is not available. Written from the callers in 102's Cpp/ proxies:
// each native object is a managed record of named fields behind a GCHandle; pointer fields hold the
// addresses of the pinned managed arrays that 102's Pinned* wrappers hand over.
using System.Runtime.InteropServices;

namespace MELVENIX.Sesam.Sif.Ellib.Cpp;

public static partial class EllibCppSwigPINVOKE
{
  /// <summary>SWIG's carrier for an exception raised on the native side, rethrown by the proxy after the call.</summary>
  public static class SWIGPendingException
  {
    [ThreadStatic] private static Exception pending;
    public static bool Pending => pending != null;
    /// <summary>
    /// Keeps the first exception and silently drops any later one until Retrieve clears it; SWIG's
    /// generated Set instead throws an ApplicationException when an earlier pending exception has
    /// not yet been retrieved.
    /// </summary>
    public static void Set(Exception e) => pending ??= e;
    public static Exception Retrieve() { var e = pending; pending = null; return e; }
  }

  /// <summary>
  /// Allocates a GCHandle to a managed dictionary of fields, tagged under "#type", and returns it
  /// as the object pointer; SWIG's generated new_ imports instead call the native constructor and
  /// return the address of a C++ object.
  /// </summary>
  private static IntPtr New(string type, Dictionary<string, object> fields = null)
  {
    fields ??= new();
    fields["#type"] = type;
    return GCHandle.ToIntPtr(GCHandle.Alloc(fields));
  }

  /// <summary>
  /// Frees only the GCHandle, so the dictionary can be collected; SWIG's generated delete_ imports
  /// run the native C++ destructor and release its memory.
  /// </summary>
  private static void Delete(HandleRef self) => GCHandle.FromIntPtr(self.Handle).Free();

  private static Dictionary<string, object> Of(HandleRef self) => Of(self.Handle);

  private static Dictionary<string, object> Of(IntPtr self) => (Dictionary<string, object>)GCHandle.FromIntPtr(self).Target;

  private static T Field<T>(HandleRef self, string name) => Field<T>(self.Handle, name);

  private static T Field<T>(IntPtr self, string name) => Of(self).TryGetValue(name, out var v) && v != null ? (T)v : default;

  public static void delete_EllibCpp(HandleRef self) => Delete(self);
  public static IntPtr new_EllibCpp() => New("EllibCpp");
  public static IntPtr LoadInputDataBeamElements_GetDistances(HandleRef self) => Field<IntPtr>(self, "Distances");
  public static IntPtr LoadInputDataBeamElements_GetEccX(HandleRef self) => Field<IntPtr>(self, "EccX");
  public static IntPtr LoadInputDataBeamElements_GetEccY(HandleRef self) => Field<IntPtr>(self, "EccY");
  public static IntPtr LoadInputDataBeamElements_GetEccZ(HandleRef self) => Field<IntPtr>(self, "EccZ");
  public static IntPtr LoadInputDataBeamElements_GetGunivecX(HandleRef self) => Field<IntPtr>(self, "GunivecX");
  public static IntPtr LoadInputDataBeamElements_GetGunivecY(HandleRef self) => Field<IntPtr>(self, "GunivecY");
  public static IntPtr LoadInputDataBeamElements_GetGunivecZ(HandleRef self) => Field<IntPtr>(self, "GunivecZ");
  public static int LoadInputDataBeamElements_GetId(HandleRef self) => Field<int>(self, "Id");
  public static int LoadInputDataBeamElements_GetLineLoadSwitch(HandleRef self) => Field<int>(self, "LineLoadSwitch");
  public static IntPtr LoadInputDataBeamElements_GetLoadIntensities(HandleRef self) => Field<IntPtr>(self, "LoadIntensities");
  public static IntPtr LoadInputDataBeamElements_GetMaterialRef(HandleRef self) => Field<IntPtr>(self, "Material");
  public static IntPtr LoadInputDataBeamElements_GetSectionRef(HandleRef self) => Field<IntPtr>(self, "Section");
  public static IntPtr LoadInputDataBeamElements_GetX(HandleRef self) => Field<IntPtr>(self, "X");
  public static IntPtr LoadInputDataBeamElements_GetY(HandleRef self) => Field<IntPtr>(self, "Y");
  public static IntPtr LoadInputDataBeamElements_GetZ(HandleRef self) => Field<IntPtr>(self, "Z");
  public static void LoadInputDataBeamElements_SetDistances(HandleRef self, IntPtr distances) => Of(self)["Distances"] = distances;
  public static void LoadInputDataBeamElements_SetEccX(HandleRef self, IntPtr eccx) => Of(self)["EccX"] = eccx;
  public static void LoadInputDataBeamElements_SetEccY(HandleRef self, IntPtr eccy) => Of(self)["EccY"] = eccy;
  public static void LoadInputDataBeamElements_SetEccZ(HandleRef self, IntPtr eccz) => Of(self)["EccZ"] = eccz;
  public static void LoadInputDataBeamElements_SetGunivecX(HandleRef self, IntPtr gunivecx) => Of(self)["GunivecX"] = gunivecx;
  public static void LoadInputDataBeamElements_SetGunivecY(HandleRef self, IntPtr gunivecy) => Of(self)["GunivecY"] = gunivecy;
  public static void LoadInputDataBeamElements_SetGunivecZ(HandleRef self, IntPtr gunivecz) => Of(self)["GunivecZ"] = gunivecz;
  public static void LoadInputDataBeamElements_SetId(HandleRef self, int id) => Of(self)["Id"] = id;
  public static void LoadInputDataBeamElements_SetLineLoadSwitch(HandleRef self, int lineLoadSwitch) => Of(self)["LineLoadSwitch"] = lineLoadSwitch;
  public static void LoadInputDataBeamElements_SetLoadIntensities(HandleRef self, IntPtr p) => Of(self)["LoadIntensities"] = p;
  public static void LoadInputDataBeamElements_SetMaterial(HandleRef self, HandleRef material) => Of(self)["Material"] = material.Handle;
  public static void LoadInputDataBeamElements_SetSection(HandleRef self, HandleRef section) => Of(self)["Section"] = section.Handle;
  public static void LoadInputDataBeamElements_SetX(HandleRef self, IntPtr x) => Of(self)["X"] = x;
  public static void LoadInputDataBeamElements_SetY(HandleRef self, IntPtr y) => Of(self)["Y"] = y;
  public static void LoadInputDataBeamElements_SetZ(HandleRef self, IntPtr z) => Of(self)["Z"] = z;
  public static void delete_LoadInputDataBeamElements(HandleRef self) => Delete(self);
  public static IntPtr new_LoadInputDataBeamElements__SWIG_0() => New("LoadInputDataBeamElements");
  public static IntPtr new_LoadInputDataBeamElements__SWIG_1(int id, HandleRef material, IntPtr x, IntPtr y, IntPtr z, IntPtr eccx, IntPtr eccy, IntPtr eccz, IntPtr gunivecx, IntPtr gunivecy, IntPtr gunivecz, IntPtr p, HandleRef section, IntPtr distances, int lineLoadSwitch) => New("LoadInputDataBeamElements", new() { ["Id"] = id, ["Material"] = material.Handle, ["X"] = x, ["Y"] = y, ["Z"] = z, ["EccX"] = eccx, ["EccY"] = eccy, ["EccZ"] = eccz, ["GunivecX"] = gunivecx, ["GunivecY"] = gunivecy, ["GunivecZ"] = gunivecz, ["LoadIntensities"] = p, ["Section"] = section.Handle, ["Distances"] = distances, ["LineLoadSwitch"] = lineLoadSwitch });
  public static IntPtr new_LoadInputDataBeamElements__SWIG_2(int id, IntPtr x, IntPtr y, IntPtr z, IntPtr eccx, IntPtr eccy, IntPtr eccz, IntPtr gunivecx, IntPtr gunivecy, IntPtr gunivecz, IntPtr p, HandleRef section, int lineLoadSwitch) => New("LoadInputDataBeamElements", new() { ["Id"] = id, ["X"] = x, ["Y"] = y, ["Z"] = z, ["EccX"] = eccx, ["EccY"] = eccy, ["EccZ"] = eccz, ["GunivecX"] = gunivecx, ["GunivecY"] = gunivecy, ["GunivecZ"] = gunivecz, ["LoadIntensities"] = p, ["Section"] = section.Handle, ["LineLoadSwitch"] = lineLoadSwitch });
  public static int LoadOutputData_GetId(HandleRef self) => Field<int>(self, "Id");
  public static int LoadOutputData_GetLengthOfLoadVector(HandleRef self) => Field<int>(self, "LengthOfLoadVector");
  public static IntPtr LoadOutputData_GetLoadVector(HandleRef self) => Field<IntPtr>(self, "LoadVector");
  public static int LoadOutputData_GetWarningState(HandleRef self) => Field<int>(self, "WarningState");
  public static string LoadOutputData_GetWarningString(HandleRef self) => Field<string>(self, "WarningString");
  public static void LoadOutputData_SetId(HandleRef self, int id) => Of(self)["Id"] = id;
  public static void LoadOutputData_SetWarningState(HandleRef self, int warningState) => Of(self)["WarningState"] = warningState;
  public static void delete_LoadOutputData(HandleRef self) => Delete(self);
  public static IntPtr new_LoadOutputData(IntPtr loadVector, int lengthOfLoadVector) => New("LoadOutputData", new() { ["LoadVector"] = loadVector, ["LengthOfLoadVector"] = lengthOfLoadVector });
  public static double Material_PoissonRatio_get(HandleRef self) => Field<double>(self, "PoissonRatio");
  public static void Material_PoissonRatio_set(HandleRef self, double value) => Of(self)["PoissonRatio"] = value;
  public static double Material_YoungsModulus_get(HandleRef self) => Field<double>(self, "YoungsModulus");
  public static void Material_YoungsModulus_set(HandleRef self, double value) => Of(self)["YoungsModulus"] = value;
  public static void delete_Material(HandleRef self) => Delete(self);
  public static IntPtr new_Material() => New("Material");
  public static double Section_Area_get(HandleRef self) => Field<double>(self, "Area");
  public static void Section_Area_set(HandleRef self, double value) => Of(self)["Area"] = value;
  public static double Section_MomentOfInertiaY_get(HandleRef self) => Field<double>(self, "MomentOfInertiaY");
  public static void Section_MomentOfInertiaY_set(HandleRef self, double value) => Of(self)["MomentOfInertiaY"] = value;
  public static double Section_MomentOfInertiaZ_get(HandleRef self) => Field<double>(self, "MomentOfInertiaZ");
  public static void Section_MomentOfInertiaZ_set(HandleRef self, double value) => Of(self)["MomentOfInertiaZ"] = value;
  public static double Section_ProductOfInertia_get(HandleRef self) => Field<double>(self, "ProductOfInertia");
  public static void Section_ProductOfInertia_set(HandleRef self, double value) => Of(self)["ProductOfInertia"] = value;
  public static double Section_ShearAreaY_get(HandleRef self) => Field<double>(self, "ShearAreaY");
  public static void Section_ShearAreaY_set(HandleRef self, double value) => Of(self)["ShearAreaY"] = value;
  public static double Section_ShearAreaZ_get(HandleRef self) => Field<double>(self, "ShearAreaZ");
  public static void Section_ShearAreaZ_set(HandleRef self, double value) => Of(self)["ShearAreaZ"] = value;
  public static double Section_ShearCenterY_get(HandleRef self) => Field<double>(self, "ShearCenterY");
  public static void Section_ShearCenterY_set(HandleRef self, double value) => Of(self)["ShearCenterY"] = value;
  public static double Section_ShearCenterZ_get(HandleRef self) => Field<double>(self, "ShearCenterZ");
  public static void Section_ShearCenterZ_set(HandleRef self, double value) => Of(self)["ShearCenterZ"] = value;
  public static double Section_StVenantTorsionConstant_get(HandleRef self) => Field<double>(self, "StVenantTorsionConstant");
  public static void Section_StVenantTorsionConstant_set(HandleRef self, double value) => Of(self)["StVenantTorsionConstant"] = value;
  public static void delete_Section(HandleRef self) => Delete(self);
  public static IntPtr new_Section() => New("Section");
  public static IntPtr StressInputDataBeamElements_GetDisplacements(HandleRef self) => Field<IntPtr>(self, "Displacements");
  public static IntPtr StressInputDataBeamElements_GetEccX(HandleRef self) => Field<IntPtr>(self, "EccX");
  public static IntPtr StressInputDataBeamElements_GetEccY(HandleRef self) => Field<IntPtr>(self, "EccY");
  public static IntPtr StressInputDataBeamElements_GetEccZ(HandleRef self) => Field<IntPtr>(self, "EccZ");
  public static IntPtr StressInputDataBeamElements_GetGunivecX(HandleRef self) => Field<IntPtr>(self, "GunivecX");
  public static IntPtr StressInputDataBeamElements_GetGunivecY(HandleRef self) => Field<IntPtr>(self, "GunivecY");
  public static IntPtr StressInputDataBeamElements_GetGunivecZ(HandleRef self) => Field<IntPtr>(self, "GunivecZ");
  public static int StressInputDataBeamElements_GetId(HandleRef self) => Field<int>(self, "Id");
  public static IntPtr StressInputDataBeamElements_GetMaterialRef(HandleRef self) => Field<IntPtr>(self, "Material");
  public static int StressInputDataBeamElements_GetNumberOfStressPoints(HandleRef self) => Field<int>(self, "NumberOfStressPoints");
  public static IntPtr StressInputDataBeamElements_GetSectionRef(HandleRef self) => Field<IntPtr>(self, "Section");
  public static IntPtr StressInputDataBeamElements_GetStressPoints(HandleRef self) => Field<IntPtr>(self, "StressPoints");
  public static IntPtr StressInputDataBeamElements_GetX(HandleRef self) => Field<IntPtr>(self, "X");
  public static IntPtr StressInputDataBeamElements_GetY(HandleRef self) => Field<IntPtr>(self, "Y");
  public static IntPtr StressInputDataBeamElements_GetZ(HandleRef self) => Field<IntPtr>(self, "Z");
  public static void StressInputDataBeamElements_SetDisplacements(HandleRef self, IntPtr displacements) => Of(self)["Displacements"] = displacements;
  public static void StressInputDataBeamElements_SetEccX(HandleRef self, IntPtr eccx) => Of(self)["EccX"] = eccx;
  public static void StressInputDataBeamElements_SetEccY(HandleRef self, IntPtr eccy) => Of(self)["EccY"] = eccy;
  public static void StressInputDataBeamElements_SetEccZ(HandleRef self, IntPtr eccz) => Of(self)["EccZ"] = eccz;
  public static void StressInputDataBeamElements_SetGunivecX(HandleRef self, IntPtr gunivecx) => Of(self)["GunivecX"] = gunivecx;
  public static void StressInputDataBeamElements_SetGunivecY(HandleRef self, IntPtr gunivecy) => Of(self)["GunivecY"] = gunivecy;
  public static void StressInputDataBeamElements_SetGunivecZ(HandleRef self, IntPtr gunivecz) => Of(self)["GunivecZ"] = gunivecz;
  public static void StressInputDataBeamElements_SetId(HandleRef self, int id) => Of(self)["Id"] = id;
  public static void StressInputDataBeamElements_SetMaterial(HandleRef self, HandleRef material) => Of(self)["Material"] = material.Handle;
  public static void StressInputDataBeamElements_SetNumberOfStressPoints(HandleRef self, int nsp) => Of(self)["NumberOfStressPoints"] = nsp;
  public static void StressInputDataBeamElements_SetSection(HandleRef self, HandleRef section) => Of(self)["Section"] = section.Handle;
  public static void StressInputDataBeamElements_SetStressPoints(HandleRef self, IntPtr sp) => Of(self)["StressPoints"] = sp;
  public static void StressInputDataBeamElements_SetX(HandleRef self, IntPtr x) => Of(self)["X"] = x;
  public static void StressInputDataBeamElements_SetY(HandleRef self, IntPtr y) => Of(self)["Y"] = y;
  public static void StressInputDataBeamElements_SetZ(HandleRef self, IntPtr z) => Of(self)["Z"] = z;
  public static void delete_StressInputDataBeamElements(HandleRef self) => Delete(self);
  public static IntPtr new_StressInputDataBeamElements__SWIG_0() => New("StressInputDataBeamElements");
  public static IntPtr new_StressInputDataBeamElements__SWIG_1(int id, HandleRef material, IntPtr x, IntPtr y, IntPtr z, IntPtr eccx, IntPtr eccy, IntPtr eccz, IntPtr gunivecx, IntPtr gunivecy, IntPtr gunivecz, IntPtr sp, int nsp, HandleRef section, IntPtr displacements) => New("StressInputDataBeamElements", new() { ["Id"] = id, ["Material"] = material.Handle, ["X"] = x, ["Y"] = y, ["Z"] = z, ["EccX"] = eccx, ["EccY"] = eccy, ["EccZ"] = eccz, ["GunivecX"] = gunivecx, ["GunivecY"] = gunivecy, ["GunivecZ"] = gunivecz, ["StressPoints"] = sp, ["NumberOfStressPoints"] = nsp, ["Section"] = section.Handle, ["Displacements"] = displacements });
  public static IntPtr StressInputDataShellElements_GetCaseIndependentData(HandleRef self) => Field<IntPtr>(self, "CaseIndependentData");
  public static IntPtr StressInputDataShellElements_GetDisplacements(HandleRef self) => Field<IntPtr>(self, "Displacements");
  public static double StressInputDataShellElements_GetFirstThickness(HandleRef self) => Field<IntPtr>(self, "Thickness") == IntPtr.Zero ? 0.0 : Marshal.PtrToStructure<double>(Field<IntPtr>(self, "Thickness"));
  public static int StressInputDataShellElements_GetId(HandleRef self) => Field<int>(self, "Id");
  public static IntPtr StressInputDataShellElements_GetMaterialRef(HandleRef self) => Field<IntPtr>(self, "Material");
  public static IntPtr StressInputDataShellElements_GetStressPoint(HandleRef self) => Field<IntPtr>(self, "StressPoint");
  public static IntPtr StressInputDataShellElements_GetThickness(HandleRef self) => Field<IntPtr>(self, "Thickness");
  public static IntPtr StressInputDataShellElements_GetX(HandleRef self) => Field<IntPtr>(self, "X");
  public static IntPtr StressInputDataShellElements_GetY(HandleRef self) => Field<IntPtr>(self, "Y");
  public static IntPtr StressInputDataShellElements_GetZ(HandleRef self) => Field<IntPtr>(self, "Z");
  public static bool StressInputDataShellElements_HasCaseIndependentData(HandleRef self) => Field<bool>(self, "HasCaseIndependentData");
  public static bool StressInputDataShellElements_IsFirstLoadCase(HandleRef self) => Field<bool>(self, "FirstLoadCase");
  public static void StressInputDataShellElements_SetCaseIndependentData(HandleRef self, IntPtr p) => Of(self)["CaseIndependentData"] = p;
  public static void StressInputDataShellElements_SetDisplacements(HandleRef self, IntPtr displacements) => Of(self)["Displacements"] = displacements;
  public static void StressInputDataShellElements_SetFirstLoadCase(HandleRef self, bool firstLoadCase) => Of(self)["FirstLoadCase"] = firstLoadCase;
  public static void StressInputDataShellElements_SetHasCaseIndependentData(HandleRef self, bool has) => Of(self)["HasCaseIndependentData"] = has;
  public static void StressInputDataShellElements_SetId(HandleRef self, int id) => Of(self)["Id"] = id;
  public static void StressInputDataShellElements_SetMaterial(HandleRef self, HandleRef material) => Of(self)["Material"] = material.Handle;
  public static void StressInputDataShellElements_SetStressPoint(HandleRef self, IntPtr sp) => Of(self)["StressPoint"] = sp;
  public static void StressInputDataShellElements_SetThickness(HandleRef self, IntPtr thickness) => Of(self)["Thickness"] = thickness;
  public static void StressInputDataShellElements_SetX(HandleRef self, IntPtr x) => Of(self)["X"] = x;
  public static void StressInputDataShellElements_SetY(HandleRef self, IntPtr y) => Of(self)["Y"] = y;
  public static void StressInputDataShellElements_SetZ(HandleRef self, IntPtr z) => Of(self)["Z"] = z;
  public static void delete_StressInputDataShellElements(HandleRef self) => Delete(self);
  public static IntPtr new_StressInputDataShellElements__SWIG_0() => New("StressInputDataShellElements");
  public static IntPtr new_StressInputDataShellElements__SWIG_1(int id, HandleRef material, IntPtr x, IntPtr y, IntPtr z, IntPtr sp, IntPtr thickness, IntPtr displacements) => New("StressInputDataShellElements", new() { ["Id"] = id, ["Material"] = material.Handle, ["X"] = x, ["Y"] = y, ["Z"] = z, ["StressPoint"] = sp, ["Thickness"] = thickness, ["Displacements"] = displacements });
  public static IntPtr new_StressInputDataShellElements__SWIG_2(int id, HandleRef material, IntPtr x, IntPtr y, IntPtr z, IntPtr sp, IntPtr thickness, IntPtr displacements, IntPtr data_from_first_case, bool first_load_case) => New("StressInputDataShellElements", new() { ["Id"] = id, ["Material"] = material.Handle, ["X"] = x, ["Y"] = y, ["Z"] = z, ["StressPoint"] = sp, ["Thickness"] = thickness, ["Displacements"] = displacements, ["CaseIndependentData"] = data_from_first_case, ["HasCaseIndependentData"] = true, ["FirstLoadCase"] = first_load_case });
  public static int StressOutputData_GetId(HandleRef self) => Field<int>(self, "Id");
  public static int StressOutputData_GetLengthOfStresses(HandleRef self) => Field<int>(self, "LengthOfStresses");
  public static int StressOutputData_GetNumberOfResultPoints(HandleRef self) => Field<int>(self, "NumberOfResultPoints");
  public static int StressOutputData_GetNumberOfStressComponentsPerResultPoint(HandleRef self) => Field<int>(self, "NumberOfStressComponentsPerResultPoint");
  public static IntPtr StressOutputData_GetStresses(HandleRef self) => Field<IntPtr>(self, "Stresses");
  public static void StressOutputData_SetId(HandleRef self, int id) => Of(self)["Id"] = id;
  public static void StressOutputData_SetNumberOfResultPoints(HandleRef self, int numberOfResultPoints) => Of(self)["NumberOfResultPoints"] = numberOfResultPoints;
  public static void StressOutputData_SetNumberOfStressComponentsPerResultPoint(HandleRef self, int numberOfStressComponentsPerResultPoint) => Of(self)["NumberOfStressComponentsPerResultPoint"] = numberOfStressComponentsPerResultPoint;
  public static void delete_StressOutputData(HandleRef self) => Delete(self);
  public static IntPtr new_StressOutputData(IntPtr stresses, int lengthOfStresses) => New("StressOutputData", new() { ["Stresses"] = stresses, ["LengthOfStresses"] = lengthOfStresses });
}
