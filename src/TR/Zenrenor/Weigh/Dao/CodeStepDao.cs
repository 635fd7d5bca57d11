/*
 * Loads the seven most recent folios with their product code and the accumulated net weight of
 * steps 1 and 2, and returns them as CodeStep rows.
 */
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using RestSharp;
using System.Windows;
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Dao
{
    public class CodeStepDao
    {
        public static List<CodeStep> getCodeStep()
        {
            var codeSteps = new List<CodeStep>();
            using SqliteConnection cnn = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
            cnn.Open();
            try
            {
                // Each folio group yields one row, with vCode and dtCreation taken from one row of
                // that group. A step with no accumulated weight reads as 0 through IFNULL, so a
                // folio weighed only in step 1 at 120.5 gives fStep1 120.5 and fStep2 0. LIMIT 0,
                // 7 keeps the first seven rows after sorting newest first.
                SqliteCommand createCommand = new SqliteCommand("SELECT tcProduct.vCode,tdTransaction.vFolio,IFNULL((SELECT fNetWeight FROM tvAcumulatedNetWeight WHERE tvAcumulatedNetWeight.vFolio = tdTransaction.vFolio AND tvAcumulatedNetWeight.iStep = 1),0) as fStep1,IFNULL((SELECT fNetWeight FROM tvAcumulatedNetWeight WHERE tvAcumulatedNetWeight.vFolio = tdTransaction.vFolio AND tvAcumulatedNetWeight.iStep = 2),0) as fStep2,tdTransaction.dtCreation FROM tdTransaction LEFT JOIN tcProduct ON tcProduct.idProduct = tdTransaction.idProduct GROUP BY tdTransaction.vFolio ORDER BY tdTransaction.dtCreation DESC LIMIT 0, 7;", cnn);
                SqliteDataReader query = createCommand.ExecuteReader();
                while (query.Read())
                {
                    codeSteps.Add(new CodeStep(query["vCode"].ToString(), query["vFolio"].ToString(),
                        float.Parse(query["fStep1"].ToString()), float.Parse(query["fStep2"].ToString()), query["dtCreation"].ToString()));
                }
                return codeSteps;
            }
            catch (Exception ex)
            {
                // The message box takes the place of the exception, and the caller gets whatever
                // rows were added before it.
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return codeSteps;
            }
        }
    }
}
