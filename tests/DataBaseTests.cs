/*
 * Checks the SQLite-backed conn class against a fresh database from Comun.BaseNueva in each test,
 * so no rows carry over between tests. The local Factura helper turns Comun.JsonFactura text into
 * invoice objects. Each test inserts through both insertarDato overloads and reads back through
 * the query methods, checking type codes, inclusive date ranges, status filtering, the per-user
 * tables and which duplicate inserts raise SQLiteException. Order matters inside a test: status
 * updates, crearTablaPeticiones and the list deletions run before the reads that depend on them.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using Clases;
using DataBase;
using Xunit;

namespace Tests
{
    public class DataBaseTests
    {
        /// <summary>
        /// Fields after the parse are set directly on the object rather than taken from the JSON;
        /// status defaults to "Vigente", so only the cancelled cases pass it.
        /// </summary>
        static General.Factura Factura(string uuid, string tipo, string fecha, string total, string status = "Vigente")
        {
            string json = Comun.JsonFactura(uuid, tipo, fecha, total);
            var factura = General.Factura.FromJson(json);
            // Keeping the raw JSON is what lets getFactura later return a Json column containing
            // cfdi:Comprobante.
            factura.json = json;
            factura.archivo = uuid + ".xml";
            factura.valido = status;
            factura.tipoRelacion = "01";
            // Prefixing the UUID gives each invoice a distinct related UUID, so "REL-U1" can be
            // asserted for U1.
            factura.relacionUUID = "REL-" + uuid;
            return factura;
        }

        [Fact]
        public void FacturasSeGuardanConAmbasFormasYSeLeenPorTipoYUuid()
        {
            conn db = Comun.BaseNueva();
            db.insertarDato(Factura("U1", "ingreso", "2023-04-09", "116.00"));
            db.insertarDato(Factura("U2", "egreso", "2023-05-01", "50.00", "Cancelado"));
            // The positional overload takes the one-letter type code directly ("N") with
            // placeholder JSON "{}", so U3 reaches the payroll query without a parsed object.
            db.insertarDato("U3", "N", "300.00", "AAA010101AAA", "EMISOR", "XAXX010101000", "RECEPTOR", "2023-06-01", "Vigente", "U3.xml", "{}");
            db.insertarDato(Factura("U4", "pago", "2023-06-02", "0"));

            DataTable todas = db.getFacturas();
            Assert.Equal(4, todas.Rows.Count);
            DataRow u1 = todas.Select("UUID = 'U1'").Single();
            // The object form stores the type word as its code: "ingreso" is read back as "I".
            Assert.Equal("I", u1["TipoDeComprobante"]);
            Assert.Equal("2023-04-09", u1["Fecha"]);
            Assert.Equal("AAA010101AAA", u1["EmisorRfc"]);
            Assert.Equal("REL-U1", u1["RelacionUUID"]);
            Assert.Equal("00001000000400000000", u1["NoCertificadoSat"]);

            // Each category query returns exactly one row here: "egreso" lands in credit notes,
            // "N" in payroll and "pago" in payment receipts.
            Assert.Equal("U2", db.getNotasDeCredito().Rows.Cast<DataRow>().Single()["UUID"]);
            Assert.Equal("U3", db.getNomina().Rows.Cast<DataRow>().Single()["UUID"]);
            Assert.Equal("U4", db.getRecepcionDePagos().Rows.Cast<DataRow>().Single()["UUID"]);
            // The short form dates the row by its stamp day, which a range ending that day takes.
            Assert.Equal("U3", db.filtroConFecha("N", "2023-06-01", "2023-06-01").Rows.Cast<DataRow>().Single()["UUID"]);
            // Only U1 is an "I" invoice; an empty type code matches every type, returning all four
            // rows.
            Assert.Single(db.filtroSinFecha("I").Rows);
            Assert.Equal(4, db.filtroSinFecha("").Rows.Count);

            DataTable una = db.getFactura("U1");
            Assert.Equal("U1.xml", una.Rows[0]["Archivo"]);
            Assert.Contains("cfdi:Comprobante", (string)una.Rows[0]["Json"]);
            // An unknown UUID yields an empty table rather than an exception.
            Assert.Empty(db.getFactura("NO-EXISTE").Rows);

            // UUID UNIQUE: a second insert of the same invoice is rejected
            Assert.Throws<SQLiteException>(() => db.insertarDato(Factura("U1", "ingreso", "2023-04-09", "116.00")));
        }

        /// <summary>
        /// Both bounds are inclusive: A on 2023-04-01 and B on 2023-04-30 are counted, D on
        /// 2023-05-01 is not, and the empty type also counts the egreso C, giving 3. With "I", C
        /// drops out, leaving A and B. A range from the 2nd to the 14th contains none of the four
        /// dates.
        /// </summary>
        [Fact]
        public void FiltroConFechaIncluyeAmbosLimitesYFiltraPorTipo()
        {
            conn db = Comun.BaseNueva();
            db.insertarDato(Factura("A", "ingreso", "2023-04-01", "1"));
            db.insertarDato(Factura("B", "ingreso", "2023-04-30", "1"));
            db.insertarDato(Factura("C", "egreso", "2023-04-15", "1"));
            db.insertarDato(Factura("D", "ingreso", "2023-05-01", "1"));

            Assert.Equal(3, db.filtroConFecha("", "2023-04-01", "2023-04-30").Rows.Count);
            var ingresos = db.filtroConFecha("I", "2023-04-01", "2023-04-30").Rows.Cast<DataRow>().Select(r => (string)r["UUID"]).OrderBy(u => u);
            Assert.Equal(new[] { "A", "B" }, ingresos);
            Assert.Empty(db.filtroConFecha("", "2023-04-02", "2023-04-14").Rows);
        }

        /// <summary>
        /// getChart counts invoices per month, with the count in column 0 and the year and month in
        /// columns 1 and 2, as the "2023-04" key built from them shows: two April invoices, one in
        /// May. tablaPivote keeps Total numeric (10.5) and leaves out the Json column. columnas
        /// lists 35 names, and reporte takes a comma-separated column list, returning just those 2
        /// columns for all 3 rows.
        /// </summary>
        [Fact]
        public void GraficaPivoteColumnasYReporte()
        {
            conn db = Comun.BaseNueva();
            db.insertarDato(Factura("A", "ingreso", "2023-04-01", "10.5"));
            db.insertarDato(Factura("B", "ingreso", "2023-04-20", "1"));
            db.insertarDato(Factura("C", "ingreso", "2023-05-02", "1"));

            DataTable chart = db.getChart();
            var porMes = chart.Rows.Cast<DataRow>().ToDictionary(r => r[1] + "-" + r[2], r => Convert.ToInt32(r[0]));
            Assert.Equal(2, porMes["2023-04"]);
            Assert.Equal(1, porMes["2023-05"]);

            DataTable pivote = db.tablaPivote();
            Assert.Equal(10.5, Convert.ToDouble(pivote.Select("UUID = 'A'")[0]["Total"]));
            Assert.False(pivote.Columns.Contains("Json"));

            var columnas = db.columnas();
            Assert.Contains("ReceptorUsoCfdi", columnas);
            Assert.Equal(35, columnas.Count);
            DataTable reporte = db.reporte("UUID, EmisorRfc");
            Assert.Equal(2, reporte.Columns.Count);
            Assert.Equal(3, reporte.Rows.Count);
        }

        /// <summary>
        /// validarDatos returns only "Vigente" rows, so B is excluded from the start. Cancelling A
        /// empties the result. Updating a UUID that does not exist does not throw.
        /// </summary>
        [Fact]
        public void ValidarDatosSoloVigentesYActualizarStatus()
        {
            conn db = Comun.BaseNueva();
            db.insertarDato(Factura("A", "ingreso", "2023-04-01", "1"));
            db.insertarDato(Factura("B", "ingreso", "2023-04-01", "1", "Cancelado"));

            Assert.Equal("A", db.validarDatos().Rows.Cast<DataRow>().Single()["UUID"]);
            db.actualizarDato("A", "Cancelado");
            db.actualizarDato("NO-EXISTE", "Vigente");
            Assert.Empty(db.validarDatos().Rows);
        }

        /// <summary>
        /// The RFC is unique in the user's data, so a second agregarMisDatos throws while
        /// actualizarMisDatos replaces PFX and Pass in place. crearTablaPeticiones runs before any
        /// request is added. traerPeticiones filters by RFC, returning only ID1, which after status
        /// "3" reads as downloaded and keeps its 23:59 end time. The licence reads as "" until set,
        /// and the last update wins. Each actualizarConfiguracion call adds a row.
        /// </summary>
        [Fact]
        public void MisDatosPeticionesLicenciaYConfiguracion()
        {
            conn db = Comun.BaseNueva();
            db.traerMisDatos();
            db.agregarMisDatos("a.pfx", "AAA010101AAA", "x");
            Assert.Throws<SQLiteException>(() => db.agregarMisDatos("b.pfx", "AAA010101AAA", "y"));
            db.actualizarMisDatos("b.pfx", "AAA010101AAA", "y");
            DataRow dato = db.traerMisDatos().Rows.Cast<DataRow>().Single();
            Assert.Equal("b.pfx", dato["PFX"]);
            Assert.Equal("y", dato["Pass"]);
            db.borrarMisDatos("AAA010101AAA");
            Assert.Empty(db.traerMisDatos().Rows);

            db.crearTablaPeticiones();
            db.agregarPeticion("ID1", "0", "Emitidos", new DateTime(2023, 1, 1), new DateTime(2023, 1, 31, 23, 59, 0), "1", "AAA010101AAA");
            db.agregarPeticion("ID2", "0", "Recibidos", new DateTime(2023, 1, 1), new DateTime(2023, 1, 31), "1", "BBB010101BBB");
            db.actualizarPeticion("ID1", "3");
            DataRow peticion = db.traerPeticiones("AAA010101AAA").Rows.Cast<DataRow>().Single();
            Assert.Equal("3", peticion["EstadoSolicitud"]);
            Assert.True(Convert.ToBoolean(peticion["Descargada"]));
            Assert.Equal(new DateTime(2023, 1, 31, 23, 59, 0), Convert.ToDateTime(peticion["FechaFinal"]));

            Assert.Equal("", db.traerLicencia());
            db.actualizarLicencia("LIC-1");
            db.actualizarLicencia("LIC-2");
            Assert.Equal("LIC-2", db.traerLicencia());

            Assert.Empty(db.traerConfiguracion().Rows);
            db.actualizarConfiguracion();
            db.actualizarConfiguracion();
            Assert.Equal(2, db.traerConfiguracion().Rows.Count);
        }

        /// <summary>
        /// borrarDatos empties the EFO list, whose RFC is unique, so the second insert throws until
        /// the list is cleared. validarEFO returns the listed row or nothing. The user's list is
        /// unique too. Updating an unlisted RFC with an empty situation stores the fixed not-listed
        /// text and an empty name, discarding the name passed. borrarDatoUsuario removes only the
        /// given RFC.
        /// </summary>
        [Fact]
        public void ListaEFOsYListaDelUsuario()
        {
            conn db = Comun.BaseNueva();
            db.borrarDatos();
            db.insertarDato("EFO010101AAA", "EMPRESA FANTASMA, S.A.", "Definitivo");
            Assert.Throws<SQLiteException>(() => db.insertarDato("EFO010101AAA", "OTRA", "Presunto"));
            db.borrarDatos();
            db.insertarDato("EFO010101AAA", "EMPRESA FANTASMA, S.A.", "Definitivo");

            Assert.Equal("Definitivo", db.validarEFO("EFO010101AAA").Rows[0]["Situacion"]);
            Assert.Empty(db.validarEFO("LIM010101AAA").Rows);

            db.traerEFOs();
            db.insertarDatoUsuario("EFO010101AAA");
            db.insertarDatoUsuario("LIM010101AAA");
            Assert.Throws<SQLiteException>(() => db.insertarDatoUsuario("LIM010101AAA"));
            db.actualizarDatoUsuario("EFO010101AAA", "EMPRESA FANTASMA, S.A.", "Definitivo");
            db.actualizarDatoUsuario("LIM010101AAA", "ignorado", "");

            DataTable lista = db.traerEFOs();
            Assert.Equal("Definitivo", lista.Select("RFC = 'EFO010101AAA'")[0]["Situacion"]);
            DataRow limpio = lista.Select("RFC = 'LIM010101AAA'")[0];
            Assert.Equal("RFC no se encuentra en listas negras", limpio["Situacion"]);
            Assert.Equal("", limpio["Nombre"]);

            db.borrarDatoUsuario("EFO010101AAA");
            Assert.Equal("LIM010101AAA", db.traerEFOs().Rows.Cast<DataRow>().Single()["RFC"]);
        }
    }
}
