/*
 * Runs four tool forms by setting their text boxes and invoking click handlers, each test using a
 * fresh database or fresh temporary folders. The EFOs form is checked through its grid against the
 * database's EFO list and the user's list. The report form takes its columns from a template XML
 * and writes xls, csv and txt files, which are read back afterwards. The two sorting forms share
 * the Ordenar helper, which builds the same two invoices for both and returns the relative paths
 * each form produces.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Herramientas;
using Xunit;

namespace Tests
{
    /// <summary>The four tools the hub opens: EFOs, ReportePersonalizado, ordenarFacturas, acomodarFacturas.</summary>
    public class HerramientasFormasTests
    {
        /// <summary>
        /// SingleOrDefault makes this return null when the RFC is not in the grid, and throw if the
        /// RFC appears twice.
        /// </summary>
        static string Situacion(DataGridView grid, string rfc) =>
            ((DataTable)grid.DataSource).Rows.Cast<DataRow>().Where(r => (string)r["RFC"] == rfc).Select(r => (string)r["Situacion"]).SingleOrDefault();

        [Fact]
        public void EFOsAgregaValidaYEliminaRfcs()
        {
            DataBase.conn db = Comun.BaseNueva();
            db.borrarDatos();
            db.insertarDato("EFO010101AB1", "SERVICIOS FANTASMA SA", "Definitivo");
            using (var forma = new EFOs())
            {
                forma.Show();
                var grid = Cfdi.Campo<DataGridView>(forma, "dgvEFOs");

                // The RFC is typed in lowercase but later found as "EFO010101AB1", so it is stored
                // in uppercase and matched against the list.
                Cfdi.Texto(forma, "txtRFC", "efo010101ab1");
                Cfdi.Ejecutar(forma, "btnAgregar_Click");
                Cfdi.Texto(forma, "txtRFC", "LIM010101AAA");
                Cfdi.Ejecutar(forma, "btnAgregar_Click");
                Assert.Equal("Definitivo", Situacion(grid, "EFO010101AB1"));
                Assert.Equal("RFC no se encuentra en listas negras", Situacion(grid, "LIM010101AAA"));

                Cfdi.Texto(forma, "txtRFC", "LIM010101AAA");
                // Re-adding an RFC is rejected with a message, and a text box holding only a space
                // counts as empty.
                Assert.StartsWith("El RFC ya se encuentra en la lista", Cfdi.Ejecutar(forma, "btnAgregar_Click").Single());
                Cfdi.Texto(forma, "txtRFC", " ");
                Assert.Equal(new[] { "Favor de llenar todos los campos" }, Cfdi.Ejecutar(forma, "btnAgregar_Click"));

                // Once LIM010101AAA is listed, btnValidar re-checks the user's list and the grid
                // shows "Presunto".
                db.insertarDato("LIM010101AAA", "AHORA LISTADO SA", "Presunto");
                Assert.Equal(new[] { "Proceso terminado satisfactoriamente" }, Cfdi.Ejecutar(forma, "btnValidar_Click"));
                Assert.Equal("Presunto", Situacion(grid, "LIM010101AAA"));

                // Deleting acts on the current cell's row, so the EFO row is selected first; it
                // leaves both the grid and the user's list.
                grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["RFC"].Value == "EFO010101AB1").Cells[0];
                Cfdi.Ejecutar(forma, "btnEliminar_Click");
                Assert.Null(Situacion(grid, "EFO010101AB1"));
                Assert.Equal("LIM010101AAA", db.traerEFOs().Rows.Cast<DataRow>().Single()["RFC"]);
            }
        }

        /// <summary>
        /// Adding picks from lstColumnas; removing and moving act on lstSeleccionadas.
        /// </summary>
        static void Elegir(ReportePersonalizado forma, string columna, string boton)
        {
            Cfdi.Campo<ListBox>(forma, boton == "btnAgregar_Click" ? "lstColumnas" : "lstSeleccionadas").SelectedItem = columna;
            Cfdi.Ejecutar(forma, boton);
        }

        [Fact]
        public void ReportePersonalizadoConLasColumnasElegidasEnSuOrden()
        {
            string carpeta = Comun.CarpetaTemporal();
            // The template supplies the column names and also sits in the scanned folder,
            // producing the 116.00 row.
            string plantilla = Cfdi.Escribir(carpeta, "plantilla.xml", Cfdi.Xml("UUID-P"));
            // Taxes per concept: the first cfdi:Impuestos is the concept's, without the receipt's totals.
            Cfdi.Escribir(Path.Combine(carpeta, "sub"), "b.xml", Cfdi.Xml("UUID-B", emisor: "BBB010101BBB", total: "50.00", conceptos:
                "<cfdi:Concepto ClaveProdServ=\"01010101\" Cantidad=\"1\" ClaveUnidad=\"H87\" Descripcion=\"Con impuestos\" ValorUnitario=\"100.00\" Importe=\"100.00\">" +
                "<cfdi:Impuestos><cfdi:Traslados><cfdi:Traslado Base=\"100.00\" Impuesto=\"002\" TipoFactor=\"Tasa\" TasaOCuota=\"0.160000\" Importe=\"16.00\" /></cfdi:Traslados></cfdi:Impuestos></cfdi:Concepto>"));
            // The payroll invoice and the unreadable file add no rows: the csv has a header plus
            // two lines, and the bad file does not stop the run.
            Cfdi.Escribir(carpeta, "nomina.xml", Cfdi.Xml("UUID-N", tipo: "N"));
            Cfdi.Escribir(carpeta, "danado.xml", "no es xml");
            string salida = Comun.CarpetaTemporal();

            using (var forma = new ReportePersonalizado())
            {
                forma.Show();
                Assert.Equal(new[] { "Debe seleccionar la plantilla primero" }, Cfdi.Ejecutar(forma, "btnGenerar_Click"));
                Cfdi.Texto(forma, "txtPlantilla", plantilla);
                Cfdi.Ejecutar(forma, "btnBuscar_Click");
                var columnas = Cfdi.Campo<ListBox>(forma, "lstColumnas").Items.Cast<string>().ToList();
                Assert.Contains("cfdi:Comprobante.Total", columnas);
                Assert.Contains("cfdi:Concepto.Descripcion", columnas);
                Assert.Contains("tfd:TimbreFiscalDigital.UUID", columnas);
                // Namespace declarations are not offered as columns.
                Assert.DoesNotContain("cfdi:Comprobante.xmlns:cfdi", columnas);
                Assert.Equal(new[] { "Debe seleccionar al menos una columna" }, Cfdi.Ejecutar(forma, "btnGenerar_Click"));

                // Add Rfc, UUID and Total, remove UUID, then move Total up, giving the column
                // order Total, Rfc that the headers check.
                Elegir(forma, "cfdi:Emisor.Rfc", "btnAgregar_Click");
                Elegir(forma, "tfd:TimbreFiscalDigital.UUID", "btnAgregar_Click");
                Elegir(forma, "cfdi:Comprobante.Total", "btnAgregar_Click");
                Elegir(forma, "tfd:TimbreFiscalDigital.UUID", "btnQuitar_Click");
                Elegir(forma, "cfdi:Comprobante.Total", "btnSubir_Click");
                Assert.Equal(new[] { "Debe seleccionar la ruta de los comprobantes primero" }, Cfdi.Ejecutar(forma, "btnGenerar_Click"));
                Cfdi.Texto(forma, "txtRuta", carpeta);

                Assert.Equal(new[] { "La ayuda no esta disponible en este equipo" }, Cfdi.Ejecutar(forma, "btnAyuda_Click"));
                // The extra argument is the output path, and its extension picks the format of
                // each report.
                foreach (string formato in new[] { "xls", "csv", "txt" })
                    Assert.Equal(new[] { "Reporte generado satisfactoriamente" }, Cfdi.Ejecutar(forma, "btnGenerar_Click", Path.Combine(salida, "reporte." + formato)));
                // b.xml's only cfdi:Impuestos is the concept's, so this column reads its 16.00
                // traslado.
                Elegir(forma, "cfdi:Impuestos.TotalImpuestosTrasladados", "btnAgregar_Click");
                Cfdi.Ejecutar(forma, "btnGenerar_Click", Path.Combine(salida, "impuestos.txt"));
            }

            var xls = Cfdi.LeerXls(Path.Combine(salida, "reporte.xls"));
            // Row 0 holds the headers, keyed by column position.
            Assert.Equal(new[] { "cfdi:Comprobante.Total", "cfdi:Emisor.Rfc" }, xls[0].OrderBy(c => c.Key).Select(c => c.Value));
            Assert.Equal(new[] { "116.00|AAA010101AAA", "50.00|BBB010101BBB" }, xls.Where(f => f.Key > 0).Select(f => f.Value[0] + "|" + f.Value[1]).OrderBy(v => v));
            var csv = File.ReadAllLines(Path.Combine(salida, "reporte.csv"));
            Assert.Equal("\"cfdi:Comprobante.Total\",\"cfdi:Emisor.Rfc\"", csv[0]);
            Assert.Contains("\"50.00\",\"BBB010101BBB\"", csv);
            Assert.Equal(3, csv.Length);
            Assert.Contains("116.00\tAAA010101AAA", File.ReadAllLines(Path.Combine(salida, "reporte.txt")));
            Assert.Contains("50.00\tBBB010101BBB\t16.00", File.ReadAllLines(Path.Combine(salida, "impuestos.txt")));
        }

        /// <summary>
        /// Writes a.xml with a sibling PDF, plus b.xml in a subfolder, on different dates and with
        /// different emitters. It runs the given form, then returns the sorted paths relative to
        /// the destination.
        /// </summary>
        static string[] Ordenar(Form forma)
        {
            string origen = Comun.CarpetaTemporal(), destino = Comun.CarpetaTemporal();
            string xml = Cfdi.Escribir(origen, "a.xml", Cfdi.Xml("UUID-A", fecha: "2023-04-09T10:00:00"));
            File.WriteAllText(Path.ChangeExtension(xml, ".pdf"), "pdf");
            Cfdi.Escribir(Path.Combine(origen, "sub"), "b.xml", Cfdi.Xml("UUID-B", emisor: "BBB010101BBB", fecha: "2022-12-31T23:00:00"));
            using (forma)
            {
                Cfdi.Texto(forma, "txtUbicadas", origen);
                Cfdi.Texto(forma, "txtGuardar", destino);
                Assert.Equal(new[] { "Proceso terminado satisfactoriamente" }, Cfdi.Ejecutar(forma, "btnOrdenar_Click"));
            }
            return Directory.GetFiles(destino, "*", SearchOption.AllDirectories).Select(f => f.Substring(destino.Length + 1)).OrderBy(f => f).ToArray();
        }

        [Fact]
        public void OrdenarFacturasPorRfcYPorFecha()
        {
            // ordenarFacturas groups by emitter RFC and flattens the subfolder, with the PDF
            // following its XML; acomodarFacturas adds year and month folders taken from each
            // invoice's date.
            Assert.Equal(new[] { "AAA010101AAA/a.pdf", "AAA010101AAA/a.xml", "BBB010101BBB/b.xml" }, Ordenar(new ordenarFacturas()));
            Assert.Equal(new[] { "2022/12/BBB010101BBB/b.xml", "2023/04/AAA010101AAA/a.pdf", "2023/04/AAA010101AAA/a.xml" }, Ordenar(new acomodarFacturas()));
            using (var forma = new ordenarFacturas())
                Assert.Equal(new[] { "Favor de llenar todos los campos" }, Cfdi.Ejecutar(forma, "btnOrdenar_Click"));
        }
    }
}
