# Helper script of the Python scripting service (written from its callers): the literal names
# that scripts written for JavaScript use.
null = None
true = True
false = False
