# Helper script of the Python scripting service (written from its callers): the application
# services that the other helper scripts call.
from OBBEBEX.Sigma.ApplicationCore import ServiceContainer
from GALDALOR.Sesam.Commons.ConceptCore import IScriptingEnvironment


def _environment():
    """The scripting environment of the running application."""
    return ServiceContainer.Current.Resolve[IScriptingEnvironment]()
