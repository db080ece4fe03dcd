namespace CFDI_v33
{
    /// <summary>
    /// Define los tipos de datos que se estan ocupando en el asemblado
    /// </summary>
    public class Structuras
    {
        /// <summary>
        /// The class carries no state of its own. It only groups the nested record types, so
        /// creating an instance gives access to nothing.
        /// </summary>
        public Structuras()
        {
        }

        #region Tipos de Datos Publicos

        /// <summary>
        ///    Tipo de dato que almacena informacion de las partidas del CFDI
        /// </summary>
        public struct CFDI_Conceptos
        {
            /// <summary>
            /// Clave del have de producto o servicio
            /// </summary>
            public string ClaveProdServ;

            /// <summary>
            /// No identificacion del producto
            /// </summary>
            public string NoIdentificacion;

            /// <summary>
            /// Cantidad de unidades
            /// </summary>
            public double Cantidad;

            /// <summary>
            /// Clave de la unidad de medida
            /// </summary>
            public string ClaveUnidad;

            /// <summary>
            /// Unidad de medida
            /// </summary>
            public string Unidad;

            /// <summary>
            /// Descripcion del producto
            /// </summary>
            public string Descripcion;

            /// <summary>
            /// Valor unitario del concepto, sin impuestos
            /// </summary>
            public double ValorUnitario;

            /// <summary>
            /// Importe del concepto, sin impuestos
            /// </summary>
            public double Importe;

            /// <summary>
            /// Monto del descuento por productos
            /// </summary>
            public double Descuento;

            /// <summary>
            /// Importe de la base sobre la cual se calcula el impuesto
            /// de traslado</summary>
            public double Impuestos_Trasladados_IVA_Base;

            /// <summary>
            /// Nombre del impuesto
            /// </summary>
            public string Impuestos_Trasladados_IVA_Impuesto;

            /// <summary>
            /// TipoTasa del impuesto (Tasa,Cuota)
            /// </summary>
            public string Impuestos_Trasladados_IVA_TipoFactor;

            /// <summary>
            /// Tasa o Tipo de Cuota del impuesto
            /// </summary>
            public double Impuestos_Trasladados_IVA_TasaOCuota;

            /// <summary>
            /// Importe o Monto del impuesto por el concepto
            /// </summary>
            public double Impuestos_Trasladados_IVA_Importe;

            /// <summary>
            /// Importe de la base sobre la cual se calcula el impuesto
            /// de traslado</summary>
            public double Impuestos_Trasladados_IEPS_Base;

            /// <summary>
            /// Nombre del impuesto
            /// </summary>
            public string Impuestos_Trasladados_IEPS_Impuesto;

            /// <summary>
            /// TipoTasa del impuesto (Tasa,Cuota)
            /// </summary>
            public string Impuestos_Trasladados_IEPS_TipoFactor;

            /// <summary>
            /// Tasa o Tipo de Cuota del impuesto
            /// </summary>
            public double Impuestos_Trasladados_IEPS_TasaOCuota;

            /// <summary>
            /// Importe o Monto del impuesto por el concepto
            /// </summary>
            public double Impuestos_Trasladados_IEPS_Importe;

            /// <summary>
            /// Importe de la base sobre la cual se calcula el impuesto
            /// retenido</summary>
            public double Impuestos_Retenidos_IVA_Base;

            /// <summary>
            /// Nombre del impuesto
            /// </summary>
            public string Impuestos_Retenidos_IVA_Impuesto;

            /// <summary>
            /// TipoTasa del impuesto (Tasa,Cuota) / Siempre va en Tasa
            /// </summary>
            public string Impuestos_Retenidos_IVA_TipoFactor;

            /// <summary>
            /// Tasa o Tipo de Cuota del impuesto
            /// </summary>
            public double Impuestos_Retenidos_IVA_TasaOCuota;

            /// <summary>
            /// Importe o Monto del impuesto por el concepto
            /// </summary>
            public double Impuestos_Retenidos_IVA_Importe;

            /// <summary>
            /// Importe de la base sobre la cual se calcula el impuesto
            /// retenido</summary>
            public double Impuestos_Retenidos_ISR_Base;

            /// <summary>
            /// Nombre del impuesto
            /// </summary>
            public string Impuestos_Retenidos_ISR_Impuesto;

            /// <summary>
            /// TipoTasa del impuesto (Tasa,Cuota) / Siempre va en Tasa
            /// </summary>
            public string Impuestos_Retenidos_ISR_TipoFactor;

            /// <summary>
            /// Tasa o Tipo de impuesto
            /// </summary>
            public double Impuestos_Retenidos_ISR_TasaOCuota;

            /// <summary>
            /// Importe o Monto del impuesto por el concepto
            /// </summary>
            public double Impuestos_Retenidos_ISR_Importe;

            /// <summary>
            /// Each line item has exactly ten fixed customs document slots. A caller with more than
            /// ten numbers has nowhere to put the rest. Any slot left unset keeps the string
            /// default, null.
            /// </summary>
            public string InfoAduana_NumeroPedimento_1;
            public string InfoAduana_NumeroPedimento_2;
            public string InfoAduana_NumeroPedimento_3;
            public string InfoAduana_NumeroPedimento_4;
            public string InfoAduana_NumeroPedimento_5;
            public string InfoAduana_NumeroPedimento_6;
            public string InfoAduana_NumeroPedimento_7;
            public string InfoAduana_NumeroPedimento_8;
            public string InfoAduana_NumeroPedimento_9;
            /// <summary>
            /// The suffix 0 comes after 9, so this is the tenth slot and not the first. Code that
            /// walks the slots in order must visit it last.
            /// </summary>
            public string InfoAduana_NumeroPedimento_0;
        }

        /// <summary>
        /// Almacena los datos de los impuetos de retencion.
        /// </summary>
        public struct CFDI_Impuestos_Retenciones
        {
            /// <summary>
            /// Impuesto a tener en cuenta.
            /// </summary>
            public string Impuesto;

            /// <summary>
            /// Importe del impesto.
            /// </summary>
            public double Importe;
        }


        /// <summary>
        /// Almacena los datos de los impuetos de traslado.
        /// </summary>
        public struct CFDI_Impuestos_Traslados
        {
            /// <summary>
            /// Impuesto a tener en cuenta.
            /// </summary>
            public string Impuesto;

            /// <summary>
            /// Tipo de Factor del impesto.
            /// </summary>
            public string TipoFactor;

            /// <summary>
            /// Tasa o Cuota del impesto.
            /// </summary>
            public double TasaOCuota;

            /// <summary>
            /// Importe del impesto.
            /// </summary>
            public double Importe;

        }

        /// <summary>
        ///    Tipo de dato que almacena informacion general del CFDI
        /// </summary>
        public struct CFDI_InfoGral
        {
            #region Variables Publicas

            //CFDI
            /// <summary>
            /// Version del CFDI
            /// </summary>
            public string Version;

            /// <summary>
            /// Serie del Comprobante Fiscal Digital
            /// </summary>
            public string Serie;

            /// <summary>
            /// Folio del Comprobante Fiscal Digital
            /// </summary>
            public string Folio;

            /// <summary>
            /// Fecha de emision del Comprobante Fiscal Digital
            /// </summary>
            public string Fecha;

            /// <summary>
            /// Cadena de bytes correspondiente al sello digital del inicial
            /// del comprobante.
            /// </summary>
            public string Sello;

            /// <summary>
            /// Cadena de texto correspondiente al numero de certificado del
            /// comprobante.
            /// </summary>
            public string NoCertificado;

            /// <summary>
            /// Cadena de bytes correspondiente al contenido del archivo .cer
            /// del emisor del comprobante.
            /// </summary>
            public string Certificado;

            /// <summary>
            /// Forma de pago el comprobante
            /// </summary>
            public string FormaPago;

            /// <summary>
            /// Metodo de pago del comprobante
            /// </summary>
            public string MetodoPago;

            /// <summary>
            /// Condiciones de pago del comprobante
            /// </summary>
            public string CondicionesDePago;
            /// <summary>
            /// Monto del comprobante sin descuentos y traslados o retenciones
            /// del comprobante.
            /// </summary>
            public double Subtotal;

            /// <summary>
            /// Monto de los descuentos aplicados al comprobante.
            /// </summary>
            public double Descuento;

            /// <summary>
            /// Importe total de comprobante.
            /// </summary>
            public double Total;

            /// <summary>
            /// Tipo de monedas que se emplea en el comprobante.
            /// </summary>
            public string Moneda;

            /// <summary>
            /// Tipo de cambio, en caso de algun cambio de tipo de cambio
            /// en caso de que la moneda sea otra que no sea MXN.
            /// </summary>
            public double TipoCambio;

            /// <summary>
            /// Tipo de comprobante.
            /// </summary>
            public string TipoDeComprobante;

            /// <summary>
            /// Lugar de expedicion del comprobante.
            /// </summary>
            public string LugarExpedicion;

            /// <summary>
            /// Tipo de la relacion con el comprobante asociado
            /// </summary>
            public string CfdiRelacionado_TipoRelacion;

            /// <summary>
            /// UUID del comprobante asociado
            /// </summary>
            public string CfdiRelacionado_UUID1;

            /// <summary>
            /// UUID del comprobante asociado
            /// </summary>
            public string CfdiRelacionado_UUID2;

            /// <summary>
            /// UUID del comprobante asociado
            /// </summary>
            public string CfdiRelacionado_UUID3;

            //& Nodo Emisor
            /// <summary>
            /// RFC del emisor del comprobante.
            /// </summary>
            public string Emisor_RFC;

            /// <summary>
            /// Nombre del emisor del comprobante.
            /// </summary>
            public string Emisor_Nombre;

            /// <summary>
            /// Nodo emisor.Regimen Fiscal (Obligatorio)
            /// </summary>
            public string Emisor_RegimenFiscal;

            //& Nodo Receptor

            /// <summary>
            /// El RFC del receptor del comprobante.
            /// </summary>
            public string Receptor_RFC;

            /// <summary>
            /// Nombre del receptor del comprobante.
            /// </summary>
            public string Receptor_Nombre;

            /// <summary>
            /// Nodo Receptor.ResidenciaFiscal
            /// </summary>
            public string Receptor_ResidenciaFiscal;

            /// <summary>
            /// Nodo Receptor.NumRegIdTrib
            /// </summary>
            public string Receptor_NumRegIdTrib;

            /// <summary>
            /// Nodo Receptor.UsoCFDI (Obligatorio)
            /// </summary>
            public string Receptor_UsoCFDI;

            //& Nodo Impuestos

            /// <summary>
            /// Monto total de los impuestos calculados al comprobante.
            /// </summary>
            public double Impuestos_TotalTrasladaos;

            /// <summary>
            /// Monto total de los impuestos retenidos aplicados al comprobante.
            /// </summary>
            public double Impuestos_TotalRetenidos;

            //& ImpLocales_
            /// <summary>
            /// Nodo Implocal. Nombre del impuesto local retenido
            /// </summary>
            public string ImpLocales_ImpLocRetenido1;

            /// <summary>
            /// Nodo Implocal. Tasa de retencion del impuesto retenido
            /// </summary>
            public double ImpLocales_TasaDeRetencion1;

            /// <summary>
            /// Nodo Implocal. Importe de la retencion del impuesto retenido
            /// </summary>
            public double ImpLocales_ImporteRetenido1;

            /// <summary>
            /// Nodo Implocal. Nombre del impuesto local retenido
            /// </summary>
            public string ImpLocales_ImpLocRetenido2;

            /// <summary>
            /// Nodo Implocal. Tasa de retencion del impuesto retenido
            /// </summary>
            public double ImpLocales_TasaDeRetencion2;

            /// <summary>
            /// Nodo Implocal. Importe de la retencion del impuesto retenido
            /// </summary>
            public double ImpLocales_ImporteRetenido2;

            /// <summary>
            /// Nodo Implocal. Nombre del impuesto local de traslado
            /// </summary>
            public string ImpLocales_ImpLocTrasladado1;

            /// <summary>
            /// Nodo Implocal. Tasa de traslado del impuesto local
            /// </summary>
            public double ImpLocales_TasaDeTraslado1;

            /// <summary>
            /// Nodo Implocal. Importe de los traslos  del impuesto local
            /// </summary>
            public double ImpLocales_ImporteTraslado1;

            /// <summary>
            /// Nodo Implocal. Nombre del impuesto local de traslado
            /// </summary>
            public string ImpLocales_ImpLocTrasladado2;

            /// <summary>
            /// Nodo Implocal. Tasa de traslado del impuesto local
            /// </summary>
            public double ImpLocales_TasaDeTraslado2;

            /// <summary>
            /// Nodo Implocal. Importe de los traslos  del impuesto local
            /// </summary>
            public double ImpLocales_ImporteTraslado2;

            //& Datos Control,
            /// <summary>
            /// Ruta/Archivo Certificado (.Cer)
            /// </summary>
            public string ArchivoCer;

            /// <summary>
            /// Ruta/Archivo Llave Privada (.Key)
            /// </summary>
            public string ArchivoKey;

            /// <summary>
            /// Contraseña de la llave privada (.Key).
            /// </summary>
            public string Contrasena;

            /// <summary>
            /// Ruta/Archivo XSLT
            /// </summary>
            public string ArchivoXslt;

            /// <summary>
            /// Ruta/Archivo XML SIN TIMBRE
            /// </summary>
            public string ArchXmlSinTimbre;

            /// <summary>
            /// Ruta/Archivo LOG
            /// </summary>
            public string ArchivoLog;

            /// <summary>
            /// Archivo XML SIN TIMBRE a enviar al PAC (Cancelacion Obligatoria)
            /// </summary>
            public string ArchXmlTmpCO;

            /// <summary>
            /// Ruta Archivo XML SIN TIMBRE a enviar al PAC (Cancelacion Obligatoria)
            /// </summary>
            public string RutaArchTmpCO;

            /// <summary>
            /// Nombre del PAC
            /// </summary>
            public string PACNombre;

            /// <summary>
            /// Permite visualizar el PDF al terminar el proceso
            /// </summary>
            public string VizualizaPDF;

            /// <summary>
            /// Ruta/Archivo PDF
            /// </summary>
            public string ArchivoPDF;

            /// <summary>
            /// Ruta/Archivo Modelo QRCod
            /// </summary>
            public string ArchivoCBB;

            /// <summary>
            /// Ruta/Archivo Reporte Crystal Report (.rpt)
            /// </summary>
            public string ArchivoRPT;

            /// <summary>
            /// Logotipo(1) Cuadrado (120x120) Ruta/Archivo
            /// </summary>
            public string ArchivoLogo1;

            /// <summary>
            /// Logotipo(2) Rectangular (450x100) Ruta/Archivo
            /// </summary>
            public string ArchivoLogo2;

            /// <summary>
            /// Cantidad de copias a imprimir
            /// </summary>
            public short Copias;

            //& Datos Timbrado
            /// <summary>
            /// RFC del PAC que Timbro el CFDI (Timbre Fiscal Digital)
            /// </summary>
            public string DatosTimbrado_RFCPAC;

            /// <summary>
            /// Nombre del PAC que Timbro el CFDI (Timbre Fiscal Digital)
            /// </summary>
            public string DatosTimbrado_NombrePAC;

            /// <summary>
            /// Fecha y Hora en que se Timbro el CFDI (Timbre Fiscal Digital)
            /// </summary>
            public string DatosTimbrado_FechaTimbrado;

            /// <summary>
            /// UUID del CFDI (Timbre Fiscal Digital)
            /// </summary>
            public string DatosTimbrado_UUID;

            /// <summary>
            /// Versión del Timbre Digital
            /// </summary>
            public string DatosTimbrado_versiont;

            /// <summary>
            /// Número de Serie del Certificado del SAT
            /// </summary>
            public string DatosTimbrado_noCertificadoSAT;

            /// <summary>
            /// Sello del SAT
            /// </summary>
            public string DatosTimbrado_selloSAT;

            /// <summary>
            /// Cadena Del Timbre
            /// </summary>
            public string DatosTimbrado_CadenaTimbrado;

            //& Datos Comerciales,

            /// <summary>
            /// Clave de Cliente.
            /// </summary>
            public string DatosComerciales_CveCliente;

            /// <summary>
            /// Vendedor.
            /// </summary>
            public string DatosComerciales_Vendedor;

            /// <summary>
            /// Proveedor.
            /// </summary>
            public string DatosComerciales_Proveedo;

            /// <summary>
            /// Numero de Embarque
            /// </summary>
            public string DatosComerciales_Embarque;

            /// <summary>
            /// Orden de Compra
            /// </summary>
            public string DatosComerciales_OrdenCompra;

            /// <summary>
            /// Pedido de Venta
            /// </summary>
            public string DatosComerciales_PedidoVenta;

            /// <summary>
            /// Remision de Salida
            /// </summary>
            public string DatosComerciales_RemisionSal;

            /// <summary>
            /// Observaciones CFD en General.
            /// </summary>
            public string DatosComerciales_Observaciones;

            /// <summary>
            /// Motivo para el Descuento Global
            /// </summary>
            public string DatosComerciales_MotivoDescuento;

            /// <summary>
            /// Numero de Cuenta para el Pago
            /// </summary>
            public string DatosComerciales_NumCtaPago;

            /// <summary>
            /// Folio Fiscal Original
            /// </summary>
            public string DatosComerciales_FolioFiscalOrig;

            /// <summary>
            /// Serie Folio Fiscal Original
            /// </summary>
            public string DatosComerciales_SerieFolioFiscalOrig;

            /// <summary>
            /// Fecha Folio Fiscal Original
            /// </summary>
            public string DatosComerciales_FechaFolioFiscalOrig;

            /// <summary>
            /// Monto Folio Fiscal Original
            /// </summary>
            public double DatosComerciales_MontoFolioFiscalOrig;

            /// <summary>
            /// Notas de Refencia Número 1
            /// </summary>
            public string DatosComerciales_Nota1;

            /// <summary>
            /// Notas de Refencia Número 2
            /// </summary>
            public string DatosComerciales_Nota2;

            /// <summary>
            /// Notas de Refencia Número 3
            /// </summary>
            public string DatosComerciales_Nota3;

            /// <summary>
            /// Emisor.Calle
            /// </summary>
            public string DatosComerciales_ecalle;

            /// <summary>
            /// Emisor.NoExterior
            /// </summary>
            public string DatosComerciales_enoExterior;

            /// <summary>
            /// Emisor.NoInterior
            /// </summary>
            public string DatosComerciales_enoInterior;

            /// <summary>
            /// Emisor.Referencia
            /// </summary>
            public string DatosComerciales_ereferencia;

            /// <summary>
            /// Emisor.Colonia
            /// </summary>
            public string DatosComerciales_ecolonia;

            /// <summary>
            /// Emisor.Localidad
            /// </summary>
            public string DatosComerciales_elocalidad;

            /// <summary>
            /// Emisor.Municipio
            /// </summary>
            public string DatosComerciales_emunicipio;

            /// <summary>
            /// Emisor.Estado
            /// </summary>
            public string DatosComerciales_eestado;

            /// <summary>
            /// Emisor.Pais
            /// </summary>
            public string DatosComerciales_epais;

            /// <summary>
            /// Emisor.CodigoPostal
            /// </summary>
            public string DatosComerciales_ecodigoPostal;

            /// <summary>
            /// Emisor.Telefono
            /// </summary>
            public string DatosComerciales_eTelefono;

            /// <summary>
            /// Emisor.Correo
            /// </summary>
            public string DatosComerciales_eCorreo;

            /// <summary>
            /// Emisor.PaginaWeb
            /// </summary>
            public string DatosComerciales_ePaginaWeb;

            /// <summary>
            /// Receptor.Calle
            /// </summary>
            public string DatosComerciales_rcalle;

            /// <summary>
            /// Receptor.NoExterior
            /// </summary>
            public string DatosComerciales_rnoExterior;

            /// <summary>
            /// Receptor.NoInterior
            /// </summary>
            public string DatosComerciales_rnoInterior;

            /// <summary>
            /// Receptor.Referencia
            /// </summary>
            public string DatosComerciales_rreferencia;

            /// <summary>
            ///Receptor.Colonia
            /// </summary>
            public string DatosComerciales_rcolonia;

            /// <summary>
            /// Receptor.Localidad
            /// </summary>
            public string DatosComerciales_rlocalidad;

            /// <summary>
            /// Receptor.Municipio
            /// </summary>
            public string DatosComerciales_rmunicipio;

            /// <summary>
            /// Receptor.Estado
            /// </summary>
            public string DatosComerciales_restado;

            /// <summary>
            /// Receptor.Pais
            /// </summary>
            public string DatosComerciales_rpais;

            /// <summary>
            /// Receptor.CodigoPostal
            /// </summary>
            public string DatosComerciales_rcodigoPostal;

            /// <summary>
            /// Receptor.Telefono
            /// </summary>
            public string DatosComerciales_rTelefono;

            /// <summary>
            /// Receptor.Correo
            /// </summary>
            public string DatosComerciales_rCorreo;

            /// <summary>
            /// Receptor.PaginaWeb
            /// </summary>
            public string DatosComerciales_rPaginaWeb;

            /// <summary>
            /// Logotipo Emisor(120x120) en Bytes.
            /// </summary>
            public byte[] DatosComerciales_Logotipo1;

            /// <summary>
            /// Logotipo Emisor(450x100) en Bytes.
            /// </summary>
            public byte[] DatosComerciales_Logotipo2;

            /// <summary>
            /// Codigo de Barras en QR Code (Bytes).
            /// </summary>
            public byte[] DatosComerciales_CBBQR;

            /// <summary>
            /// Encabezado Obligatorio del CFDI
            /// </summary>
            public string DatosComerciales_EncaCFD;

            /// <summary>
            /// Encabezado Lateral1.
            /// </summary>
            public string DatosComerciales_EncaTitulo1;

            /// <summary>
            /// Encabezado Lateral2.
            /// </summary>
            public string DatosComerciales_EncaTitulo2;

            /// <summary>
            /// Encabezado Lateral3.
            /// </summary>
            public string DatosComerciales_EncaTitulo3;

            /// <summary>
            /// Leyenda1 SAT
            /// </summary>
            public string DatosComerciales_LeyendaSAT1;

            /// <summary>
            /// Leyenda2 SAT
            /// </summary>
            public string DatosComerciales_LeyendaSAT2;

            /// <summary>
            /// Leyenda3 SAT
            /// </summary>
            public string DatosComerciales_LeyendaSAT3;

            /// <summary>
            /// Cadena Original del SAT
            /// </summary>
            public string DatosComerciales_CadenaOriginalSAT;

            /// <summary>
            /// Importe con Letra del Comprobante
            /// </summary>
            public string DatosComerciales_ImporteConLetra;

            #endregion Variables Publicas
        }

        /// <summary>
        /// This is the payroll complement header. Because it is a struct, an assignment or a method
        /// argument copies every field. A change made to the copy does not reach the original.
        /// Numeric fields that are never set read as zero, and string fields read as null.
        /// </summary>
        public struct CFDI_Nomina
        {
            /// <summary>
            /// This version string is stored separately from the one in CFDI_InfoGral. Nothing here
            /// keeps the two in step.
            /// </summary>
            public string Version;
            public string TipoNomina;
            public string FechaPago;
            public string FechaInicialPago;
            public string FechaFinalPago;
            /// <summary>
            /// The type is double, so a fractional number of paid days can be held.
            /// </summary>
            public double NumDiasPagados;
            /// <summary>
            /// The three totals are stored values and are not computed in this type. Whoever fills
            /// them decides how they relate to the individual percepcion, deduccion and otro pago
            /// records.
            /// </summary>
            public double TotalPercepciones;
            public double TotalDeducciones;
            public double TotalOtrosPagos;
            /// <summary>
            /// Emisor_RegimenFiscal also appears on CFDI_InfoGral. The two copies are independent
            /// fields.
            /// </summary>
            public string Emisor_CURP;
            public string Emisor_RegistroPatronal;
            public string Emisor_RfcPatronOrigen;
            public string Emisor_RegimenFiscal;

            /// <summary>
            /// Dates here, such as FechaInicioRelLaboral, are plain strings. Their format is fixed
            /// by whoever writes them, not by this type.
            /// </summary>
            public string Receptor_CURP;
            public string Receptor_NumSeguridadSocial;
            public string Receptor_FechaInicioRelLaboral;
            /// <summary>
            /// Antiguedad is a string, not a number. No arithmetic can be done on it without
            /// parsing it first.
            /// </summary>
            public string Receptor_Antiguedad;
            public string Receptor_TipoContrato;
            public string Receptor_Sindicalizado;
            public string Receptor_TipoJornada;
            public string Receptor_TipoRegimen;
            public string Receptor_NumEmpleado;
            public string Receptor_Departamento;
            public string Receptor_Puesto;
            public string Receptor_RiesgoPuesto;
            public string Receptor_PeriodicidadPago;
            public string Receptor_Banco;
            public string Receptor_CuentaBancaria;
            /// <summary>
            /// Salary amounts are binary doubles. Values such as 0.1 are not exact, so rounding to
            /// currency precision must happen before comparing or printing.
            /// </summary>
            public double Receptor_SalarioBaseCotApor;
            public double Receptor_SalarioDiarioIntegrado;
            public string Receptor_ClaveEntFed;
            public string Receptor_SubContratacion_RfcLabora;
            /// <summary>
            /// This holds a single subcontracting pair. Only one RfcLabora and percentage can be
            /// recorded per complement.
            /// </summary>
            public double Receptor_SubContratacion_PorcentajeTiempo;

            /// <summary>
            /// These are section totals only. The individual percepciones are kept as separate
            /// CFDI_Nomina_Percepcion values.
            /// </summary>
            public double Percepciones_TotalSueldos;
            public double Percepciones_TotalSeparacionIndemnizacion;
            public double Percepciones_TotalJubilacionPensionRetiro;
            public double Percepciones_TotalGravado;
            public double Percepciones_TotalExento;
            
            
            /// <summary>
            /// These are deduction totals only. The individual deductions are kept as separate
            /// CFDI_Nomina_Deduccion values.
            /// </summary>
            public double Deducciones_TotalOtrasDeducciones;
            public double Deducciones_TotalImpuestosRetenidos;
            
            
            /// <summary>
            /// These fields are zero by default. A zero cannot be told apart from a value that was
            /// never provided.
            /// </summary>
            public double JubilacionPensionRetiro_TotalUnaExhibicion;
            public double JubilacionPensionRetiro_TotalParcialidad;
            public double JubilacionPensionRetiro_MontoDiario;
            public double JubilacionPensionRetiro_IngresoAcumulable;
            public double JubilacionPensionRetiro_IngresoNoAcumulable;

            /// <summary>
            /// As with the pension block, a zero here is indistinguishable from an omitted section.
            /// </summary>
            public double SeparacionIndemnizacion_TotalPagado;
            /// <summary>
            /// The identifier contains a non-ASCII letter. This is valid in C#, but every reference
            /// must match it exactly, and renaming it breaks any caller that uses it.
            /// </summary>
            public double SeparacionIndemnizacion_NumAñosServicio;
            public double SeparacionIndemnizacion_UltimoSueldoMensOrd;
            public double SeparacionIndemnizacion_IngresoAcumulable;
            public double SeparacionIndemnizacion_IngresoNoAcumulable;

            /// <summary>
            /// There are exactly two fixed overtime slots, one suffixed D and one suffixed T. A
            /// third overtime entry cannot be represented. Days and hours are whole numbers because
            /// they are int, while the amount paid is a double.
            /// </summary>
            public int HorasExtra_D_Dias;
            public string HorasExtra_D_TipoHoras;
            public int HorasExtra_D_HorasExtra;
            public double HorasExtra_D_ImportePagado;
            public int HorasExtra_T_Dias;
            public string HorasExtra_T_TipoHoras;
            public int HorasExtra_T_HorasExtra;
            public double HorasExtra_T_ImportePagado;

            /// <summary>
            /// These two values are stored side by side. No difference or other figure is derived
            /// from them here.
            /// </summary>
            public double AccionesOTitulos_ValorMercado;
            public double AccionesOTitulos_PrecioAlOtorgarse;

            /// <summary>
            /// Each kind of otro pago has one fixed amount. Itemised entries are kept separately in
            /// CFDI_Nomina_OtrosPagos.
            /// </summary>
            public double OtrosPagos_ReintegroISR;
            public double OtrosPagos_SubsidioEmpleo;
            public double OtrosPagos_Viaticos;
            public double OtrosPagos_SaladoAFavor;
            public double OtrosPagos_Otros;

        }

        /// <summary>
        /// This record holds one deduction item. It has no field pointing back to its CFDI_Nomina,
        /// so the caller must keep the association, for example by holding the items in a
        /// collection.
        /// </summary>
        public struct CFDI_Nomina_Deduccion
        {
            public string TipoDeduccion;
            public string Clave;
            public string Concepto;
            public double Importe;
        }

        /// <summary>
        /// This record holds one disability entry. DiasIncapacidad is an int, so only whole days
        /// fit. It also has no link back to the header.
        /// </summary>
        public struct CFDI_Nomina_Incapacidades
        {
            public int DiasIncapacidad;
            public string TipoIncapacidad;
            public double Descuento;
        }

        /// <summary>
        /// This record holds one otro pago item. It has the same shape as a deduction, but it is a
        /// distinct type and cannot be passed in place of a deduction.
        /// </summary>
        public struct CFDI_Nomina_OtrosPagos
        {
            public string TipoOtroPago;
            public string Clave;
            public string Concepto;
            public double Importe;
        }

        /// <summary>
        /// This record holds one perception item. The taxed and exempt parts are kept as two
        /// separate amounts, and no total is stored for the item.
        /// </summary>
        public struct CFDI_Nomina_Percepcion
        {
            public string TipoPercepcion;
            public string Clave;
            public string Concepto;
            public double ImporteGravado;
            public double ImporteExento;
        }

        /// <summary>
        /// Información general del CFDI REP
        /// </summary>
        public struct CFDI_Pago
        {
            /// <summary>
            /// IDPago has the same name and type as CFDI_PagoDocumentoRelacionado.IDPago. It is the
            /// only field the two share, so it is what ties a payment to its related documents.
            /// Duplicate ids would mix documents from different payments together.
            /// </summary>
            public int IDPago;
            public string FechaPago;
            /// <summary>
            /// FormaDePagoP and MonedaP are plain strings. No code list is enforced by this type.
            /// </summary>
            public string FormaDePagoP;
            public string MonedaP;
            /// <summary>
            /// The default is 0, so a payment that omits the exchange rate reads as 0, not 1.
            /// </summary>
            public double TipoCambioP;
            /// <summary>
            /// The amount is a binary double. Sums of several payments can drift in their last
            /// digits unless they are rounded.
            /// </summary>
            public double Monto;
            public string NumOperacion;
            public string RfcEmisorCtaOrd;
            public string NomBancoOrdExt;
            public string CtaOrdenante;
            public string RfcEmisorCtaBen;
            public string CtaBeneficiario;
            /// <summary>
            /// The four chain-of-payment fields are independent strings. Nothing here requires them
            /// to be set together.
            /// </summary>
            public string TipoCadPago;
            public string CertPago;
            public string CadPago;
            public string SelloPago;

        }

        /// <summary>
        /// Información de los documentos relacionados para el pago
        /// </summary>
        public struct CFDI_PagoDocumentoRelacionado
        {
            /// <summary>
            /// This value must equal the IDPago of the CFDI_Pago the document belongs to, because
            /// it is the only link between the two records.
            /// </summary>
            public int IDPago;
            /// <summary>
            /// IdDocumento is a string, so any formatting or letter case is kept exactly as it is
            /// given.
            /// </summary>
            public string IdDocumento;
            public string Serie;
            public string Folio;
            public string MonedaDR;
            /// <summary>
            /// As with the payment record, an unset exchange rate reads as 0.
            /// </summary>
            public double TipoCambioDR;
            public string MetodoDePagoDR;
            /// <summary>
            /// NumParcialidad is an int and defaults to 0 when it is not set.
            /// </summary>
            public int NumParcialidad;
            /// <summary>
            /// The previous balance, the amount paid and the remaining balance are three stored
            /// doubles. This type does not derive one from the others, so it does not guarantee
            /// that they agree.
            /// </summary>
            public double ImpSaldoAnt;
            public double ImpPagado;
            public double ImpSaldoInsoluto;
        }

        /// <summary>
        /// Información general del CFDI REP agrupando los pagos
        /// </summary>
        public struct CFDI_Pagos
        {
            /// <summary>
            /// Only the version is held here. The individual payments and their documents live in
            /// separate CFDI_Pago and CFDI_PagoDocumentoRelacionado values.
            /// </summary>
            public string Version;
        }


        #endregion Tipos de Datos Publicos
    }
}
