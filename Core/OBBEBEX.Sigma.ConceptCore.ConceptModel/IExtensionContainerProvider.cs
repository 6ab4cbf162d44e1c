/*
 * Supplies the extension container associated with a given concept type.
 */
using System;
using GALDALOR.Sesam.Commons.ApplicationCore;
using OBBEBEX.Sigma.ApplicationCore;

namespace OBBEBEX.Sigma.ConceptCore.ConceptModel {
    public interface IExtensionContainerProvider {
        IExtensionContainer GetExtensionContainer (Type conceptType);
    }
}
