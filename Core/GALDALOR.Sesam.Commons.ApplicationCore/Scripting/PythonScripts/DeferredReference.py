# Helper script of the Python scripting service (written from its callers): the deferred
# reference that recorded scripts assign to reference properties, resolved when first read.
from GALDALOR.Commons.ModelCore import StringWrapper


def DeferredReference(path, referenceType):
    """A reference of the given concept type to the object at the path."""
    return Reference[referenceType](StringWrapper(path))
