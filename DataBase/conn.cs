/*
 * Keeps the application's data in one SQLite file under the program folder: Facturas rows built
 * from a Factura object or from loose values, rows in Peticiones, PFX, RFC and Pass values in
 * MisDatos, a single Licencia value, RFC rows in EFOs and EFOsUsuario, and a Configuracion flag.
 * The constructor makes the folder, the file and the Facturas table. Each other table has its own
 * crearTabla method: the read methods for MisDatos, Licencia, EFOsUsuario and Configuracion call
 * theirs, and the other writers expect the table to exist already. Inserts into Facturas, MisDatos
 * and Peticiones go through reemplazar, which turns quoted column-name tokens in the SQL into
 * bound parameters. Reads come back as DataTable objects filled directly from a data reader.
 */
using System;
using System.Windows.Forms;
using System.Data.SQLite;
using System.Data;
using System.Collections.Generic;

namespace DataBase
{
    /// <summary>
    /// Each database method builds a new SQLiteConnection from cs, opens it and disposes it before
    /// returning. No connection or transaction links one call to the next, not even the separate
    /// delete and insert inside actualizarLicencia.
    /// </summary>
    public class conn
    {
        /// <summary>
        /// The two paths below are joined to this value with no separator of their own, so they
        /// depend on BaseDirectory ending in one, as it does for a normal application domain.
        /// </summary>
        public static string raiz = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Static initializers run in textual order, so raiz is already set here. If this line were
        /// moved above raiz, null + string would yield the relative path
        /// Configuracion\Configuracion.db, resolved against the current directory instead of the
        /// program folder.
        /// </summary>
        public static string archivoConfiguracion = raiz + @"Configuracion\Configuracion.db";
        /// <summary>
        /// With this connection string, System.Data.SQLite creates the file on Open when it does
        /// not exist yet, which createDB relies on.
        /// </summary>
        string cs = "URI=file:" + archivoConfiguracion;

        /// <summary>
        /// Building an instance is enough to get the folder, the file and the Facturas table. The
        /// other tables appear only when their crearTabla methods run.
        /// </summary>
        public conn()
        {
            // existeDB also creates the Configuracion folder as a side effect, so createDB can
            // open a file inside it. createDB runs only when the file is missing, so an existing
            // file is never checked for a Facturas table.
            if (!existeDB())
                createDB();
        }

