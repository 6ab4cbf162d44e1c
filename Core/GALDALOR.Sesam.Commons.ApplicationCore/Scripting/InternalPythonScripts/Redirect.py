# Helper script of the Python scripting service (written from its callers): Python output goes to
# the .NET console, which the output service collects.
import sys
from System import Console


class _ConsoleWriter(object):
    def write(self, text):
        Console.Write(text)

    def flush(self):
        Console.Out.Flush()


sys.stdout = _ConsoleWriter()
sys.stderr = _ConsoleWriter()
