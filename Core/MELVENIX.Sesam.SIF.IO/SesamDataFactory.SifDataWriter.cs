using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace MELVENIX.Sesam.SIF.IO;

public static partial class SesamDataFactory
{
    internal partial class SifDataWriter
    {
        /// <summary>
        /// Writes the text lines of a text card; dataTypeIndex is the card's index, -1 for cards
        /// without one (DATE).
        /// </summary>
        public virtual unsafe bool WriteText(string name, long dataTypeIndex, List<string> sifText)
        {
            return WithTexts(sifText, (texts, count) =>
                ISifDataWriter_WriteText(_writer, SifDataType_Make(name, _ihref), (int)dataTypeIndex, (data_t*)texts, count));
        }

        /// <summary>
        /// Hands the lines to native code as the reader gets them back: one pointer and byte
        /// length a line, not null terminated, pinned for the call only.
        /// </summary>
        protected static unsafe bool WithTexts(List<string> sifText, Func<nint, int, bool> write)
        {
            var handles = new GCHandle[sifText.Count];
            var texts = new data_t[sifText.Count];
            try
            {
                for (int i = 0; i < texts.Length; i++)
                {
                    byte[] bytes = Encoding.ASCII.GetBytes(sifText[i]);
                    handles[i] = GCHandle.Alloc(bytes, GCHandleType.Pinned);
                    texts[i] = new data_t { bytes = handles[i].AddrOfPinnedObject(), length = (ulong)bytes.Length };
                }
                fixed (data_t* p = texts)
                {
                    return write((nint)p, texts.Length);
                }
            }
            finally
            {
                foreach (var handle in handles)
                {
                    if (handle.IsAllocated) handle.Free();
                }
            }
        }
    }
}
