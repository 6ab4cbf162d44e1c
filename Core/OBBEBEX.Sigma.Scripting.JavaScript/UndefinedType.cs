/*
 * Holds one shared marker instance reached through Instance; the private constructor stops other
 * code from creating more.
 */
namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    public class UndefinedType
    {
        private static readonly UndefinedType instance = new UndefinedType();

        private UndefinedType()
        {
        }

        public static UndefinedType Instance
        {
            get
            {
                return instance;
            }
        }
    }
}
