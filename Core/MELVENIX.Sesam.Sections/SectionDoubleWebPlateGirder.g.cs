using System;
using MELVENIX.Sesam.Marshalling;

namespace MELVENIX.Sesam.Sections
{
    /// <summary>
    /// SesamDataObject.
    /// </summary>
    public partial class SectionDoubleWebPlateGirder : Section
    {
        /// <summary>
        /// Native instance handle.
        /// </summary>
        protected new long handleSectionDoubleWebPlateGirder;

        static CppInvokableMethod _destructorSectionDoubleWebPlateGirder;

        static CppInvokableMethod _SectionDoubleWebPlateGirder0;
        static CppInvokableMethod _SectionDoubleWebPlateGirder1;
        static CppInvokableMethod _Height0;
        static CppInvokableMethod _Height1;
        static CppInvokableMethod _FlangeWidth0;
        static CppInvokableMethod _FlangeWidth1;
        static CppInvokableMethod _WebThickness0;
        static CppInvokableMethod _WebThickness1;
        static CppInvokableMethod _WebSpacing0;
        static CppInvokableMethod _WebSpacing1;
        static CppInvokableMethod _FlangeThickness0;
        static CppInvokableMethod _FlangeThickness1;
        static CppInvokableMethod _FilletRadius0;
        static CppInvokableMethod _FilletRadius1;
        static CppInvokableMethod _FilletRadiusInner0;
        static CppInvokableMethod _FilletRadiusInner1;

        internal static new void EnsureRegistered() { }
        static SectionDoubleWebPlateGirder()
        {
            CppClassHandler<SectionDoubleWebPlateGirder>.RegisterConstructorFromHandle((handle) => new SectionDoubleWebPlateGirder(new CppHandle(handle)));
            CppClassHandler<SectionDoubleWebPlateGirder>.SetHandleGetter((value) => value.handleSectionDoubleWebPlateGirder);

            CppType x_typeSectionDoubleWebPlateGirder = ModuleInitializer.typeLibrary.GetTypeFromName("SectionDoubleWebPlateGirder");
            CppType x_inheritedTypeSection = ModuleInitializer.typeLibrary.GetTypeFromName("Section");
            CppInvokableMethod converterFromSectionToSectionDoubleWebPlateGirder = x_inheritedTypeSection.CreateDownCastConversion(x_typeSectionDoubleWebPlateGirder);
            CppInvokableMethod converterFromSectionDoubleWebPlateGirderToSection = x_typeSectionDoubleWebPlateGirder.CreateUpCastConversion(x_inheritedTypeSection);
            CppClassHandler<Section>.AddDowncasting((handle, performUpcast) =>
            {
                long tryDowncastHandle = converterFromSectionToSectionDoubleWebPlateGirder.Invoke(handle);
                if (tryDowncastHandle != 0)
                {
                    SectionDoubleWebPlateGirder instance = (CppClassHandler<SectionDoubleWebPlateGirder>.TryDowncast(tryDowncastHandle, false) ?? new SectionDoubleWebPlateGirder(new CppHandle(tryDowncastHandle)));
                    instance.handleSection = handle;
                    return instance;
                }
                return null;
            });

            CppClassHandler<SectionDoubleWebPlateGirder>.SetUpcasting((value, handle) => {
                value.handleSection = converterFromSectionDoubleWebPlateGirderToSection.Invoke(handle);
                CppClassHandler<Section>.TryUpcast(value, value.handleSection);
                return true;
            });


            _destructorSectionDoubleWebPlateGirder = x_typeSectionDoubleWebPlateGirder.CreateDestructor();
            _SectionDoubleWebPlateGirder0 = x_typeSectionDoubleWebPlateGirder.GetNamedMethod("SectionDoubleWebPlateGirder", 0).CreateInvokableMethod();
            _SectionDoubleWebPlateGirder1 = x_typeSectionDoubleWebPlateGirder.GetNamedMethod("SectionDoubleWebPlateGirder", 1).CreateInvokableMethod();
            _Height0 = x_typeSectionDoubleWebPlateGirder.GetNamedMethod("Height", 0).CreateInvokableMethod();
            _Height1 = x_typeSectionDoubleWebPlateGirder.GetNamedMethod("Height", 1).CreateInvokableMethod();
            _FlangeWidth0 = x_typeSectionDoubleWebPlateGirder.GetNamedMethod("FlangeWidth", 0).CreateInvokableMethod();
            _FlangeWidth1 = x_typeSectionDoubleWebPlateGirder.GetNamedMethod("FlangeWidth", 1).CreateInvokableMethod();
            _WebThickness0 = x_typeSectionDoubleWebPlateGirder.GetNamedMethod("WebThickness", 0).CreateInvokableMethod();
            _WebThickness1 = x_typeSectionDoubleWebPlateGirder.GetNamedMethod("WebThickness", 1).CreateInvokableMethod();
            _WebSpacing0 = x_typeSectionDoubleWebPlateGirder.GetNamedMethod("WebSpacing", 0).CreateInvokableMethod();
            _WebSpacing1 = x_typeSectionDoubleWebPlateGirder.GetNamedMethod("WebSpacing", 1).CreateInvokableMethod();
            _FlangeThickness0 = x_typeSectionDoubleWebPlateGirder.GetNamedMethod("FlangeThickness", 0).CreateInvokableMethod();
            _FlangeThickness1 = x_typeSectionDoubleWebPlateGirder.GetNamedMethod("FlangeThickness", 1).CreateInvokableMethod();
            _FilletRadius0 = x_typeSectionDoubleWebPlateGirder.GetNamedMethod("FilletRadius", 0).CreateInvokableMethod();
            _FilletRadius1 = x_typeSectionDoubleWebPlateGirder.GetNamedMethod("FilletRadius", 1).CreateInvokableMethod();
            _FilletRadiusInner0 = x_typeSectionDoubleWebPlateGirder.GetNamedMethod("FilletRadiusInner", 0).CreateInvokableMethod();
            _FilletRadiusInner1 = x_typeSectionDoubleWebPlateGirder.GetNamedMethod("FilletRadiusInner", 1).CreateInvokableMethod();
        }

