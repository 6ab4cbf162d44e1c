/*
 * Tracks the active content and the active document, opens, closes and lists documents, and saves
 * or restores the layout through a stream. It also registers and shows tool view models by type,
 * and Configure pairs a source type with another type.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    public interface IViewManager
    {
        IContentViewModel ActiveContent { get; set; }

        IDocumentViewModel ActiveDocument { get; set; }

        void CloseDocument(IDocumentViewModel document);

        IEnumerable<IDocumentViewModel> GetDocuments();

        void OpenDocument(IDocumentViewModel document);

        void RestoreLayout(Stream s);

        void SaveLayout(Stream s);

        T ShowTool<T>() where T : IToolViewModel;

        void RegisterToolViewModel<T>();

        void Configure(Type sourceType, Type type);
    }
}
