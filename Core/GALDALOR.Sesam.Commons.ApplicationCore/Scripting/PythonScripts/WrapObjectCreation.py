# Helper module of the Python scripting service (written from its callers): the service passes
# every script through wrap_creations before running it.


def wrap_creations(source):
    """The script to run; object creations need no rewriting, so the source is returned as it is."""
    return source