        /// <summary>
        /// Any failure is shown in a message box and swallowed, so the caller carries on and the
        /// first later attempt to open the database is where the problem surfaces next.
        /// </summary>
        private void crearCarpetas()
        {
            try
            {
                if (!System.IO.Directory.Exists(raiz + @"Configuracion\"))
                    System.IO.Directory.CreateDirectory(raiz + @"Configuracion\");
            }catch(Exception)
            {
                MessageBox.Show("No se puedieron crear las carpetas de configuracion");
            }
        }

        /// <summary>
        /// Not a pure check: it ensures the folder exists before testing for the file, so even a
        /// caller that only asks ends up with the folder created.
        /// </summary>
        public Boolean existeDB()
        {
            crearCarpetas();
            return System.IO.File.Exists(archivoConfiguracion);
        }

        /// <summary>
        /// The file itself comes into being when the connection opens, and the statement then adds
        /// only Facturas. Because of "if not exists", calling it again on an existing database is
        /// harmless. Errors are shown in a message box and swallowed, so the constructor does not
        /// throw from here.
        /// </summary>
        public void createDB()
        {

            try
            {
                using (var con = new SQLiteConnection(cs))
                {
                    con.Open();

                    using (var cmd = new SQLiteCommand(con))
                    {
                        // UUID has no declared type and is the only constrained column. UNIQUE
                        // makes a second insert of the same UUID fail, while NULL UUIDs do not
                        // clash with each other. DECIMAL columns get SQLite numeric affinity, so
                        // text that reads as a number, such as 1234.50, is stored as a number.
                        cmd.CommandText = @"create table if not exists Facturas (
                                        UUID UNIQUE,
                                        Version TEXT,
                                        Fecha TEXT,
                                        Moneda TEXT,
                                        TipoCambio TEXT,
                                        SubTotal DECIMAL,
                                        Total DECIMAL,
                                        TotalImpuestosRetenidos DECIMAL,
                                        TotalImpuestosTrasladados DECIMAL,
                                        FormaPago TEXT,
                                        CondicionesDePago TEXT,
                                        TipoDeComprobante TEXT,
                                        MetodoPago TEXT,
                                        LugarExpedicion TEXT,
                                        NoCertificado TEXT,
                                        Serie TEXT,
                                        Folio TEXT,
                                        Certificado TEXT,
                                        Sello TEXT,
                                        TipoRelacion TEXT,
                                        RelacionUUID TEXT,
                                        FechaTimbrado TEXT,
                                        RfcProvCertif TEXT,
                                        SelloCfd TEXT,
                                        NoCertificadoSat TEXT,
                                        SelloSat TEXT,
                                        EmisorRfc TEXT,
                                        EmisorNombre TEXT,
                                        EmisorRegimenFiscal TEXT,
                                        ReceptorRfc TEXT,
                                        ReceptorNombre TEXT,
                                        ReceptorUsoCfdi TEXT,
                                        Status TEXT,
                                        Json TEXT,
                                        Archivo TEXT
                                        );";

                        cmd.ExecuteNonQuery();

                    }
                }
            }catch(Exception)
            {
                MessageBox.Show("No se pudo crear la base de datos");
            }
        }

        /// <summary>
        /// Fecha takes the day of FechaTimbrado as yyyy-MM-dd, the form that filtroConFecha compares
        /// with its bounds.
        /// </summary>
        public void insertarDato(string UUID, string TipoDeComprobante, string Total, string RfcEmisor, string NombreEmisor, string RfcReceptor, string NombreReceptor, string FechaTimbrado, string Status,string Archivo,string json)
        {
            // Columns not named in the INSERT stay NULL. Exceptions are not caught, so a repeated
            // UUID reaches the caller as a SQLiteException. date() keeps the yyyy-MM-dd part of a
            // value such as yyyy-MM-ddTHH:mm:ss. Text SQLite cannot read as a date leaves Fecha
            // NULL, and such a row never falls inside the range tested by filtroConFecha.
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();

                using (var cmd = new SQLiteCommand(con))
                {
                    // @FechaTimbrado appears twice in the SQL but is bound once below, and both
                    // uses take that same value.
                    cmd.CommandText = "INSERT INTO Facturas(UUID, TipoDeComprobante, Total, EmisorRfc, EmisorNombre, ReceptorRfc, ReceptorNombre, FechaTimbrado, Status, Archivo, json, Fecha) VALUES(@UUID, @TipoDeComprobante, @Total, @RfcEmisor, @NombreEmisor, @RfcReceptor, @NombreReceptor, @FechaTimbrado, @Status, @Archivo, @json, date(@FechaTimbrado))";
                    cmd.Parameters.AddWithValue("@UUID", UUID);
                    cmd.Parameters.AddWithValue("@TipoDeComprobante", TipoDeComprobante);
                    cmd.Parameters.AddWithValue("@Total", Total);
                    cmd.Parameters.AddWithValue("@RfcEmisor", RfcEmisor);
                    cmd.Parameters.AddWithValue("@NombreEmisor", NombreEmisor);
                    cmd.Parameters.AddWithValue("@RfcReceptor", RfcReceptor);
                    cmd.Parameters.AddWithValue("@NombreReceptor", NombreReceptor);
                    cmd.Parameters.AddWithValue("@FechaTimbrado", FechaTimbrado);
                    cmd.Parameters.AddWithValue("@Status", Status);
                    cmd.Parameters.AddWithValue("@Archivo", Archivo);
                    cmd.Parameters.AddWithValue("@json", json);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// The values list first holds each column name as a quoted token. reemplazarConDatos then
        /// swaps every token for a parameter and binds the matching value. The two lists must stay
        /// in the same order, and each token must be spelled exactly as it is in
        /// reemplazarConDatos, or that column would receive the literal token text.
        /// </summary>
        public void insertarDato( Clases.General.Factura factura )
        {
            using( var con = new SQLiteConnection( cs ) )
            {
                con.Open();

                using( var cmd = new SQLiteCommand( con ) )
                {
                    cmd.CommandText = @"INSERT INTO Facturas (
                          UUID,
                          Version,
                          Fecha,
                          Moneda,
                          TipoCambio,
                          SubTotal,
                          Total,
                          FormaPago,
                          CondicionesDePago,
                          TipoDeComprobante,
                          MetodoPago,
                          LugarExpedicion,
                          NoCertificado,
                          Serie,
                          Folio,
                          Certificado,
                          Sello,
                          TipoRelacion,
                          RelacionUUID,
                          FechaTimbrado,
                          RfcProvCertif,
                          SelloCfd,
                          NoCertificadoSat,
                          SelloSat,
                          EmisorRfc,
                          EmisorNombre,
                          EmisorRegimenFiscal,
                          ReceptorRfc,
                          ReceptorNombre,
                          ReceptorUsoCfdi,
                          TotalImpuestosRetenidos,
                          TotalImpuestosTrasladados,
                          Status,
                          Json,
                          Archivo
                      )
                      VALUES (
                          'UUID',
                          'Version',
                          'Fecha',
                          'Moneda',
                          'TipoCambio',
                          'SubTotal',
                          'Total',
                          'FormaPago',
                          'CondicionesDePago',
                          'TipoDeComprobante',
                          'MetodoPago',
                          'LugarExpedicion',
                          'NoCertificado',
                          'Serie',
                          'Folio',
                          'Certificado',
                          'Sello',
                          'TipoRelacion',
                          'RelacionUUID',
                          'FechaTimbrado',
                          'RfcProvCertif',
                          'SelloCfd',
                          'NoCertificadoSat',
                          'SelloSat',
                          'EmisorRfc',
                          'EmisorNombre',
                          'EmisorRegimenFiscal',
                          'ReceptorRfc',
                          'ReceptorNombre',
                          'ReceptorUsoCfdi',
                          'TotalImpuestosRetenidos',
                          'TotalImpuestosTrasladados',
                          'Status',
                          'Json',
                          'Archivo'
                      );";

                    // reemplazarConDatos returns the rewritten text rather than changing the
                    // command, so the result has to be assigned back before execution.
                    cmd.CommandText = reemplazarConDatos( cmd, factura );

                    cmd.ExecuteNonQuery();


                }
            }
        }

        /// <summary>
        /// Binds "@" + campo to the text of valor, where concatenation with "" turns null into an
        /// empty string, and returns cadena with the quoted token replaced. The quotes make the
        /// match exact: replacing 'Fecha' leaves 'FechaTimbrado' alone because the character after
        /// Fecha there is T, not a quote, and likewise 'Sello' does not touch 'SelloCfd'. The bare
        /// column names in the INSERT list carry no quotes and are never touched.
        /// </summary>
        private string reemplazar( SQLiteCommand cmd, string cadena, string campo, object valor )
        {
            // Every value is bound as a string, so dates and numbers must be formatted by the
            // caller before they reach this point.
            cmd.Parameters.AddWithValue( "@" + campo, "" + valor );
            return cadena.Replace( "'" + campo + "'", "@" + campo );
        }

        /// <summary>
        /// Runs the tokens in one fixed sequence, each call adding a parameter to cmd and returning
        /// the updated text, which feeds the next call. The nested objects down to
        /// TfdTimbreFiscalDigital, Emisor and Receptor are read without checks, so they must be
        /// present. Impuestos is the only one tested.
        /// </summary>
        private string reemplazarConDatos( SQLiteCommand cmd, Clases.General.Factura factura )
        {
            string cadena = cmd.CommandText;
            cadena = reemplazar( cmd, cadena, "UUID", factura.CfdiComprobante.CfdiComplemento.TfdTimbreFiscalDigital.Uuid );
            cadena = reemplazar( cmd, cadena, "Version", factura.CfdiComprobante.Version );
            // The comprobante's own date is cut to its day in yyyy-MM-dd form. That fixed-width
            // form is what lets filtroConFecha compare Fecha as plain text.
            cadena = reemplazar( cmd, cadena, "Fecha", factura.CfdiComprobante.Fecha.ToString("yyyy-MM-dd") );
            cadena = reemplazar( cmd, cadena, "Moneda", factura.CfdiComprobante.Moneda );
            cadena = reemplazar( cmd, cadena, "TipoCambio", factura.CfdiComprobante.TipoCambio );
            // Written with the invariant culture, so 1234.5 is stored as "1234.5" on any culture.
            cadena = reemplazar( cmd, cadena, "SubTotal", factura.CfdiComprobante.SubTotal.ToString(System.Globalization.CultureInfo.InvariantCulture) );
            cadena = reemplazar( cmd, cadena, "Total", factura.CfdiComprobante.Total.ToString(System.Globalization.CultureInfo.InvariantCulture) );
            cadena = reemplazar( cmd, cadena, "FormaPago", factura.CfdiComprobante.FormaPago );
            cadena = reemplazar( cmd, cadena, "CondicionesDePago", factura.CfdiComprobante.CondicionesDePago );
            // Stores only the first letter, upper-cased, which is the code that regresarPorTipo
            // and the get methods filter on.
            cadena = reemplazar( cmd, cadena, "TipoDeComprobante", tipoDeComprobante(factura.CfdiComprobante.TipoDeComprobante) );
            cadena = reemplazar( cmd, cadena, "MetodoPago", factura.CfdiComprobante.MetodoPago );
            cadena = reemplazar( cmd, cadena, "LugarExpedicion", factura.CfdiComprobante.LugarExpedicion );
            cadena = reemplazar( cmd, cadena, "NoCertificado", factura.CfdiComprobante.NoCertificado );
            cadena = reemplazar( cmd, cadena, "Serie", factura.CfdiComprobante.Serie );
            cadena = reemplazar( cmd, cadena, "Folio", factura.CfdiComprobante.Folio );
            cadena = reemplazar( cmd, cadena, "Certificado", factura.CfdiComprobante.Certificado );
            cadena = reemplazar( cmd, cadena, "Sello", factura.CfdiComprobante.Sello );
            cadena = reemplazar( cmd, cadena, "TipoRelacion", factura.tipoRelacion );
            cadena = reemplazar( cmd, cadena, "RelacionUUID", factura.relacionUUID );
            // Only the day is kept, so getChart groups by year and month of that day, and
            // Convert.ToDateTime in filtroSinFecha reads it as midnight.
            cadena = reemplazar( cmd, cadena, "FechaTimbrado", factura.CfdiComprobante.CfdiComplemento.TfdTimbreFiscalDigital.FechaTimbrado.ToString("yyyy-MM-dd") );
            cadena = reemplazar( cmd, cadena, "RfcProvCertif", factura.CfdiComprobante.CfdiComplemento.TfdTimbreFiscalDigital.RfcProvCertif );
            cadena = reemplazar( cmd, cadena, "SelloCfd", factura.CfdiComprobante.CfdiComplemento.TfdTimbreFiscalDigital.SelloCfd );
            cadena = reemplazar( cmd, cadena, "NoCertificadoSat", factura.CfdiComprobante.CfdiComplemento.TfdTimbreFiscalDigital.NoCertificadoSat );
            cadena = reemplazar( cmd, cadena, "SelloSat", factura.CfdiComprobante.CfdiComplemento.TfdTimbreFiscalDigital.SelloSat );
            cadena = reemplazar( cmd, cadena, "EmisorRfc", factura.CfdiComprobante.Emisor.Rfc );
            cadena = reemplazar( cmd, cadena, "EmisorNombre", factura.CfdiComprobante.Emisor.Nombre );
            cadena = reemplazar( cmd, cadena, "EmisorRegimenFiscal", factura.CfdiComprobante.Emisor.RegimenFiscal );
            cadena = reemplazar( cmd, cadena, "ReceptorRfc", factura.CfdiComprobante.Receptor.Rfc );
            cadena = reemplazar( cmd, cadena, "ReceptorNombre", factura.CfdiComprobante.Receptor.Nombre );
            cadena = reemplazar( cmd, cadena, "ReceptorUsoCfdi", factura.CfdiComprobante.Receptor.ReceptorUsoCfdi );
            // Both tax totals depend on Impuestos. When it is absent, each else branch binds a
            // fixed text in place of a total.
            if( factura.CfdiComprobante.Impuestos != null )
                cadena = reemplazar( cmd, cadena, "TotalImpuestosRetenidos", factura.CfdiComprobante.Impuestos.TotalImpuestosRetenidos.ToString() );
            else
                cadena = reemplazar( cmd, cadena, "TotalImpuestosRetenidos", "null" );
            
            if (factura.CfdiComprobante.Impuestos != null)
                cadena = reemplazar( cmd, cadena, "TotalImpuestosTrasladados", factura.CfdiComprobante.Impuestos.TotalImpuestosTrasladados.ToString() );
            else
                cadena = reemplazar( cmd, cadena, "TotalImpuestosTrasladados", "null" );


            // Status comes from factura.valido. validarDatos later returns only rows whose Status
            // is exactly 'Vigente'.
            cadena = reemplazar( cmd, cadena, "Status", factura.valido );
            cadena = reemplazar( cmd, cadena, "Json", factura.json );
            cadena = reemplazar( cmd, cadena, "Archivo", factura.archivo );

            return cadena;
        }

        /// <summary>
        /// Takes the first character and upper-cases it, so "ingreso" becomes "I" and "P" stays
        /// "P". An empty string throws IndexOutOfRangeException and a null throws
        /// NullReferenceException, which aborts the whole insert.
        /// </summary>
        private string tipoDeComprobante(string tipodecomprobante)
        {
            return tipodecomprobante[0].ToString().ToUpper() ;
        }

        /// <summary>
        /// Returns one row per year and month found in FechaTimbrado, with three unaliased columns:
        /// the count, the four-digit year and the two-digit month. Two invoices stamped in the same
        /// month count as 2 in a single row. Values strftime cannot read produce NULL year and
        /// month and are counted together in one group. No ORDER BY is given, so row order is not
        /// guaranteed.
        /// </summary>
        public DataTable getChart()
        {
            DataTable dt = new DataTable();
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = "SELECT count(*),strftime('%Y',fechatimbrado),strftime('%m',fechatimbrado) FROM Facturas group by strftime('%Y',fechatimbrado),strftime('%m',fechatimbrado);";
                    using (var adapt = cmd.ExecuteReader())
                    {
                        dt.Load( adapt );

                        // Returning inside the using blocks still disposes the reader, command and
                        // connection on exit. By then dt already holds its own copy of the rows.
                        return dt;
                    }
                }
            }
        }

        /// <summary>
        /// An empty tipo returns every row. Any other value must equal the stored one-letter code
        /// exactly under SQLite's case-sensitive comparison. A null tipo takes the filtered branch
        /// and matches nothing, because comparing with NULL is never true.
        /// </summary>
        private DataTable regresarPorTipo(string tipo)
        {
            DataTable dt = new DataTable();
            dt.Clear();
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(con))
                {
                    if (tipo != "")
                        cmd.CommandText = "SELECT * FROM Facturas WHERE TipoDeComprobante = @tipo;" ;
                    else
                        cmd.CommandText = "SELECT * FROM Facturas;" ;
                    cmd.Parameters.AddWithValue("@tipo", tipo);
                    
                    using (var adapt = cmd.ExecuteReader())
                    {
                        dt.Load( adapt );

                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Adds one column per name, typed DateTime when the lower-cased name contains "fecha" (so
        /// Fecha and FechaTimbrado) and string otherwise. The same table it was given is returned,
        /// so the result and dt are one object.
        /// </summary>
        private DataTable llenarColumnas(DataTable dt,List<string>columnas )
        {
            foreach(string columna in columnas)
            {
                if( columna.ToLower().Contains("fecha") )
                dt.Columns.Add(columna, typeof( DateTime  )  );
                else
                dt.Columns.Add( columna, typeof( string ) );
            }

            return dt;
        }

        /// <summary>
        /// Selects exactly as regresarPorTipo does, then passes FechaTimbrado in every loaded row
        /// through Convert.ToDateTime.
        /// </summary>
        public DataTable filtroSinFecha(string tipo)
        {
            DataTable dt = new DataTable();
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(con))
                {
                    if (tipo != "")
                        cmd.CommandText = "SELECT * FROM Facturas WHERE TipoDeComprobante = @tipo;";
                    else
                        cmd.CommandText = "SELECT * FROM Facturas;";
                    cmd.Parameters.AddWithValue("@tipo", tipo);

                    using (var adapt = cmd.ExecuteReader())
                    {
                        dt.Load(adapt);

                    }
                }
            }

            foreach (DataRow row in dt.Rows)
            {
                // Parsing uses the current culture. A DBNull or text that does not parse throws,
                // and then the caller gets no table at all.
                row["FechaTimbrado"] = Convert.ToDateTime(row["FechaTimbrado"]);
            }

            return dt;
        }
        /// <summary>
        /// Fecha is compared as text, which orders like dates only because yyyy-MM-dd is
        /// fixed-width with year, month and day in that order, so both bounds must use that form.
        /// Both ends are inclusive. A final bound with a time appended, as yyyy-MM-dd HH:mm, still
        /// admits rows of that same day, because a shorter equal prefix sorts first. Rows with a
        /// NULL Fecha never match.
        /// </summary>
        public DataTable filtroConFecha(string tipo ,string fechaInicial,string fechaFinal)
        {
            DataTable dt = new DataTable();
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(con))
                {
                    if (tipo != "")
                        cmd.CommandText = "SELECT * FROM Facturas WHERE TipoDeComprobante = @tipo and fecha >= @fechaInicial and fecha <= @fechaFinal;";
                    else
                        cmd.CommandText = "SELECT * FROM Facturas WHERE fecha >= @fechaInicial and fecha <= @fechaFinal;";
                    cmd.Parameters.AddWithValue("@tipo", tipo);
                    cmd.Parameters.AddWithValue("@fechaInicial", fechaInicial);
                    cmd.Parameters.AddWithValue("@fechaFinal", fechaFinal);

                    using (var adapt = cmd.ExecuteReader())
                    {
                        dt.Load( adapt );

                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Returns only the json and archivo columns. UUID is UNIQUE, so a non-null uuid yields at
        /// most one row, and a uuid that is not stored yields no rows.
        /// </summary>
        private DataTable regresarFactura( string uuid )
        {
            DataTable dt = new DataTable();

            using (var con = new SQLiteConnection(cs))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = "SELECT json,archivo FROM Facturas WHERE UUID = @uuid;";
                    cmd.Parameters.AddWithValue("@uuid", uuid);

                    using (var adapt = cmd.ExecuteReader())
                    {
                        dt.Load( adapt );

                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// The empty code means no filter, so every comprobante type is returned, not only one
        /// letter.
        /// </summary>
        public DataTable getFacturas()
        {
            return regresarPorTipo("");
        }

        /// <summary>
        /// The letters here must match the first character that tipoDeComprobante stores when a
        /// Factura is inserted.
        /// </summary>
        public DataTable getNotasDeCredito()
        {
            return regresarPorTipo("E");
        }

        public DataTable getNomina()
        {
            return regresarPorTipo("N");
        }

        public DataTable getRecepcionDePagos()
        {
            return regresarPorTipo("P");
        }

        public DataTable getTraslado()
        {
            return regresarPorTipo("T");
        }

        public DataTable getFactura( string uuid )
        {
            return regresarFactura( uuid );
        }

        /// <summary>
        /// Total is cast to a floating-point number and given back the name Total, so consumers get
        /// numbers rather than whatever type each row stored. Text that is not numeric casts to 0.0
        /// and NULL stays NULL. RelacionUUID, both tax totals, Json and Archivo are left out of
        /// this projection.
        /// </summary>
        public DataTable tablaPivote()
        {
            DataTable dt = new DataTable();
            dt.Clear();
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = @"SELECT  UUID,
                                                Version,
                                                Fecha,
                                                Moneda,
                                                TipoCambio,
                                                SubTotal,
                                                cast(total as Double) as 'Total',
                                                FormaPago,
                                                CondicionesDePago,
                                                TipoDeComprobante,
                                                MetodoPago,
                                                LugarExpedicion,
                                                NoCertificado,
                                                Serie,
                                                Folio,
                                                Certificado,
                                                Sello,
                                                TipoRelacion,
                                                FechaTimbrado,
                                                RfcProvCertif,
                                                SelloCfd,
                                                NoCertificadoSat,
                                                SelloSat,
                                                EmisorRfc,
                                                EmisorNombre,
                                                EmisorRegimenFiscal,
                                                ReceptorRfc,
                                                ReceptorNombre,
                                                ReceptorUsoCfdi,
                                                Status
                                                FROM Facturas;";
                    using (var adapt = cmd.ExecuteReader())
                    {
                        dt.Load( adapt );

                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Reads one row only to get the result schema. The names come back in the table's column
        /// order as created by createDB, with their declared spelling, ready to pass to reporte.
        /// </summary>
        public List<string>columnas()
        {
            List<string> columnas = new List<string>();
            DataTable dt = new DataTable();
            dt.Clear();
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = "SELECT * FROM Facturas LIMIT 1;";
                    using (var adapt = cmd.ExecuteReader())
                    {
                        dt.Load( adapt );

                    }
                }
            }

            foreach (DataColumn column in dt.Columns)
                columnas.Add(column.ColumnName);

            return columnas;
        }

        /// <summary>
        /// columnas goes into the SQL text exactly as given, so it must be a comma-separated list
        /// of existing column names; for example, "UUID, Total" returns those two columns for every
        /// row. An empty string produces "SELECT  FROM Facturas", which SQLite rejects with an
        /// exception.
        /// </summary>
        public DataTable reporte( string columnas )
        {
            DataTable dt = new DataTable();
            dt.Clear();
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = "SELECT "+ columnas +" FROM Facturas;";
                    using (var adapt = cmd.ExecuteReader())
                    {
                        dt.Load(adapt);

                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// SQLite matches the status column name case-insensitively, but compares the value
        /// 'Vigente' case-sensitively, so a row stored with "vigente" is excluded. Only the four
        /// columns that identify the document, its parties and its amount are returned.
        /// </summary>
        public DataTable validarDatos()
        {
            DataTable dt = new DataTable();
            dt.Clear();
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = @"SELECT  UUID,
                                                Total,
                                                EmisorRfc,
                                                ReceptorRfc
                                                FROM Facturas
                                                Where status = 'Vigente';";
                    using (var adapt = cmd.ExecuteReader())
                    {
                        dt.Load(adapt);

                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Changes Status for the row with that UUID. If no row matches, nothing changes and no
        /// error is raised. The new value decides whether validarDatos still returns the row.
        /// </summary>
        public void actualizarDato( string UUID , string Status )
        {

            using (var con = new SQLiteConnection(cs))
            {
               
                con.Open();

                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = "UPDATE Facturas "+
                                    " SET Status = @Status"+
                                    " WHERE UUID = @UUID;";
                    cmd.Parameters.AddWithValue("@Status", Status);
                    cmd.Parameters.AddWithValue("@UUID", UUID);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        ////////////Peticiones
        public void crearTablaPeticiones()
        {
            // agregarPeticion, traerPeticiones and actualizarPeticion do not create this table, so
            // it must exist before they run. Because ID is UNIQUE, a repeated id makes
            // agregarPeticion throw. The DATETIME columns get numeric affinity, but the yyyy-MM-dd
            // HH:mm text written into them does not look like a number, so it stays text.
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();

                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = @"create table if not exists Peticiones (
                                            ID UNIQUE, 
                                            Descargada BIT, 
                                            Tipo TEXT, 
                                            FechaInicial DATETIME, 
                                            FechaFinal DATETIME,
                                            EstadoSolicitud TEXT, 
                                            RFC TEXT);";

                    cmd.ExecuteNonQuery();

                }
            }
        }

        ////////////Mis Datos
        public void crearTablaMisDatos()
        {
            // RFC is the primary key, so there is at most one row per RFC. agregarMisDatos with an
            // RFC already present throws, while actualizarMisDatos changes that row instead.
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();

                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = @"create table if not exists MisDatos (
                                            PFX TEXT, RFC TEXT PRIMARY KEY, Pass TEXT);";
                    cmd.ExecuteNonQuery();

                }
            }
        }

        public DataTable traerMisDatos()
        {
            // The table is created first, so on a new database this returns an empty table instead
            // of failing on a missing table.
            crearTablaMisDatos();
            DataTable dt = new DataTable();
            dt.Clear();
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = "SELECT * from MisDatos;";
                    using (var da = cmd.ExecuteReader())
                    {
                        dt.Load(da);
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Uses the same quoted-token scheme as the Facturas insert. The table must already exist,
        /// for example through traerMisDatos or crearTablaMisDatos.
        /// </summary>
        public void agregarMisDatos(string pfx,string rfc,string pass)
        {
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = @"INSERT INTO MisDatos (
                         PFX,
                         RFC,
                         Pass
                     )
                     VALUES (
                         'PFX',
                         'RFC',
                         'Pass'
                     );";
                    cmd.CommandText = reemplazar(cmd, cmd.CommandText, "PFX", pfx);
                    cmd.CommandText = reemplazar(cmd, cmd.CommandText, "RFC", rfc);
                    cmd.CommandText = reemplazar(cmd, cmd.CommandText, "Pass", pass);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// RFC is the lookup key and is never changed here. An RFC with no row updates nothing, so
        /// a new RFC has to go through agregarMisDatos.
        /// </summary>
        public void actualizarMisDatos(string pfx, string rfc, string pass)
        {
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = "UPDATE MisDatos SET PFX = @pfx, Pass = @pass WHERE RFC = @rfc;";
                    cmd.Parameters.AddWithValue("@pfx", pfx);
                    cmd.Parameters.AddWithValue("@pass", pass);
                    cmd.Parameters.AddWithValue("@rfc", rfc);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Because RFC is the primary key, this removes at most one row.
        /// </summary>
        public void borrarMisDatos( string rfc )
        {
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = "DELETE FROM MisDatos WHERE RFC = @rfc;";
                    cmd.Parameters.AddWithValue("@rfc", rfc);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns only the rows stored with this RFC by agregarPeticion. An RFC with no rows gives
        /// an empty table.
        /// </summary>
        public DataTable traerPeticiones( string rfc )
        {
            DataTable dt = new DataTable();
            dt.Clear();
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = "SELECT * from Peticiones WHERE RFC = @rfc;";
                    cmd.Parameters.AddWithValue("@rfc", rfc);
                    using (var da = cmd.ExecuteReader())
                    {
                        dt.Load(da);
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Both dates are written to the minute in yyyy-MM-dd HH:mm form, so a time of 09:05:30 is
        /// stored as 09:05 and the seconds are dropped. descargada is stored as whatever text the
        /// caller passes, and actualizarPeticion later overwrites it with '1'.
        /// </summary>
        public void agregarPeticion(string id , string descargada , string tipo , DateTime fechaInicial ,DateTime fechaFinal ,string estado , string rfc  )
        {
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = @"INSERT INTO Peticiones (
                           ID,
                           Descargada,
                           Tipo,
                           FechaInicial,
                           FechaFinal,
                           EstadoSolicitud,
                           RFC
                       )
                       VALUES (
                           'ID',
                           'Descargada',
                           'Tipo',
                           'FechaInicial',
                           'FechaFinal',
                           'EstadoSolicitud',
                           'RFC'
                       );";
                    cmd.CommandText = reemplazar(cmd, cmd.CommandText, "ID", id);
                    cmd.CommandText = reemplazar(cmd, cmd.CommandText, "Descargada", descargada);
                    cmd.CommandText = reemplazar(cmd, cmd.CommandText, "Tipo", tipo);
                    cmd.CommandText = reemplazar(cmd, cmd.CommandText, "FechaInicial", fechaInicial.ToString("yyyy-MM-dd HH:mm"));
                    cmd.CommandText = reemplazar(cmd, cmd.CommandText, "FechaFinal", fechaFinal.ToString("yyyy-MM-dd HH:mm"));
                    cmd.CommandText = reemplazar(cmd, cmd.CommandText, "EstadoSolicitud", estado);
                    cmd.CommandText = reemplazar(cmd, cmd.CommandText, "RFC", rfc);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Sets the new state and marks Descargada as '1' in the same statement. An id with no row
        /// changes nothing.
        /// </summary>
        public void actualizarPeticion( string id , string estado )
        {
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = "UPDATE Peticiones SET EstadoSolicitud = @estado, Descargada = '1' WHERE ID = @id;";
                    cmd.Parameters.AddWithValue("@estado", estado);
                    cmd.Parameters.AddWithValue("@id", id);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        //////////Licencia
        public void crearTablaLicencia()
        {
            // The single text column is its own primary key. traerLicencia creates the table
            // before reading.
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();

                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = @"create table if not exists Licencia (
                                            Licencia TEXT PRIMARY KEY);";

                    cmd.ExecuteNonQuery();

                }
            }
        }

        /// <summary>
        /// Returns the first value found, or "" when the table is empty. actualizarLicencia empties
        /// the table before each replacing insert, so the first row is the value most recently
        /// stored there.
        /// </summary>
        public string traerLicencia()
        {
            crearTablaLicencia();
            DataTable dt = new DataTable();
            dt.Clear();
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = "SELECT * from Licencia;";
                    using (var da = cmd.ExecuteReader())
                    {
                        dt.Load(da);
                    }
                }
            }
            if( dt.Rows.Count > 0 )
                return dt.Rows[0].ItemArray[0].ToString();
            else
                return "";
        }

        /// <summary>
        /// When no license is stored, it inserts directly. Otherwise it deletes every row and calls
        /// itself once: after the delete, traerLicencia finds no row and returns "", so the second
        /// call takes the insert branch and the recursion ends. The delete and the insert run on
        /// separate connections, so a failure between them leaves the table empty.
        /// </summary>
        public void actualizarLicencia( string licencia )
        {
            string dato = traerLicencia();

            if (dato == "")
            {
                using (var con = new SQLiteConnection(cs))
                {
                    con.Open();
                    using (var cmd = new SQLiteCommand(con))
                    {
                        cmd.CommandText = "INSERT INTO Licencia(Licencia) VALUES (@licencia);";
                        cmd.Parameters.AddWithValue("@licencia", licencia);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            else {
                using (var con = new SQLiteConnection(cs))
                {
                    con.Open();
                    using (var cmd = new SQLiteCommand(con))
                    {
                        cmd.CommandText = "DELETE FROM Licencia;";
                        cmd.ExecuteNonQuery();
                    }
                }
                actualizarLicencia( licencia );
            }
        }

        //////////EFOS
        public void crearTablaEFOs()
        {
            // RFC is UNIQUE, so inserting an RFC already present throws. borrarDatos creates and
            // empties this table, after which the three-argument insertarDato fills it.
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();

                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = @"create table if not exists EFOs (
                                            RFC TEXT UNIQUE, 
                                            Nombre TEXT, 
                                            Situacion TEXT);";

                    cmd.ExecuteNonQuery();

                }
            }
        }

        /// <summary>
        /// Creating the table first lets the delete succeed on a database where EFOs has never
        /// existed.
        /// </summary>
        public void borrarDatos()
        {
            crearTablaEFOs();
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = "DELETE FROM EFOs;";

                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// This three-string overload writes to EFOs, not Facturas. Overload resolution picks it by
        /// its argument count. It does not create the table itself.
        /// </summary>
        public void insertarDato(string rfc, string nombre, string situacion)
        {
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();

                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = @"INSERT INTO EFOs (
                                            RFC, 
                                            Nombre, 
                                            Situacion
                                            ) VALUES (
                                            @rfc,@nombre,@situacion);";
                    cmd.Parameters.AddWithValue("@rfc", rfc);
                    cmd.Parameters.AddWithValue("@nombre", nombre);
                    cmd.Parameters.AddWithValue("@situacion", situacion);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Same shape as EFOs but a separate table, filled one RFC at a time through
        /// insertarDatoUsuario and actualizarDatoUsuario.
        /// </summary>
        public void crearTablaEFOsUsuario()
        {
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();

                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = @"create table if not exists EFOsUsuario (
                                            RFC TEXT UNIQUE, 
                                            Nombre TEXT, 
                                            Situacion TEXT);";

                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Reads EFOsUsuario, not EFOs, after making sure that table exists, so a new database
        /// returns an empty table.
        /// </summary>
        public DataTable traerEFOs()
        {
            crearTablaEFOsUsuario();
            DataTable dt = new DataTable();
            dt.Clear();
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = "SELECT * FROM EFOsUsuario;";
                    using (var adapt = cmd.ExecuteReader())
                    {
                        dt.Load(adapt);
                    }
                }
            }
            return dt;
        }

        public void borrarDatoUsuario(string rfc)
        {
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();

                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = "DELETE FROM EFOsUsuario WHERE RFC = @rfc;" ;
                    cmd.Parameters.AddWithValue("@rfc", rfc);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Adds the RFC with an empty Nombre and Situacion, to be filled later by
        /// actualizarDatoUsuario. A repeated RFC throws because of UNIQUE.
        /// </summary>
        public void insertarDatoUsuario(string rfc)
        {
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();

                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = @"INSERT INTO EFOsUsuario (
                                            RFC, 
                                            Nombre, 
                                            Situacion
                                            ) VALUES (
                                            @rfc,'','');";
                    cmd.Parameters.AddWithValue("@rfc", rfc);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// An empty situacion clears Nombre and stores the fixed Situacion text from the SQL. Any
        /// other value, including null, writes nombre and situacion as given. All three parameters
        /// are bound in both cases, and an RFC with no row changes nothing.
        /// </summary>
        public void actualizarDatoUsuario(string rfc, string nombre, string situacion)
        {
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(con))
                {
                    if( situacion == "" )
                        cmd.CommandText = "UPDATE EFOsUsuario SET Nombre = '', Situacion = 'RFC no se encuentra en listas negras' WHERE RFC = @rfc;";
                    else
                        cmd.CommandText = "UPDATE EFOsUsuario SET Nombre = @nombre, Situacion = @situacion WHERE RFC = @rfc;";
                    cmd.Parameters.AddWithValue("@nombre", nombre);
                    cmd.Parameters.AddWithValue("@situacion", situacion);
                    cmd.Parameters.AddWithValue("@rfc", rfc);
                    
                    cmd.ExecuteNonQuery();
                }
            }
        }
        /// <summary>
        /// Looks up EFOs, the table filled through borrarDatos and insertarDato, not EFOsUsuario.
        /// An empty result means the RFC is not listed, and UNIQUE limits a match to one row. The
        /// table must exist before this runs.
        /// </summary>
        public DataTable validarEFO( string rfc )
        {
            DataTable dt = new DataTable();
            dt.Clear();
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = "SELECT * FROM EFOs WHERE RFC = @rfc;";
                    cmd.Parameters.AddWithValue("@rfc", rfc);
                    using (var adapt = cmd.ExecuteReader())
                    {
                        dt.Load(adapt);

                    }
                }
            }
            return dt;
        }

        //Configuracion

        private void crearTablaConfiguracion()
        {
            // A single ActualizarEFOs column. The Boolean type name gets SQLite numeric affinity,
            // so values are stored as numbers such as 0.
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();

                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = @"create table if not exists Configuracion (
                                            ActualizarEFOs Boolean);";

                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// The table is created first, so on a new database this returns an empty table rather than
        /// failing.
        /// </summary>
        public DataTable traerConfiguracion()
        {
            crearTablaConfiguracion();
            DataTable dt = new DataTable();
            dt.Clear();
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = "SELECT * FROM Configuracion;";
                    using (var adapt = cmd.ExecuteReader())
                    {
                        dt.Load(adapt);
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Inserts a row with ActualizarEFOs set to 0 on every call and updates no existing row, so
        /// each call adds one more row to what traerConfiguracion returns.
        /// </summary>
        public void actualizarConfiguracion( )
        {
            using (var con = new SQLiteConnection(cs))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = "insert into Configuracion (ActualizarEFOs) values (0);";
                    
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
