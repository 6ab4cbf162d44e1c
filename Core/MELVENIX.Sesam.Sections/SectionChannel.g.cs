using System;
using MELVENIX.Sesam.Marshalling;

namespace MELVENIX.Sesam.Sections
{
    /// <summary>
    /// SesamDataObject.
    /// </summary>
    public partial class SectionChannel : Section
    {
        /// <summary>
        /// Native instance handle.
        /// </summary>
        protected new long handleSectionChannel;

        static CppInvokableMethod _destructorSectionChannel;

        static CppInvokableMethod _SectionChannel0;
        static CppInvokableMethod _SectionChannel1;
        static CppInvokableMethod _Height0;
        static CppInvokableMethod _Height1;
        static CppInvokableMethod _FlangeWidth0;
        static CppInvokableMethod _FlangeWidth1;
        static CppInvokableMethod _WebThickness0;
        static CppInvokableMethod _WebThickness1;
        static CppInvokableMethod _FlangeThickness0;
        static CppInvokableMethod _FlangeThickness1;
        static CppInvokableMethod _WebOrientation0;
        static CppInvokableMethod _WebOrientation1;
        static CppInvokableMethod _FilletRadius0;
        static CppInvokableMethod _FilletRadius1;

        internal static new void EnsureRegistered() { }
        static SectionChannel()
        {
            CppClassHandler<SectionChannel>.RegisterConstructorFromHandle((handle) => new SectionChannel(new CppHandle(handle)));
            CppClassHandler<SectionChannel>.SetHandleGetter((value) => value.handleSectionChannel);

            CppType x_typeSectionChannel = ModuleInitializer.typeLibrary.GetTypeFromName("SectionChannel");
            CppType x_inheritedTypeSection = ModuleInitializer.typeLibrary.GetTypeFromName("Section");
            CppInvokableMethod converterFromSectionToSectionChannel = x_inheritedTypeSection.CreateDownCastConversion(x_typeSectionChannel);
            CppInvokableMethod converterFromSectionChannelToSection = x_typeSectionChannel.CreateUpCastConversion(x_inheritedTypeSection);
            CppClassHandler<Section>.AddDowncasting((handle, performUpcast) =>
            {
                long tryDowncastHandle = converterFromSectionToSectionChannel.Invoke(handle);
                if (tryDowncastHandle != 0)
                {
                    SectionChannel instance = (CppClassHandler<SectionChannel>.TryDowncast(tryDowncastHandle, false) ?? new SectionChannel(new CppHandle(tryDowncastHandle)));
                    instance.handleSection = handle;
                    return instance;
                }
                return null;
            });

            CppClassHandler<SectionChannel>.SetUpcasting((value, handle) => {
                value.handleSection = converterFromSectionChannelToSection.Invoke(handle);
                CppClassHandler<Section>.TryUpcast(value, value.handleSection);
                return true;
            });


            _destructorSectionChannel = x_typeSectionChannel.CreateDestructor();
            _SectionChannel0 = x_typeSectionChannel.GetNamedMethod("SectionChannel", 0).CreateInvokableMethod();
            _SectionChannel1 = x_typeSectionChannel.GetNamedMethod("SectionChannel", 1).CreateInvokableMethod();
            _Height0 = x_typeSectionChannel.GetNamedMethod("Height", 0).CreateInvokableMethod();
            _Height1 = x_typeSectionChannel.GetNamedMethod("Height", 1).CreateInvokableMethod();
            _FlangeWidth0 = x_typeSectionChannel.GetNamedMethod("FlangeWidth", 0).CreateInvokableMethod();
            _FlangeWidth1 = x_typeSectionChannel.GetNamedMethod("FlangeWidth", 1).CreateInvokableMethod();
            _WebThickness0 = x_typeSectionChannel.GetNamedMethod("WebThickness", 0).CreateInvokableMethod();
            _WebThickness1 = x_typeSectionChannel.GetNamedMethod("WebThickness", 1).CreateInvokableMethod();
            _FlangeThickness0 = x_typeSectionChannel.GetNamedMethod("FlangeThickness", 0).CreateInvokableMethod();
            _FlangeThickness1 = x_typeSectionChannel.GetNamedMethod("FlangeThickness", 1).CreateInvokableMethod();
            _WebOrientation0 = x_typeSectionChannel.GetNamedMethod("WebOrientation", 0).CreateInvokableMethod();
            _WebOrientation1 = x_typeSectionChannel.GetNamedMethod("WebOrientation", 1).CreateInvokableMethod();
            _FilletRadius0 = x_typeSectionChannel.GetNamedMethod("FilletRadius", 0).CreateInvokableMethod();
            _FilletRadius1 = x_typeSectionChannel.GetNamedMethod("FilletRadius", 1).CreateInvokableMethod();
        }

