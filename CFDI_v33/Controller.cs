/*
 * Gives the partial Controller class a public parameterless constructor that does nothing.
 */
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using System.Web;

namespace CFDI_v33
{
    public partial class Controller
    {
        public Controller()
        {
        }
    }
}
