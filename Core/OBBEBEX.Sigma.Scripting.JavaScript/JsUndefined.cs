/*
 * One shared instance stands for the undefined value and prints as "undefined"; the private
 * constructor stops other code from making more, so comparing by reference against Value works.
 */
namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    /// <summary>
    /// Represents an undefined variable.
    /// </summary>
    public class JsUndefined
    {
        private static readonly JsUndefined instance = new JsUndefined();

        private JsUndefined() 
        {

        }

        public static JsUndefined Value
        {
            get
            {
                return instance;
            }
        }

        public override string ToString()
        {
            return "undefined";
        }
    }
}