        /// <summary>
        /// Create an instance from an existing handle.
        /// </summary>
        protected SectionChannel(CppHandle handle)
            : base(new CppHandle(0))
        {
            handleSectionChannel = handle.handle;
        }

        /// <summary>
        /// Create a new instance.
        /// </summary>
        public SectionChannel(Double height, Double flangeWidth, Double webThickness, Double flangeThickness, WebOrientation webOrientation)
            : base(new CppHandle(0))
        {
            handleSectionChannel = _SectionChannel0.Invoke
                (BitConverter.DoubleToInt64Bits(height),
                BitConverter.DoubleToInt64Bits(flangeWidth),
                BitConverter.DoubleToInt64Bits(webThickness),
                BitConverter.DoubleToInt64Bits(flangeThickness),
                (long)webOrientation);
            CppClassHandler<SectionChannel>.TryUpcast(this, handleSectionChannel);
        }

        /// <summary>
        /// Create a new instance.
        /// </summary>
        public SectionChannel(Double height, Double flangeWidth, Double webThickness, Double flangeThickness, Double filletRadius, WebOrientation webOrientation)
            : base(new CppHandle(0))
        {
            handleSectionChannel = _SectionChannel1.Invoke
                (BitConverter.DoubleToInt64Bits(height),
                BitConverter.DoubleToInt64Bits(flangeWidth),
                BitConverter.DoubleToInt64Bits(webThickness),
                BitConverter.DoubleToInt64Bits(flangeThickness),
                BitConverter.DoubleToInt64Bits(filletRadius),
                (long)webOrientation);
            CppClassHandler<SectionChannel>.TryUpcast(this, handleSectionChannel);
        }

        /// <summary>
        /// Get or set the Height property value.
        /// </summary>
        public Double Height
        {
            get { return BitConverter.Int64BitsToDouble(_Height1.Invoke(handleSectionChannel)); }
            set { _Height0.Invoke(handleSectionChannel, BitConverter.DoubleToInt64Bits(value)); }
        }

        /// <summary>
        /// Get or set the FlangeWidth property value.
        /// </summary>
        public Double FlangeWidth
        {
            get { return BitConverter.Int64BitsToDouble(_FlangeWidth1.Invoke(handleSectionChannel)); }
            set { _FlangeWidth0.Invoke(handleSectionChannel, BitConverter.DoubleToInt64Bits(value)); }
        }

        /// <summary>
        /// Get or set the WebThickness property value.
        /// </summary>
        public Double WebThickness
        {
            get { return BitConverter.Int64BitsToDouble(_WebThickness1.Invoke(handleSectionChannel)); }
            set { _WebThickness0.Invoke(handleSectionChannel, BitConverter.DoubleToInt64Bits(value)); }
        }

        /// <summary>
        /// Get or set the FlangeThickness property value.
        /// </summary>
        public Double FlangeThickness
        {
            get { return BitConverter.Int64BitsToDouble(_FlangeThickness1.Invoke(handleSectionChannel)); }
            set { _FlangeThickness0.Invoke(handleSectionChannel, BitConverter.DoubleToInt64Bits(value)); }
        }

        /// <summary>
        /// Get or set the WebOrientation property value.
        /// </summary>
        public WebOrientation WebOrientation
        {
            get { return (WebOrientation)_WebOrientation1.Invoke(handleSectionChannel); }
            set { _WebOrientation0.Invoke(handleSectionChannel, (long)value); }
        }

        /// <summary>
        /// Get or set the FilletRadius property value.
        /// </summary>
        public Double FilletRadius
        {
            get { return BitConverter.Int64BitsToDouble(_FilletRadius1.Invoke(handleSectionChannel)); }
            set { _FilletRadius0.Invoke(handleSectionChannel, BitConverter.DoubleToInt64Bits(value)); }
        }

        /// <summary>
        /// Free native resources.
        /// </summary>
        public override void Dispose()
        {
            if (handleSection == 0) return;
            _destructorSectionChannel.Invoke(handleSectionChannel);
            base.Dispose();
        }
    }
}
