using System.Collections.Generic;

namespace OBBEBEX.Sestra.API
{
    /// <summary>
    /// Receives what the engine streams during a run: start and stop, summary results, SIF cards,
    /// result case data, file names and messages (see SestraGrpcAPI's event dispatch).
    /// </summary>
    public interface ISestraSummaryResultListenerN
    {
        void Start();

        void Stop();

        void StoreResult(SummaryResultTypeN type, int id, double[] results);

        void StoreSifCard(string card_name, IReadOnlyList<int> sifRef, IReadOnlyList<double> dataValues);

        void StoreResultCaseData(int internal_result_case_number, int unit, int local_load_case_number,
            int global_load_case_number, int external_result_case_number, string load_case_name);

        void SetProgramVersion(string version);

        void SetInputInterfaceFiles(string T_file, string L_file);

        void SetAdditionalLoadsInterfaceFile(int id, string L_file);

        void StoreMessage(int type, string message);

        void FlushMessage(int type);
    }
}
