/*
 * Tests the hub form against the local server from Comun.Servidor. On load, the hub fetches the
 * EFO list when the file is missing or at least five days old, writes it to disk and reloads the
 * database table. A copy younger than that is kept. The Actualizar helper shows a hub and waits
 * for btnEFOs to become enabled, which the tests treat as the refresh being finished. Each tool
 * button is also checked to open its tool.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Herramientas;
using Xunit;

namespace Tests
{
    public class HerramientasFormaTests
    {
        // The hub's own path: the program's folder followed by Configuracion\Lista_EFOs.txt.
        static readonly string lista = AppDomain.CurrentDomain.BaseDirectory + @"Configuracion\Lista_EFOs.txt";

        static void Actualizar()
        {
            using (var hub = new HerramientasForma())
            {
                var efos = Cfdi.Campo<Button>(hub, "btnEFOs");
                var limite = DateTime.Now.AddSeconds(60);
                hub.Show();
                // Application.DoEvents lets the hub's load work and UI updates run on this thread;
                // the loop stops when the button enables or after 60 seconds, and the assert fails
                // on timeout.
                while (!efos.Enabled && DateTime.Now < limite)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
                Assert.True(efos.Enabled);
            }
        }

        [Fact]
        public void AlCargarActualizaLaListaDeEFOsCuandoFaltaOTieneCincoDias()
        {
            Comun.Servidor();
            DataBase.conn db = Comun.BaseNueva();
            // With the file gone, the load must download it.
            File.Delete(lista);

            Actualizar();

            // The saved file must match the server's CSV text exactly, and the table is loaded
            // from it; the header's "RFC" value does not become a row.
            Assert.Equal(File.ReadAllText(Path.Combine(ServidorSAT.Registro.Carpeta, "Listado_Completo_69-B.csv")), File.ReadAllText(lista));
            Assert.Equal("SERVICIOS FANTASMAS.A. DE C.V.", db.validarEFO("EFO010101AB1").Rows[0]["Nombre"]);
            Assert.Equal("Presunto", db.validarEFO("EFO020202CD2").Rows[0]["Situacion"]);
            Assert.Single(db.validarEFO("EFO040404GH4").Rows);
            Assert.Empty(db.validarEFO("RFC").Rows);

            // A copy younger than five days is kept: nothing downloaded, the table untouched.
            db.borrarDatos();
            // This marker row shows whether the table was reloaded: it survives only if no refresh
            // happened.
            db.insertarDato("MARCA010101AAA", "", "");
            File.WriteAllText(lista, "copia local");
            File.SetLastWriteTime(lista, DateTime.Now.AddDays(-4));
            Actualizar();
            Assert.Equal("copia local", File.ReadAllText(lista));
            Assert.Single(db.validarEFO("MARCA010101AAA").Rows);

            // At exactly five days old the copy counts as stale: the marker disappears and the
            // server's list is loaded again.
            File.SetLastWriteTime(lista, DateTime.Now.AddDays(-5));
            Actualizar();
            Assert.Empty(db.validarEFO("MARCA010101AAA").Rows);
            Assert.Single(db.validarEFO("EFO030303EF3").Rows);
        }

        [Fact]
        public void CadaBotonAbreSuHerramienta()
        {
            Comun.Servidor();
            Comun.BaseNueva();
            using (var hub = new HerramientasForma())
            {
                // Each of the seven handlers must yield a single entry equal to its tool's name,
                // in the same order as the buttons.
                Assert.False(Cfdi.Campo<Button>(hub, "btnFacturasComplementos").Enabled);
                var herramientas = new[] { "btnRenombrar", "btnGenerarPDF", "btnOrdenar", "btnValidar", "btnReportePersonalizado", "btnOrdenarNuevo", "btnEFOs" }
                    .Select(boton => Cfdi.Ejecutar(hub, boton + "_Click").Single());
                Assert.Equal(new[] { "Renombrar", "GenerarPDF", "ordenarFacturas", "Validar", "ReportePersonalizado", "acomodarFacturas", "EFOs" }, herramientas);
            }
        }
    }
}
