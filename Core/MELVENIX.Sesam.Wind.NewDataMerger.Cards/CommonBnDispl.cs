/*
 * Shared card constants; UndefinedNodeNo, which is -1, is the default node number of BNLoad.
 */
namespace MELVENIX.Sesam.Wind.NewDataMerger.Cards
{
    public static class CommonBnDispl
    {
        public const int UndefinedNodeNo = -1;
        public const int NDof            = 6;
        public const int Complex         = 0;
    }
}