        /// <summary>
        /// Create an instance from an existing handle.
        /// </summary>
        protected SectionDoubleWebPlateGirder(CppHandle handle)
            : base(new CppHandle(0))
        {
            handleSectionDoubleWebPlateGirder = handle.handle;
        }

        /// <summary>
        /// Create a new instance.
        /// </summary>
        public SectionDoubleWebPlateGirder(Double height, Double flangeWidth, Double webThickness, Double webSpacing, Double flangeThickness, Double filletRadius)
            : base(new CppHandle(0))
        {
            handleSectionDoubleWebPlateGirder = _SectionDoubleWebPlateGirder0.Invoke
                (BitConverter.DoubleToInt64Bits(height),
                BitConverter.DoubleToInt64Bits(flangeWidth),
                BitConverter.DoubleToInt64Bits(webThickness),
                BitConverter.DoubleToInt64Bits(webSpacing),
                BitConverter.DoubleToInt64Bits(flangeThickness),
                BitConverter.DoubleToInt64Bits(filletRadius));
            CppClassHandler<SectionDoubleWebPlateGirder>.TryUpcast(this, handleSectionDoubleWebPlateGirder);
        }

        /// <summary>
        /// Create a new instance.
        /// </summary>
        public SectionDoubleWebPlateGirder(Double height, Double flangeWidth, Double webThickness, Double webSpacing, Double flangeThickness, Double filletRadius, Double filletRadiusInner)
            : base(new CppHandle(0))
        {
            handleSectionDoubleWebPlateGirder = _SectionDoubleWebPlateGirder1.Invoke
                (BitConverter.DoubleToInt64Bits(height),
                BitConverter.DoubleToInt64Bits(flangeWidth),
                BitConverter.DoubleToInt64Bits(webThickness),
                BitConverter.DoubleToInt64Bits(webSpacing),
                BitConverter.DoubleToInt64Bits(flangeThickness),
                BitConverter.DoubleToInt64Bits(filletRadius),
                BitConverter.DoubleToInt64Bits(filletRadiusInner));
            CppClassHandler<SectionDoubleWebPlateGirder>.TryUpcast(this, handleSectionDoubleWebPlateGirder);
        }

        /// <summary>
        /// Get or set the Height property value.
        /// </summary>
        public Double Height
        {
            get { return BitConverter.Int64BitsToDouble(_Height1.Invoke(handleSectionDoubleWebPlateGirder)); }
            set { _Height0.Invoke(handleSectionDoubleWebPlateGirder, BitConverter.DoubleToInt64Bits(value)); }
        }

        /// <summary>
        /// Get or set the FlangeWidth property value.
        /// </summary>
        public Double FlangeWidth
        {
            get { return BitConverter.Int64BitsToDouble(_FlangeWidth1.Invoke(handleSectionDoubleWebPlateGirder)); }
            set { _FlangeWidth0.Invoke(handleSectionDoubleWebPlateGirder, BitConverter.DoubleToInt64Bits(value)); }
        }

        /// <summary>
        /// Get or set the WebThickness property value.
        /// </summary>
        public Double WebThickness
        {
            get { return BitConverter.Int64BitsToDouble(_WebThickness1.Invoke(handleSectionDoubleWebPlateGirder)); }
            set { _WebThickness0.Invoke(handleSectionDoubleWebPlateGirder, BitConverter.DoubleToInt64Bits(value)); }
        }

        /// <summary>
        /// Get or set the WebSpacing property value.
        /// </summary>
        public Double WebSpacing
        {
            get { return BitConverter.Int64BitsToDouble(_WebSpacing1.Invoke(handleSectionDoubleWebPlateGirder)); }
            set { _WebSpacing0.Invoke(handleSectionDoubleWebPlateGirder, BitConverter.DoubleToInt64Bits(value)); }
        }

        /// <summary>
        /// Get or set the FlangeThickness property value.
        /// </summary>
        public Double FlangeThickness
        {
            get { return BitConverter.Int64BitsToDouble(_FlangeThickness1.Invoke(handleSectionDoubleWebPlateGirder)); }
            set { _FlangeThickness0.Invoke(handleSectionDoubleWebPlateGirder, BitConverter.DoubleToInt64Bits(value)); }
        }

        /// <summary>
        /// Get or set the FilletRadius property value.
        /// </summary>
        public Double FilletRadius
        {
            get { return BitConverter.Int64BitsToDouble(_FilletRadius1.Invoke(handleSectionDoubleWebPlateGirder)); }
            set { _FilletRadius0.Invoke(handleSectionDoubleWebPlateGirder, BitConverter.DoubleToInt64Bits(value)); }
        }

        /// <summary>
        /// Get or set the FilletRadiusInner property value.
        /// </summary>
        public Double FilletRadiusInner
        {
            get { return BitConverter.Int64BitsToDouble(_FilletRadiusInner1.Invoke(handleSectionDoubleWebPlateGirder)); }
            set { _FilletRadiusInner0.Invoke(handleSectionDoubleWebPlateGirder, BitConverter.DoubleToInt64Bits(value)); }
        }

        /// <summary>
        /// Free native resources.
        /// </summary>
        public override void Dispose()
        {
            if (handleSection == 0) return;
            _destructorSectionDoubleWebPlateGirder.Invoke(handleSectionDoubleWebPlateGirder);
            base.Dispose();
        }
    }
}
