using System.Data;

namespace CFDI_v33
{
    /// <summary>
    /// The report datasets of the printed forms. Their tables and columns are the schemas
    /// dsRecepcionPago.xsd and dsNomina.xsd, embedded in this assembly.
    /// </summary>
    public class dsRecepcionPago : DataSet
    {
        public dsRecepcionPago()
        {
            ReadXmlSchema(typeof(dsRecepcionPago).Assembly.GetManifestResourceStream("CFDI_v33.dsRecepcionPago.xsd"));
        }

        public DataTable FacturaG => Tables["FacturaG"];
        public DataTable FacturaD => Tables["FacturaD"];
        public DataTable Pago => Tables["Pago"];
        public DataTable DocRelacionados => Tables["DocRelacionados"];
    }

    public class dsNomina : DataSet
    {
        public dsNomina()
        {
            ReadXmlSchema(typeof(dsNomina).Assembly.GetManifestResourceStream("CFDI_v33.dsNomina.xsd"));
        }

        public DataTable FacturaG => Tables["FacturaG"];
        public DataTable FacturaD => Tables["FacturaD"];
        public DataTable _Nomina => Tables["Nomina"];
        public DataTable NominaPyD => Tables["NominaPyD"];
    }
}
