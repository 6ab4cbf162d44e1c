using System;
using MELVENIX.Sesam.Marshalling;

namespace MELVENIX.Sesam.Sections
{
    /// <summary>
    /// SesamDataObject.
    /// </summary>
    public partial class SectionCone : Section
    {
        /// <summary>
        /// Native instance handle.
        /// </summary>
        protected new long handleSectionCone;

        static CppInvokableMethod _destructorSectionCone;

        static CppInvokableMethod _SectionCone0;
        static CppInvokableMethod _OverrideThickness0;
        static CppInvokableMethod _OverrideThickness1;
        static CppInvokableMethod _DynamicThicknessParameter0;
        static CppInvokableMethod _DynamicThicknessParameter1;

        internal static new void EnsureRegistered() { }
        static SectionCone()
        {
            CppClassHandler<SectionCone>.RegisterConstructorFromHandle((handle) => new SectionCone(new CppHandle(handle)));
            CppClassHandler<SectionCone>.SetHandleGetter((value) => value.handleSectionCone);

            CppType x_typeSectionCone = ModuleInitializer.typeLibrary.GetTypeFromName("SectionCone");
            CppType x_inheritedTypeSection = ModuleInitializer.typeLibrary.GetTypeFromName("Section");
            CppInvokableMethod converterFromSectionToSectionCone = x_inheritedTypeSection.CreateDownCastConversion(x_typeSectionCone);
            CppInvokableMethod converterFromSectionConeToSection = x_typeSectionCone.CreateUpCastConversion(x_inheritedTypeSection);
            CppClassHandler<Section>.AddDowncasting((handle, performUpcast) =>
            {
                long tryDowncastHandle = converterFromSectionToSectionCone.Invoke(handle);
                if (tryDowncastHandle != 0)
                {
                    SectionCone instance = (CppClassHandler<SectionCone>.TryDowncast(tryDowncastHandle, false) ?? new SectionCone(new CppHandle(tryDowncastHandle)));
                    instance.handleSection = handle;
                    return instance;
                }
                return null;
            });

            CppClassHandler<SectionCone>.SetUpcasting((value, handle) => {
                value.handleSection = converterFromSectionConeToSection.Invoke(handle);
                CppClassHandler<Section>.TryUpcast(value, value.handleSection);
                return true;
            });


            _destructorSectionCone = x_typeSectionCone.CreateDestructor();
            _SectionCone0 = x_typeSectionCone.GetNamedMethod("SectionCone", 0).CreateInvokableMethod();
            _OverrideThickness0 = x_typeSectionCone.GetNamedMethod("OverrideThickness", 0).CreateInvokableMethod();
            _OverrideThickness1 = x_typeSectionCone.GetNamedMethod("OverrideThickness", 1).CreateInvokableMethod();
            _DynamicThicknessParameter0 = x_typeSectionCone.GetNamedMethod("DynamicThicknessParameter", 0).CreateInvokableMethod();
            _DynamicThicknessParameter1 = x_typeSectionCone.GetNamedMethod("DynamicThicknessParameter", 1).CreateInvokableMethod();

        }

        /// <summary>
        /// Create an instance from an existing handle.
        /// </summary>
        protected SectionCone(CppHandle handle)
            : base(new CppHandle(0))
        {
            handleSectionCone = handle.handle;
        }

        /// <summary>
        /// Create a new instance.
        /// </summary>
        public SectionCone(Double overrideThickness, Double dynamicThicknessParameter)
            : base(new CppHandle(0))
        {
            handleSectionCone = _SectionCone0.Invoke
                (BitConverter.DoubleToInt64Bits(overrideThickness),
                BitConverter.DoubleToInt64Bits(dynamicThicknessParameter));
            CppClassHandler<SectionCone>.TryUpcast(this, handleSectionCone);
        }

        /// <summary>
        /// Get or set the OverrideThickness property value.
        /// </summary>
        public Double OverrideThickness
        {
            get { return BitConverter.Int64BitsToDouble(_OverrideThickness1.Invoke(handleSectionCone)); }
            set { _OverrideThickness0.Invoke(handleSectionCone, BitConverter.DoubleToInt64Bits(value)); }
        }

        /// <summary>
        /// Get or set the DynamicThicknessParameter property value.
        /// </summary>
        public Double DynamicThicknessParameter
        {
            get { return BitConverter.Int64BitsToDouble(_DynamicThicknessParameter1.Invoke(handleSectionCone)); }
            set { _DynamicThicknessParameter0.Invoke(handleSectionCone, BitConverter.DoubleToInt64Bits(value)); }
        }

        /// <summary>
        /// Free native resources.
        /// </summary>
        public override void Dispose()
        {
            if (handleSection == 0) return;
            _destructorSectionCone.Invoke(handleSectionCone);
            base.Dispose();
        }
    }
}
