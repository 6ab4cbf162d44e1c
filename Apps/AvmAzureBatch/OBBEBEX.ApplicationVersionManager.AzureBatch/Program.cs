/*
 * Entry point that runs environment-driven application registration without setting up logging.
 */
namespace OBBEBEX.ApplicationVersionManager.AzureBatch
{
    class Program
    {
        static void Main(string[] args)
        {
            InitializeAVM.Init();
        }
    }
}
