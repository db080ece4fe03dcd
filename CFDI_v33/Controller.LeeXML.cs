using System;
using System.Windows;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Net.Security;
using CrystalDecisions.Shared;
using CrystalDecisions.CrystalReports.Engine;
using System.Drawing.Imaging;
using System.Net.Mail;
using System.Drawing.Drawing2D;
using ThoughtWorks.QRCode.Codec;


namespace CFDI_v33
{
    public partial class Controller
    {
        /// <summary>
        /// Fills every ref structure from one stamped CFDI file and returns "OK", or a text
        /// starting with "ERROR" that names the step that failed. The caller sizes every array, and
        /// each node is written at the index of its position in the file. So an array shorter than
        /// the matching node list throws on the first extra node, and that surfaces as "ERROR
        /// (step)...". Entries past the nodes found keep the defaults set below.
        /// </summary>
        public string LeeXML(string ArchivoXML, ref Structuras.CFDI_InfoGral CFDIg, ref Structuras.CFDI_Conceptos[] CFDId,
                            ref Structuras.CFDI_Impuestos_Traslados[] Impuestos_Traslados ,
                            ref Structuras.CFDI_Impuestos_Retenciones[] Impuestos_Retenciones,
                            ref Structuras.CFDI_Nomina Nomina,
                            ref Structuras.CFDI_Nomina_Percepcion[] Nomina_Percepciones,
                            ref Structuras.CFDI_Nomina_Deduccion[] Nomina_Deducciones,
                            ref Structuras.CFDI_Nomina_OtrosPagos[] Nomina_OtrosPagos,
                            ref Structuras.CFDI_Nomina_Incapacidades[] Nomina_Incapacidades,
                            ref Structuras.CFDI_Pagos Pagos,
                            ref Structuras.CFDI_Pago[] Pago,
                            ref Structuras.CFDI_PagoDocumentoRelacionado[] DocRel)
        {
            // Paso is updated before each step so the outer catch can report where parsing
            // stopped. Any step that adds reads should set it first, or a failure will be blamed
            // on the step before.
            string Paso = "Inicializa Variables";
            // Stays empty until the very end. The load-failure message appends it, so that message
            // carries no extra text.
            string resultado = "";
            try
            {
                //Inicializa Variables
                CFDIg.Version = "";    // 'ATRIBUTO REQUERIDO : Indica la versión del esta especificación a la que debe sujetarse el comprobante, es decir, 3.3. 
                CFDIg.Serie = "";    // 'ATRIBUTO OPCIONAL  : Serie o Prefijo para control interno del contribuyente. Este atributo acepta una cadena de caracteres.           
                // Folio starts as "0", not "", so a file without a Folio attribute still shows
                // "0".
                CFDIg.Folio = "0";   // 'ATRIBUTO OPCIONAL  : Folio para control interno del contribuyente. Acepta una cadena de caracteres. 
                CFDIg.Fecha = "";    // 'ATRIBUTO REQUERIDO : Fecha de emisión del Comprobante.  Expresada en la forma AAAA-MM-DDThh:mm:ss, de acuerdo con la especificación ISO 8601. 
                CFDIg.Sello = "";    // 'ATRIBUTO REQUERIDO : Contendrá el sello digital del comprobante fiscal.
                CFDIg.NoCertificado = "";    // 'ATRIBUTO REQUERIDO : Representa el número de serie del certificado de sello digital del emisor (atributo opcional).
                CFDIg.Certificado = "";    // 'ATRIBUTO REQUERIDO : Este atributo sirve para expresar el certificado de sello digital que ampara al comprobante, atributo opcional.
                CFDIg.FormaPago = "";    // 'ATRIBUTO OPCIONAL  : Expresión en texto, de la forma o medios de pago aceptados por el SAT, tales como: cheque, tarjeta de crédito o de débito, depósito en cuenta, etc. 
                CFDIg.MetodoPago = "";
                CFDIg.CondicionesDePago = "";    // 'ATRIBUTO OPCIONAL  : Indica las condiciones comerciales aplicables para el pago del comprobante fiscal digital por Internet, tales como: condiciones de crédito, tipo de cambio fijo, etc. 
                // Numeric header fields start at 0. Optional amounts that are missing or
                // unparseable stay at 0 and are not flagged.
                CFDIg.Subtotal = 0;  // 'ATRIBUTO REQUERIDO : Representa la suma de los importes de los conceptos expresados en la moneda señalada en este comprobante. Si el comprobante no tiene un descuento general este atributo debe contener el mismo valor que el atributo importe. 
                CFDIg.Descuento = 0; // 'ATRIBUTO REQUERIDO : Expresa el importe de los descuentos aplicables antes de impuesto expresados en la moneda de este comprobante.
                CFDIg.Total = 0;  // 'ATRIBUTO REQUERIDO : Representa el importe total del comprobante expresado en la moneda señalada en este comprobante. 
                CFDIg.Moneda = "";    // 'ATRIBUTO REQUERIDO : Clave de la divisa utilizada para ampara los importes del comprobante fiscal digital por Internet, bajo el estándar ISO-4217.
                CFDIg.TipoCambio = 0; // 'ATRIBUTO OPCIONAL  : Representa el tipo de cambio del peso mexicano con la divisa, en caso de que el campo atributo . 
                CFDIg.TipoDeComprobante = ""; // 'ATRIBUTO REQUERIDO : Atributo requerido para expresar el tipo de comprobante fiscal de acuerdo al catálogo c_TipoDeComprobante..
                CFDIg.LugarExpedicion = "";   // 'ATRIBUTO REQUERIDO : Atributo requerido para incorporar el lugar de expedición del comprobante fiscal.     
                CFDIg.CfdiRelacionado_TipoRelacion = "";  // 'ATRIBUTO OPCIONAL  : Precisa la clave de la relación existente entre éste que se está generando y el o los CFDI previos.
                CFDIg.CfdiRelacionado_UUID1 = "";     // 'UUID's de los comprobantes relacionados.  
                CFDIg.CfdiRelacionado_UUID2 = "";     // UUID's de los comprobantes relacionados      
                CFDIg.CfdiRelacionado_UUID3 = "";     // UUID's de los comprobantes relacionados
                CFDIg.Emisor_RFC = "";    // 'ATRIBUTO REQUERIDO : Representa por una parte el Registro Federal de Contribuyentes del Emisor del Comprobante. 
                CFDIg.Emisor_Nombre = ""; //  'ATRIBUTO OPCIONAL  : Nombre, denominación o razón social del contribuyente emisor del comprobante.   ,   
                CFDIg.Emisor_RegimenFiscal = ""; // 'ATRIBUTO REQUERIDO : Clave del régimen del contribuyente emisor al que aplicara el efecto fiscal de este comprobante.  
                CFDIg.Receptor_RFC = "";   // 'ATRIBUTO REQUERIDO : Representa por una parte el Registro Federal de Contribuyentes del Receptor del Comprobante. 
                CFDIg.Receptor_Nombre = "";   // 'ATRIBUTO OPCIONAL  : Nombre, denominación o razón social del contribuyente receptor del comprobante.  
                CFDIg.Receptor_ResidenciaFiscal = ""; // 'ATRIBUTO OPCIONAL  : Representa la residencia fiscal para efectos del SAT bajo el estándar ISO 3166-1-2. 
                CFDIg.Receptor_NumRegIdTrib = ""; //  'ATRIBUTO OPCIONAL  : Representa el número de registro de identidad fiscal del residente en el extranjero cuando la residencia fiscal sea diferente de México. 
                CFDIg.Receptor_UsoCFDI = "";  //  'ATRIBUTO REQURIDO : Representa la clave del uso por definir que el cliente le dará a esta factura. 
                //  'REPRESENTA LMS MONTOS TOTALES DE IMPUESTOS TRASLADADOS 
                CFDIg.Impuestos_TotalTrasladaos = 0; // ' ATENCION: Este campo es opcional de acuerdo con el SAT. La diferencia de impuestos trasldados es a causa del redondeo. 
                //  'REPRESENTA LOS MONTOS TOTALES DE IMPUESTOS RETENIDO-LOS IMPUESTOS RETENIDOS SE MARCAN CON UN SIGNO NEGATIVO 
                CFDIg.Impuestos_TotalRetenidos = 0;
                CFDIg.ImpLocales_ImpLocRetenido1 = "";    //  'REPRESENTA EL NOMBRE DEL IMPUESTO LOCAL RETENIDO 
                CFDIg.ImpLocales_TasaDeRetencion1 = 0;    // 'LPRESENTA EL % DE TASA APLICADA PARA OBTENER EL IMPUESTO RETENIDO 
                CFDIg.ImpLocales_ImporteRetenido1 = 0; // ' REPRESENTA EL IMPORTE DEL IMPUESTO RETENIDO. 
                CFDIg.ImpLocales_ImpLocRetenido2 = "";   // 'REPRESENTA EL NOMBRE DEL IMPUESTO LOCAL RETENIDO 
                CFDIg.ImpLocales_TasaDeRetencion2 = 0;   // 'LPRESENTA EL % DE TASA APLICADA PARA OBTENER EL IMPUESTO RETENIDO 
                CFDIg.ImpLocales_ImporteRetenido2 = 0;   // ' REPRESENTA EL IMPORTE DEL IMPUESTO RETENIDO.
                CFDIg.ImpLocales_ImpLocTrasladado1 = "";  //  'REPRESENTA EL NOMBRE DEL IMPUESTO LOCAL TRASLADADO 
                CFDIg.ImpLocales_TasaDeTraslado1 = 0;  // 'LPRESENTA EL % DE TASA APLICADA PARA OBTENER EL IMPUESTO TRASLADADO 
                CFDIg.ImpLocales_ImporteTraslado1 = 0;// ' REPRESENTA EL IMPORTE DEL IMPUESTO TRASLADADO 
                CFDIg.ImpLocales_ImpLocTrasladado2 = "";  //  'REPRESENTA EL NOMBRE DEL IMPUESTO LOCAL TRASLADADO 
                CFDIg.ImpLocales_TasaDeTraslado2 = 0;  // 'LPRESENTA EL % DE TASA APLICADA PARA OBTENER EL IMPUESTO TRASLADADO 
                CFDIg.ImpLocales_ImporteTraslado2 = 0;// ' REPRESENTA EL IMPORTE DEL IMPUESTO TRASLADADO 
                //  'CARGA DE ARCHIVOS 
                CFDIg.ArchivoCer = "";   //  'ARCHIVO CER DEL EMISOR ASOCIADO A LA FACTURA 
                CFDIg.ArchivoKey = "";   //  'ARCHIVO KEY DEL EMIOR ASOCIADO A LA FACTURA 
                CFDIg.Contrasena = "";   //  'CONTRASENA DEL CERTIFICADO ASOCIADO A LA FACTURA 
                CFDIg.ArchivoXslt = "";   //  'ARCHIVO DE LA HOJA DE ESTILO AL CUAL SE PASA LA CADENA ORIGINAL 
                CFDIg.ArchXmlSinTimbre = "";   //  'ARCHIVO AUXILIAR EN EL PROCESO DE LA FACTURA SIN TIMBRAR 
                CFDIg.ArchivoLog = "";   //  'ARCHIVO DONDE SE GUARDAN LOS REGISTROS DE PROCESOS DE LA FACTURA 
                CFDIg.ArchXmlTmpCO = "";   //  'ARCHIVO TEMPORAL PARA CONECTAR A COMerciO DIGITAL
                CFDIg.RutaArchTmpCO = "";   //  'RUTA DEL ARCHIVO TEMPORAL
                CFDIg.PACNombre = "";   // 'PACComerciodigital   
                CFDIg.VizualizaPDF = "";    //  'DONDE SE MUESTRA LA REPRESENTACION IMPRESA DE LA FACTURA EN UN VISUALIZADOR PDF. 
                CFDIg.ArchivoPDF = "";   //  'ARCHIVO PDF DONDE SE GUARDA LA REPRESENTACION IMPRETA DE LA FACTURA. 
                CFDIg.ArchivoCBB = "";   //  'ARCHIVO CBB DE LA FACTURA. 
                CFDIg.ArchivoRPT = "";   // ; // 'ARCHIVO FUENTE DE DATOS PARA LA EJECUCION DEL REPORTE 
                CFDIg.ArchivoLogo1 = "";   //   'LOGOTIPO 1. 
                CFDIg.ArchivoLogo2 = "";   // 'LOGOTIPO 2. 
                CFDIg.Copias = 0;  // 'NUMERO DE COPIAS 
                                   //  'DATOS DEL TIMBRADO DE LA FACTURA 
                CFDIg.DatosTimbrado_RFCPAC = "";   // 'RFC DEL PROVEEDOR AUTORIZADO DE CERTIFICACION EN LA FACTURA 
                CFDIg.DatosTimbrado_NombrePAC = "";   //  'NOMBRE DEL PROVEEDOR AUTORIZADO PARA CERTIFICACION DE LA FACTURA 
                CFDIg.DatosTimbrado_FechaTimbrado = "";   // 'FECHA DE TIMBRADO DE LA FACTURA 
                CFDIg.DatosTimbrado_UUID = "";   // 'CLAVE UUID GENERADA PARA EL TIMBRADO DE LA FACTURA. 
                CFDIg.DatosTimbrado_versiont = "";   // 'VERSION DEL TIMBRE 
                CFDIg.DatosTimbrado_noCertificadoSAT = "";   // 'NO. DE CERTIFICADO DEL SERVIDO DEL SAT QUE TIMBRO LA FACTURA. 
                CFDIg.DatosTimbrado_selloSAT = "";   // 'SELLO DIGITAL DEL SAT CON EL QUE FUE TIMBRADO LA FACTURA. 
                CFDIg.DatosTimbrado_CadenaTimbrado = "";   //  'CADENA GENERADA POR EL CERTIFICADO DEL SAT AL TIMBRAR LA FACTURA.
                                                           // LOS SIGUIENTES NODOS SON VARIABLES INTERNAS PARA EL FORMATO DE LA IMPRESION 
                CFDIg.DatosComerciales_CveCliente = "";   // 'CLAVE DE CLIENTE ASOCIADA AL COMPROBANTE FISCAL 
                CFDIg.DatosComerciales_Vendedor = "";   // ; // 'VENEDOR ASOCIADO AL COMPROBANTE FISCAL 
                CFDIg.DatosComerciales_Proveedo = "";   // ; // 'PROVEEDO ASOCIADO AL COMPROBANTE FISCAL 
                CFDIg.DatosComerciales_Embarque = "";   // ; // 'DATOS DE EMBARQUE ASOCIADO AL COMPROBANTE FISCAL 
                CFDIg.DatosComerciales_OrdenCompra = "";   // ; // 'DATOS DE LA ORDEN DE COMPRA ASOCIADO AL COMPROBANTE FISCAL 
                CFDIg.DatosComerciales_PedidoVenta = "";   // ; // 'DATOS DEL PEDIDO DE VENTA ASOCIADO AL COMPROBANTE FISCAL 
                CFDIg.DatosComerciales_RemisionSal = "";   // ; // 'DATOS DE LA REMISION DE SALIDA ASOCIADO AL COMPROBANTE FISCAL 
                CFDIg.DatosComerciales_Observaciones = "";   // ; // 'OBSERVACIONES ASOCIADAS AL COMPROBANTE FISCAL 
                CFDIg.DatosComerciales_MotivoDescuento = "";   // ; // 'MOTIVO DE DESCUENTO ASOCIADO AL COMPROBANTE FISCAL 
                CFDIg.DatosComerciales_NumCtaPago = "";   //'CUENTA DE PAGO ASOCIADO AL COMPROBANTE FISCAL 
                CFDIg.DatosComerciales_FolioFiscalOrig = "";   // ; // 'FOLIO FISCAL ORIGINAL ASOCIADO AL COMPROBANTE FISCAL 
                CFDIg.DatosComerciales_SerieFolioFiscalOrig = "";   //'SERIE FISCAL ORIGINAL ASOCIADO AL COMPROBANTE FISCAL 
                CFDIg.DatosComerciales_FechaFolioFiscalOrig = "";   //'FECHA DE EMISION DEL FOLIO FISCAL ORIGINAL ASOCIADO AL COMPROBANTE FISCAL 
                CFDIg.DatosComerciales_MontoFolioFiscalOrig = 0; // 'MONTO DEL FOLIO FISCAL ORIGINAL ASOCIADO AL COMPROBANTE FISCAL 
                CFDIg.DatosComerciales_Nota1 = "";   // 'OBSERVACIONES 
                CFDIg.DatosComerciales_Nota2 = "";   // 'OBSERVACIONES 
                CFDIg.DatosComerciales_Nota3 = "";   // 'OBSERVACIONES            
                CFDIg.DatosComerciales_ecalle = "";   // 'CALLE DE DOMICILIO FISCAL DEL EMISOR
                CFDIg.DatosComerciales_enoExterior = "";   // 'NO. EXTERIOR DE DOMICILIO FISCAL DEL EMISOR 
                CFDIg.DatosComerciales_enoInterior = "";   // 'NO. INTERIOR DE DOMICILIO FISCAL DEL EMISOR 
                CFDIg.DatosComerciales_ereferencia = "";   // 'REFERENCIA ALTERNA DE DOMICILIO FISCAL DEL EMISOR 
                CFDIg.DatosComerciales_ecolonia = "";   // ; // 'COLONIA DE DOMICILIO FISCAL DEL EMISOR 
                CFDIg.DatosComerciales_elocalidad = "";   // 'LOCALIDAD DE DOMICILIO FISCAL DEL EMISOR 
                CFDIg.DatosComerciales_emunicipio = "";   // 'MUNICIPIO DE DOMICILIO FISCAL DEL EMISOR 
                CFDIg.DatosComerciales_eestado = "";   // 'ESTADO DE DOMICILIO FISCAL DEL EMISOR 
                CFDIg.DatosComerciales_epais = "";   // 'PAIS DE DOMICILIO FISCAL DEL EMISOR 
                CFDIg.DatosComerciales_ecodigoPostal = "";   //'CODIGO POSTAL DE DOMICILIO FISCAL DEL EMISOR
                CFDIg.DatosComerciales_eTelefono = "";   // 'TELEFONO DE CONTACTO DEL EMISOR 
                CFDIg.DatosComerciales_eCorreo = "";   // ; // 'CORREO ELECTRONICO DE CONTACTO DEL EMISOR 
                CFDIg.DatosComerciales_ePaginaWeb = "";   // 'PAGINA DE INTERNET 
                CFDIg.DatosComerciales_rcalle = "";   // 'CALLE DE DOMICILIO FISCAL DEL RECEPTOR
                CFDIg.DatosComerciales_rnoExterior = "";   // 'NO. EXTERIOR DE DOMICILIO FISCAL DEL RECEPTOR 
                CFDIg.DatosComerciales_rnoInterior = "";   // 'NO. INTERIOR DE DOMICILIO FISCAL DEL RECEPTOR 
                CFDIg.DatosComerciales_rreferencia = "";   // 'REFERENCIA ALTERNA DE DOMICILIO FISCAL DEL RECEPTOR 
                CFDIg.DatosComerciales_rcolonia = "";   // 'COLONIA DE DOMICILIO FISCAL DEL RECEPTOR 
                CFDIg.DatosComerciales_rlocalidad = "";   // 'LOCALIDAD DE DOMICILIO FISCAL DEL RECEPTOR 
                CFDIg.DatosComerciales_rmunicipio = "";   //'MUNICIPIO DE DOMICILIO FISCAL DEL RECEPTOR 
                CFDIg.DatosComerciales_restado = "";   // 'ESTADO DE DOMICILIO FISCAL DEL RECEPTOR 
                CFDIg.DatosComerciales_rpais = "";   // 'PAIS DE DOMICILIO FISCAL DEL RECEPTOR 
                CFDIg.DatosComerciales_rcodigoPostal = "";   // 'CODIGO POSTAL DE DOMICILIO FISCAL DEL RECEPTOR 
                CFDIg.DatosComerciales_rTelefono = "";   // 'TELEFONO DE CONTACTO DEL RECEPTOR 
                CFDIg.DatosComerciales_rCorreo = "";   // 'CORREO ELECTRONICO DE CONTACTO DEL RECEPTOR 
                CFDIg.DatosComerciales_rPaginaWeb = "";   // 'PAGINA DE INTERNET 
                CFDIg.DatosComerciales_EncaCFD = "";   // 'VARIABLE AUXILIAR PARA MANEJO DE REGISTROS QUE PUEDEN SER FACTURAS, REMISIONES O PRESUPUESTOS 
                CFDIg.DatosComerciales_EncaTitulo1 = "";   // 'VARIABLE AUXILIAR PARA MANEJO DE REGISTROS QUE PUEDEN SER FACTURAS, REMISIONES O PRESUPUESTOS 
                CFDIg.DatosComerciales_EncaTitulo2 = "";   // 'VARIABLE AUXILIAR PARA MANEJO DE REGISTROS QUE PUEDEN SER FACTURAS, REMISIONES O PRESUPUESTOS 
                CFDIg.DatosComerciales_EncaTitulo3 = "";   // 'VARIABLE AUXILIAR PARA MANEJO DE REGISTROS QUE PUEDEN SER FACTURAS, REMISIONES O PRESUPUESTOS 
                CFDIg.DatosComerciales_LeyendaSAT1 = "";   // 'LEYENDA DESCRIPTIVA DEL SELLO DEL SAT 
                CFDIg.DatosComerciales_LeyendaSAT2 = "";   // 'LEYENDA DESCRIPTIVA DEL SELLO DEL SAT 
                CFDIg.DatosComerciales_LeyendaSAT3 = "";   // 'LEYENDA DESCRIPTIVA DEL SELLO DEL SAT 
                CFDIg.DatosComerciales_CadenaOriginalSAT = "";   // 'VARIABLE AUXILIAR PARA MANEJO DE LA CADENA DEL SAT EN CODIGOS BIDIMENCIONALES 
                CFDIg.DatosComerciales_ImporteConLetra = ""; // '*** IMPORTE EN LETRAS CALCULADA POR EL SISTEMA
                // Every caller array is reset over its full length, not only the part this file
                // will fill. Without this, rows left from a previous, longer invoice would show up
                // as extra lines.
                for (int h = 0; h < CFDId.Length; h++)
                {   // //'NODOS CFDI
                    CFDId[h].ClaveProdServ = "";   // 'ATRIBUTO REQUERIDO : Clave del producto o del servicio amparado por el presente concepto.  Es requerido y debe conincidir alguno de los valores de los productos y servicios del SAT. 
                    CFDId[h].NoIdentificacion = "";    // 'ATRIBUTO OPCIONAL  : Número de parte o serie del producto o del servicio amparados por el presente concepto. 
                    CFDId[h].Cantidad = 0;// 'ATRIBUTO REQUERIDO : Cantidad de productos de mercancía o servicios cubiertos por el concepto en esta factura. 
                    CFDId[h].ClaveUnidad = ""; // 'ATRIBUTO REQUERIDO : Clave de unidad de medida estandarizada aplicable para la cantidad expresada en el concepto. Debe ser alguna de las claves de unidades de medida de la UN/ECE.  En caso de no poder expresarse en alguna de las claves contenidas en el catálogo c_ClaveUnidad, se deberá registrar la clave “XUN”, a fin de expresar que no existe correspondencia con alguna de las claves en mención. 
                    CFDId[h].Unidad = "";   // ; // 'ATRIBUTO OPCIONAL  : Unidad de medida aplicable para la cantidad expresada en el concepto. 
                    CFDId[h].Descripcion = "";   // 'ATRIBUTO REQUERIDO : Atributo requerido para la descripción del producto o servicio
                    CFDId[h].ValorUnitario = 0;  // 'ATRIBUTO REQUERIDO : Registra el valor o precio unitario del bien o servicio cubierto por este concepto. 
                    CFDId[h].Importe = 0;    // 'ATRIBUTO REQUERIDO : Representa el importe total de los bienes o servicios de este concepto.  Debe ser equivalente al resultado de multiplicar la cantidad por el valor unitario expresado en el concepto.  No se permiten valores negativos. 
                    CFDId[h].Descuento = 0;  // 'ATRIBUTO OPCIONAL  : Representa el importe de los descuentos aplicables al concepto.  No se permiten valores negativos. Este comprobante no tiene incorporado valores o atributos que reflejen el concepto del descuento.  En caso de requerir reflejar el motivo o razón del descuento se recomienda la incorporación del complemento concepto correspondiente. 
                    CFDId[h].Impuestos_Trasladados_IVA_Base = 0; // 'ATRIBUTO REQUERIDO : Representa la fabricación del pago de impuesto. 
                    CFDId[h].Impuestos_Trasladados_IVA_Impuesto = "";    // 'ATRIBUTO REQUERIDO : Representa la clave de tipo de impuesto. 
                    CFDId[h].Impuestos_Trasladados_IVA_TipoFactor = "";  // 'ATRIBUTO REQUERIDO : Representa el tipo de factor, tasa, cuota o exento. 
                    CFDId[h].Impuestos_Trasladados_IVA_TasaOCuota = 0;   // 'ATRIBUTO REQUERIDO : Representa el valor de la tasa o cuota expresado en notación decimal. 
                    CFDId[h].Impuestos_Trasladados_IVA_Importe = 0;  // 'ATRIBUTO REQUERIDO : Representa el importe de traslado el impuesto 
                    CFDId[h].Impuestos_Trasladados_IEPS_Base = 0;    // 'ATRIBUTO REQUERIDO : Representa la fabricación del pago de impuesto.                                                                
                    CFDId[h].Impuestos_Trasladados_IEPS_Impuesto = "";   // 'ATRIBUTO REQUERIDO : Representa la clave de tipo de impuesto. 
                    CFDId[h].Impuestos_Trasladados_IEPS_TipoFactor = ""; // 'ATRIBUTO REQUERIDO : Representa el tipo de factor, tasa, cuota o exento. 
                    CFDId[h].Impuestos_Trasladados_IEPS_TasaOCuota = 0;  // 'ATRIBUTO REQUERIDO : Representa el valor de la tasa o cuota expresado en notación decimal. 
                    CFDId[h].Impuestos_Trasladados_IEPS_Importe = 0; // 'ATRIBUTO REQUERIDO : Representa el importe de traslado el impuesto 
                    CFDId[h].Impuestos_Retenidos_IVA_Base = 0;   // 'ATRIBUTO REQUERIDO : Representa la fabricación del pago de impuesto
                    CFDId[h].Impuestos_Retenidos_IVA_Impuesto = "";  // 'ATRIBUTO REQUERIDO : Representa la clave de tipo de impuesto. 
                    CFDId[h].Impuestos_Retenidos_IVA_TipoFactor = "";    // 'ATRIBUTO REQUERIDO : Representa el tipo de factor, tasa, cuota o exento. 
                    CFDId[h].Impuestos_Retenidos_IVA_TasaOCuota = 0; // 'ATRIBUTO REQUERIDO : Representa el valor de la tasa o cuota expresado en notación decimal. 
                    CFDId[h].Impuestos_Retenidos_IVA_Importe = 0;// 'ATRIBUTO REQUERIDO : Representa el importe de traslado el impuesto 
                    CFDId[h].Impuestos_Retenidos_ISR_Base = 0;   //  'ATRIBUTO REQUERIDO : Representa la fabricación del pago de impuesto
                    CFDId[h].Impuestos_Retenidos_ISR_Impuesto = "";  // 'ATRIBUTO REQUERIDO : Representa la clave de tipo de impuesto. 
                    CFDId[h].Impuestos_Retenidos_ISR_TipoFactor = "";    // 'ATRIBUTO REQUERIDO : Representa el tipo de factor, tasa, cuota o exento. 
                    CFDId[h].Impuestos_Retenidos_ISR_TasaOCuota = 0; //  'ATRIBUTO REQUERIDO : Representa el valor de la tasa o cuota expresado en notación decimal. 
                    CFDId[h].Impuestos_Retenidos_ISR_Importe = 0; // ; // 'ATRIBUTO REQUERIDO : Representa el importe de traslado el impuesto
                    // InfoAduana_NumeroPedimento_0 is the only slot this method fills. It holds
                    // "numero|aduana|fecha|" from version 3.2 files; the other slots only get
                    // cleared here.
                    CFDId[h].InfoAduana_NumeroPedimento_1 = "";  // 'PIPE DE DELIMITADOR EN VARIABLE MAXIMO 50 NUMEROS DE REGISTRO ADUANAL 
                    CFDId[h].InfoAduana_NumeroPedimento_2 = "";
                    CFDId[h].InfoAduana_NumeroPedimento_3 = "";
                    CFDId[h].InfoAduana_NumeroPedimento_4 = "";
                    CFDId[h].InfoAduana_NumeroPedimento_5 = "";
                    CFDId[h].InfoAduana_NumeroPedimento_6 = "";
                    CFDId[h].InfoAduana_NumeroPedimento_7 = "";
                    CFDId[h].InfoAduana_NumeroPedimento_8 = "";
                    CFDId[h].InfoAduana_NumeroPedimento_9 = "";
                    CFDId[h].InfoAduana_NumeroPedimento_0 = "";
                }
                // Document-level transferred tax rows. They are filled later by position inside
                // cfdi:Traslados under the root cfdi:Impuestos node.
                for (int i = 0; i < Impuestos_Traslados.Length; i++)
                {    //  'NODOS CFDI
                    //   'ATRIBUTO REQUERIDO : Indica la clave de tipo de impuesto a nivel concepto IVA, etc... - El IEPS no se maneja en exportación 
                    Impuestos_Traslados[i].Impuesto = "";
                    //   'ATRIBUTO REQUERIDO : Indica el factor en que se aplica el concepto Tasa 
                    Impuestos_Traslados[i].TipoFactor = "";
                    //   'ATRIBUTO REQUERIDO : Indica la tasa o cuota de aplicacion del impuesto.
                    Impuestos_Traslados[i].TasaOCuota = 0;
                    //   'ATRIBUTO REQUERIDO : Indica el importe total por impuesto trasladado.
                    Impuestos_Traslados[i].Importe = 0;
                }
                for (int j = 0; j < Impuestos_Retenciones.Length; j++)
                {    //  'NODOS CFDI 
                    //   'ATRIBUTO REQUERIDO : Especifíca la clave de tipo de impuesto a nivel conceto, IVA, etc ... 
                    Impuestos_Retenciones[j].Impuesto = "";
                    //   'ATRIBUTO REQUERIDO : Indica el importe total por impuesto retenido. 
                    Impuestos_Retenciones[j].Importe = 0;
                }
                // Payroll header defaults. They stay as they are when the file has neither a
                // nomina12:Nomina nor a nomina:Nomina element.
                Nomina.Version = ""; //As String    //'Version   
                Nomina.TipoNomina = "";  // As String    //'TipoNomina
                Nomina.FechaPago = ""; //As String    //'FechaPago  
                Nomina.FechaInicialPago = "";    // As String    //'FechaInicialPago  
                Nomina.FechaFinalPago = ""; //As String    //'FechaFinalPago
                Nomina.NumDiasPagados = 0;   // As Double    //'NumDiasPagados 
                Nomina.TotalPercepciones = 0;    // As Double    //'TotalPercepciones 
                Nomina.TotalDeducciones = 0; // As Double    //'TotalDeducciones

                Nomina.TotalOtrosPagos = 0;  // As Double    //'TotalOtrosPagos
                Nomina.Emisor_CURP = "";    // As String    //'Emisor_CURP
                Nomina.Emisor_RegistroPatronal = "";  // As String    //'Emisor_RegistroPatronal
                Nomina.Emisor_RfcPatronOrigen = "";  // As String    //'Emisor_RfcPatronOrigen

                Nomina.Emisor_RegimenFiscal = "";    // As String    //'Emisor_RegimenFiscal
                Nomina.Receptor_CURP = "";   // As String    //'Receptor_CURP
                Nomina.Receptor_NumSeguridadSocial = "";     // As String    //'Receptor_NumSeguridadSocial
                Nomina.Receptor_FechaInicioRelLaboral = "";  // As String    //'Receptor_FechaInicioRelLaboral
                Nomina.Receptor_Antiguedad = ""; // As String    //'Receptor_Antiguedad
                Nomina.Receptor_TipoContrato = "";   // As String    //'Receptor_TipoContrato
                Nomina.Receptor_Sindicalizado = "";  // As String    //'Receptor_Sindicalizado
                Nomina.Receptor_TipoJornada = "";    // As String    //'Receptor_TipoJornada
                Nomina.Receptor_TipoRegimen = "";    // As String    //'Receptor_TipoRegimen
                Nomina.Receptor_NumEmpleado = "";    // As String    //'Receptor_NumEmpleado
                Nomina.Receptor_Departamento = "";   // As String    //'Receptor_Departamento
                Nomina.Receptor_Puesto = ""; // As String    //'Receptor_Puesto
                Nomina.Receptor_RiesgoPuesto = "";   // As String    //'Receptor_RiesgoPuesto 
                Nomina.Receptor_PeriodicidadPago = "";   // As String    //'Receptor_PeriodicidadPago
                Nomina.Receptor_Banco = "";  // As String    //'Receptor_Banco
                Nomina.Receptor_CuentaBancaria = ""; // As String    //'Receptor_CuentaBancaria
                Nomina.Receptor_SalarioBaseCotApor = 0;  // As Double    //'Receptor_SalarioBaseCotApor
                Nomina.Receptor_SalarioDiarioIntegrado = 0;  // As Double    //'Receptor_SalarioDiarioIntegrado
                Nomina.Receptor_ClaveEntFed = "";    // As String    //'Receptor_ClaveEntFed 

                Nomina.Receptor_SubContratacion_RfcLabora = "";  // As String    //'Receptor_SubContratacion_RfcLabora    
                Nomina.Receptor_SubContratacion_PorcentajeTiempo = 0;    // As Double    //'Receptor_SubContratacion_PorcentajeTiempo
                Nomina.Percepciones_TotalSueldos = 0;    // As Double    //'Percepciones_TotalSueldos 
                Nomina.Percepciones_TotalSeparacionIndemnizacion = 0;    // As Double    //'Percepciones_TotalSeparacionIndemnizacion 
                Nomina.Percepciones_TotalJubilacionPensionRetiro = 0;    // As Double    //'Percepciones_TotalJubilacionPensionRetiro             
                Nomina.Percepciones_TotalGravado = 0;    // As Double    //'Percepciones_TotalGravado 
                Nomina.Percepciones_TotalExento = 0; // As Double    //'Percepciones_TotalExento 
                Nomina.Deducciones_TotalOtrasDeducciones = 0;    // As Double    //'Deducciones_TotalOtrasDeducciones 
                Nomina.Deducciones_TotalImpuestosRetenidos = 0;  // As Double    //'Deducciones_TotalImpuestosRetenidos 
                Nomina.JubilacionPensionRetiro_TotalUnaExhibicion = 0;   // As Double    //'JubilacionPensionRetiro_TotalUnaExhibicion
                Nomina.JubilacionPensionRetiro_TotalParcialidad = 0; // As Double    //'JubilacionPensionRetiro_TotalParcialidad 
                Nomina.JubilacionPensionRetiro_MontoDiario = 0;  // As Double    //'JubilacionPensionRetiro_MontoDiario 
                Nomina.JubilacionPensionRetiro_IngresoAcumulable = 0;    // As Double    //'JubilacionPensionRetiro_IngresoAcumulable 
                Nomina.JubilacionPensionRetiro_IngresoNoAcumulable = 0;  // As Double    //'JubilacionPensionRetiro_IngresoNoAcumulable 
                Nomina.SeparacionIndemnizacion_TotalPagado = 0;  // As Double    //'SeparacionIndemnizacion_TotalPagado 
                Nomina.SeparacionIndemnizacion_NumAñosServicio = 0;  // As Double    //'SeparacionIndemnizacion_NumAñosServicio 
                Nomina.SeparacionIndemnizacion_UltimoSueldoMensOrd = 0;  // As Double    //'SeparacionIndemnizacion_UltimoSueldoMensOrd 
                Nomina.SeparacionIndemnizacion_IngresoAcumulable = 0;    // As Double    //'SeparacionIndemnizacion_IngresoAcumulable 
                Nomina.SeparacionIndemnizacion_IngresoNoAcumulable = 0;  // As Double    //'SeparacionIndemnizacion_IngresoNoAcumulable 
                Nomina.HorasExtra_D_Dias = 0;    // As Integer    //'HorasExtra_D_Dias 
                Nomina.HorasExtra_D_TipoHoras = "";  // As String    //'HorasExtra_D_TipoHoras 
                Nomina.HorasExtra_D_HorasExtra = 0;  // As Integer    //'HorasExtra_D_HorasExtra 
                Nomina.HorasExtra_D_ImportePagado = 0;   // As Double    //'HorasExtra_D_ImportePagado 
                Nomina.HorasExtra_T_Dias = 0;    // As Integer    //'HorasExtra_T_Dias 
                Nomina.HorasExtra_T_TipoHoras = "";  // As String    //'HorasExtra_T_TipoHoras 
                Nomina.HorasExtra_T_HorasExtra = 0;  // As Integer    //'HorasExtra_T_HorasExtra 
                Nomina.HorasExtra_T_ImportePagado = 0;   // As Double    //'HorasExtra_T_ImportePagado 
                Nomina.AccionesOTitulos_ValorMercado = 0;    // As Double    //'AccionesOTitulos_ValorMercado 
                Nomina.AccionesOTitulos_PrecioAlOtorgarse = 0;   // As Double    //'AccionesOTitulos_PrecioAlOtorgarse 
                Nomina.OtrosPagos_ReintegroISR = 0;  // As Double    //'OtrosPagos_ReintegroISR 
                Nomina.OtrosPagos_SubsidioEmpleo = 0;    // As Double    //'OtrosPagos_SubsidioEmpleo 
                Nomina.OtrosPagos_Viaticos = 0;  // As Double    //'OtrosPagos_Viaticos 
                Nomina.OtrosPagos_SaladoAFavor = 0;  // As Double    //'OtrosPagos_SaladoAFavor 
                Nomina.OtrosPagos_Otros = 0; // 'As Double    //'OtrosPagos_Otros
                for (int k = 0; k < Nomina_Percepciones.Length; k++)
                {
                    Nomina_Percepciones[k].TipoPercepcion = "";  // As String    //'TipoPercepcion
                    Nomina_Percepciones[k].Clave = "";   // As String    //'Clave        
                    Nomina_Percepciones[k].Concepto = "";    // As String    //'Concepto 
                    Nomina_Percepciones[k].ImporteGravado = 0;   // As Double    //'ImporteGravado 
                    Nomina_Percepciones[k].ImporteExento = 0;    // As Double    //'ImporteExento
                }
                for (int l = 0; l < Nomina_Deducciones.Length; l++)
                {
                    Nomina_Deducciones[l].TipoDeduccion = "";    // As String    //'TipoDeduccion
                    Nomina_Deducciones[l].Clave = "";    // As String    //'Clave 
                    Nomina_Deducciones[l].Concepto = ""; // As String    //'Concepto 
                    Nomina_Deducciones[l].Importe = 0;   // As Double    //'Importe
                }
                for (int m = 0; m < Nomina_OtrosPagos.Length; m++)
                {
                    Nomina_OtrosPagos[m].TipoOtroPago = "";  // As String    //'TipoOtroPago 
                    Nomina_OtrosPagos[m].Clave = ""; // As String    //'Clave 
                    Nomina_OtrosPagos[m].Concepto = "";  // As String    //'Concepto 
                    Nomina_OtrosPagos[m].Importe = 0;    // As Double    //'Importe
                }
                for (int n = 0; n < Nomina_Incapacidades.Length; n++)
                {
                    Nomina_Incapacidades[n].TipoIncapacidad = "";    // As String    //'TipoIncapacidad 
                    Nomina_Incapacidades[n].DiasIncapacidad = 0; // As Integer    //'DiasIncapacidad 
                    Nomina_Incapacidades[n].Descuento = 0;   // As Double    //'Descuento            
                }
                // Pagos.Version stays "" when there is no pago10:Pagos element, so callers can use
                // it to tell whether a payment complement was read.
                Pagos.Version = "";  // As String    //'VERSION DEL COMPLEMENTO

                for (int o = 0; o < Pago.Length; o++)
                {
                    // IDPago is not an XML attribute. It is set to the payment's position so
                    // related documents can point back to their payment.
                    Pago[o].IDPago = 0;  // As Integer    //'AUXIILIAR
                    Pago[o].FechaPago = "";  // As String    //'ATTR  FECHADE PAGO
                    Pago[o].FormaDePagoP = "";   // As String    //'ATTR  FORMA DE PAGO
                    Pago[o].MonedaP = "";    // As String    //'ATTR  MONEDA DE PAGO
                    Pago[o].TipoCambioP = 0; // As Double    //'ATTR  TIPOCAMBIO PARA LA CONVERSION DE PAGO
                    Pago[o].Monto = 0;   // As Double    //'ATTR  MONTO DEL PAGO
                    Pago[o].NumOperacion = "";   // As String    //'ATTR  NUMERO DE ORDEN DE PAGO
                    Pago[o].RfcEmisorCtaOrd = "";    // As String    //'ATTR  RFC DE LA CUENTA ORDENANTE
                    Pago[o].NomBancoOrdExt = ""; // As String    //'ATTR  NOMBRE DE LA INSTITUCION BANCARIA ORIGEN
                    Pago[o].CtaOrdenante = "";   // As String    //'ATTR  CUENTA BANCARIA ORIGEN DESDE LA CUAL SE ORDENO EL PAGO.
                    Pago[o].RfcEmisorCtaBen = "";    // As String    //'ATTR  RFC DE LA CUENTA BENEFICIARIA
                    Pago[o].CtaBeneficiario = "";    // As String    //'ATTR  CUENTA BANCARIA A LA CUAL SE ABONO O DEPOSITO EL PAGO
                    Pago[o].TipoCadPago = "";    // As String    //'ATTR  TIPO DE CADENA DE PAGO
                    Pago[o].CertPago = "";   // As String    //'ATTR  CERTIFICADO DE PAGO
                    Pago[o].CadPago = "";    // As String    //'ATTR  CADENA ORIGINAL DE PAGO
                    Pago[o].SelloPago = "";  // As String    //'ATTR  SELLO DIGITAL DE PAGO
                }

                for (int l = 0; l < DocRel.Length; l++)
                {
                    // IDPago here holds the position of the payment this related document was read
                    // under.
                    DocRel[l].IDPago = 0;    // As Integer    //'AUXIILIAR
                    DocRel[l].IdDocumento = "";  // As String    //'ATTR  IDENTIFICADOR DEL DOCUMENTO
                    DocRel[l].Serie = "";    // As String    //'ATTR  SERIE DEL DOCUMENTO
                    DocRel[l].Folio = "";    // As String    //'ATTR  FOLIO DEL DOCUMENTO
                    DocRel[l].MonedaDR = ""; // As String    //'ATTR  MONEDA DEL DOCUMENTO
                    DocRel[l].TipoCambioDR = 0;  // As Double    //'ATTR  TIPOCAMBIO DEL DOCUMENTO
                    DocRel[l].MetodoDePagoDR = "";   // As String    //'ATTR  METODO DE PAGO DEL DOCUMENTO
                    DocRel[l].NumParcialidad = 0;    // As Integer    //'ATTR  NUMERO DE PARCIALIDAD
                    DocRel[l].ImpSaldoAnt = 0;   // As Double    //'ATTR  IMPORTE DEL SALDO ANTERIOR
                    DocRel[l].ImpPagado = 0; // As Double    //'ATTR  IMPORTE PAGADO
                    DocRel[l].ImpSaldoInsoluto = 0;  // As Double    //'ATTR  IMPORTE DEL SALDO INSOLUTO
                }

                //' Obtener elementos
                Paso = "Load XML";
                // The whole file is loaded into memory. All later lookups go through this one
                // document.
                XmlDocument documentoXML = new XmlDocument();
                try
                {
                    // A missing file, a path error and malformed XML all land in the catch below.
                    // They all give the same message, and no step name is added.
                    documentoXML.Load(ArchivoXML);
                }
                catch
                {
                    // Returns before any field is read. The ref structures already hold the reset
                    // defaults at this point.
                    return "ERROR No existe el archivo o no es un tipo XML " + resultado;
                }
                Paso = "Get Element Comprobante";
                // The lookup matches the qualified name with the "cfdi:" prefix, not the
                // namespace. A file that binds the namespace to another prefix gives an empty
                // list, and Item(0) is then null.
                XmlNodeList NodeComprobante = documentoXML.GetElementsByTagName("cfdi:Comprobante");
                //'VERSION DEL CFDI
                string VersionCFDI = "";
                try
                {
                    // Version 3.2 spells the attribute "version" and 3.3 spells it "Version". When
                    // the lowercase one is absent, the indexer returns null and .Value throws,
                    // which leads to the capitalized read below.
                    VersionCFDI = NodeComprobante.Item(0).Attributes["version"].Value.ToString();
                }
                catch
                {
                    // If neither spelling exists, or there is no cfdi:Comprobante, this throws.
                    // The outer catch then reports "Get Element Comprobante".
                    VersionCFDI = NodeComprobante.Item(0).Attributes["Version"].Value.ToString();
                }
                // Only "3.3" and "3.2" fill the header, items and taxes. Any other version skips
                // both branches but still goes on to the payroll and payment complements.
                if (VersionCFDI == "3.3")
                {
                    Paso = "Get Element Comprobante 3.3";
                    // Required attributes are read without a local try. If one is missing, the
                    // whole method ends through the outer catch with the current Paso.
                    CFDIg.Version = NodeComprobante.Item(0).Attributes["Version"].Value.ToString(); //'ATRIBUTO REQUERIDO
                    try
                    {
                        // Optional attributes use an empty catch. An absent attribute leaves the
                        // default set above.
                        CFDIg.Serie = NodeComprobante.Item(0).Attributes["Serie"].Value.ToString();   //'ATRIBUTO OPCIONAL 
                    }
                    catch { }
                    try
                    {
                        CFDIg.Folio = NodeComprobante.Item(0).Attributes["Folio"].Value.ToString();   //'ATRIBUTO OPCIONAL 
                    }
                    catch { }
                    CFDIg.Fecha = NodeComprobante.Item(0).Attributes["Fecha"].Value.ToString();   //'ATRIBUTO REQUERIDO
                    CFDIg.Sello = NodeComprobante.Item(0).Attributes["Sello"].Value.ToString();   //'ATRIBUTO REQUERIDO
                    try
                    {
                        CFDIg.FormaPago = NodeComprobante.Item(0).Attributes["FormaPago"].Value.ToString();//'ATRIBUTO OPCIONAL (CUENTA DE PAGO)
                    }
                    catch { }
                    CFDIg.NoCertificado = NodeComprobante.Item(0).Attributes["NoCertificado"].Value.ToString();   //' ATRIBUTO REQUERIDO
                    CFDIg.Certificado = NodeComprobante.Item(0).Attributes["Certificado"].Value.ToString(); // ' ATRIBUTO REQUERIDO
                    try
                    {
                        CFDIg.CondicionesDePago = NodeComprobante.Item(0).Attributes["CondicionesDePago"].Value.ToString();    //'ATRIBUTO OPCIONAL 
                    }
                    catch { }
                    CFDIg.Subtotal = Convert.ToDouble(NodeComprobante.Item(0).Attributes["SubTotal"].Value.ToString());   //  'ATRIBUTO REQUERIDO
                    try
                    {
                        // Descuento is optional. Without it the value stays 0.
                        CFDIg.Descuento = Convert.ToDouble(NodeComprobante.Item(0).Attributes["Descuento"].Value.ToString());    //'ATRIBUTO OPCIONAL
                    }
                    catch { }
                    CFDIg.Moneda = NodeComprobante.Item(0).Attributes["Moneda"].Value.ToString();// 'ATRIBUTO REQUERIDO
                    CFDIg.Total = Convert.ToDouble(NodeComprobante.Item(0).Attributes["Total"].Value.ToString());// 'ATRIBUTO REQUERIDO
                    CFDIg.TipoDeComprobante = NodeComprobante.Item(0).Attributes["TipoDeComprobante"].Value.ToString();    //' ATRIBUTO REQUERIDO
                    try
                    {
                        CFDIg.MetodoPago = NodeComprobante.Item(0).Attributes["MetodoPago"].Value.ToString(); //'ATRIBUTO OPCIONAL;
                    }
                    catch { }
                    try
                    {
                        CFDIg.FormaPago = NodeComprobante.Item(0).Attributes["FormaPago"].Value.ToString();   //'ATRIBUTO OPCIONAL (FORMA DE PAGO)
                    }
                    catch { }
                    CFDIg.LugarExpedicion = NodeComprobante.Item(0).Attributes["LugarExpedicion"].Value.ToString(); // 'ATRIBUTO REQUERIDO
                    try
                    {
                        // TipoCambio is optional and stays 0 when absent, for example on invoices
                        // in MXN.
                        CFDIg.TipoCambio = Convert.ToDouble(NodeComprobante.Item(0).Attributes["TipoCambio"].Value.ToString());    // 'ATRIBUTO OPCIONAL
                    }
                    catch { }
                    Paso = "Get Element CfdiRelacionados 3.3";
                    // The whole related-CFDI block sits in one try. A file without
                    // cfdi:CfdiRelacionados leaves TipoRelacion and the UUIDs empty and is not
                    // treated as an error.
                    try
                    {
                        XmlNodeList NodoRelacionados = documentoXML.GetElementsByTagName("cfdi:CfdiRelacionados");
                        CFDIg.CfdiRelacionado_TipoRelacion = NodoRelacionados.Item(0).Attributes["TipoRelacion"].Value.ToString();
                        // Only the first three related UUIDs are kept, by position. Any fourth or
                        // later cfdi:CfdiRelacionado is read over but not stored.
                        for (int i = 0; i < NodoRelacionados.Item(0).ChildNodes.Count; i++)
                        {
                            Paso = "Get Element UUID relacionado i = " + i.ToString();
                            if (i == 0) CFDIg.CfdiRelacionado_UUID1 = NodoRelacionados.Item(0).ChildNodes.Item(i).Attributes["UUID"].Value.ToString();
                            if (i == 1) CFDIg.CfdiRelacionado_UUID2 = NodoRelacionados.Item(0).ChildNodes.Item(i).Attributes["UUID"].Value.ToString();
                            if (i == 2) CFDIg.CfdiRelacionado_UUID3 = NodoRelacionados.Item(0).ChildNodes.Item(i).Attributes["UUID"].Value.ToString();
                        }
                    }
                    catch { }

                    Paso = "Get Element EMISOR 3.3";
                    // Takes the first cfdi:Emisor anywhere in the document, which in a CFDI is the
                    // one directly under the root.
                    XmlNodeList ListaEmisores = documentoXML.GetElementsByTagName("cfdi:Emisor");
                    CFDIg.Emisor_RegimenFiscal = ListaEmisores.Item(0).Attributes["RegimenFiscal"].Value.ToString();  //  'ATRIBUTO REQUERIDO
                    CFDIg.Emisor_RFC = ListaEmisores.Item(0).Attributes["Rfc"].Value.ToString();  // ' ATRIBUTO REQUERIDO
                    // Nombre is optional for the issuer. The catch sets "" explicitly, which is
                    // the same as the default.
                    try
                    {
                        CFDIg.Emisor_Nombre = ListaEmisores.Item(0).Attributes["Nombre"].Value.ToString();// ' ATRIBUTO OPCIONAL
                    }
                    catch
                    {
                        CFDIg.Emisor_Nombre = "";
                    }
                    Paso = "Get Element RECEPTOR 3.3";
                    // Like the issuer lookup, this uses the first cfdi:Receptor element in
                    // document order. The payroll receiver uses the nomina12 prefix, so it does
                    // not match this name.
                    XmlNodeList ListaReceptores = documentoXML.GetElementsByTagName("cfdi:Receptor");
                    CFDIg.Receptor_RFC = ListaReceptores.Item(0).Attributes["Rfc"].Value.ToString();// 'ATRIBUTO REQUERIDO
                    try
                    {
                        CFDIg.Receptor_Nombre = ListaReceptores.Item(0).Attributes["Nombre"].Value.ToString();   // 'ATRIBUTO OPCIONAL
                    }
                    catch
                    {
                        CFDIg.Receptor_Nombre = "";
                    }
                    CFDIg.Receptor_UsoCFDI = ListaReceptores.Item(0).Attributes["UsoCFDI"].Value.ToString();// 'ATRIBUTO REQUERIDO
                    // ResidenciaFiscal and NumRegIdTrib appear only for foreign receivers. When
                    // they are absent, both fields stay "".
                    try
                    {
                        CFDIg.Receptor_ResidenciaFiscal = ListaReceptores.Item(0).Attributes["ResidenciaFiscal"].Value.ToString(); // 'ATRIBUTO OPCIONAL / REQUERIDO PARA EL RECEPTOR ES EXTRANJERO
                    }
                    catch { }
                    try
                    {
                        CFDIg.Receptor_NumRegIdTrib = ListaReceptores.Item(0).Attributes["NumRegIdTrib"].Value.ToString();   // 'ATRIBUTO OPCIONAL / REQUERIDO PARA EL RECEPTOR ES EXTRANJERO
                    }
                    catch { }
                    Paso = "Get Element CONCEPTOS 3.3";
                    // Each child of cfdi:Conceptos fills CFDId at the same index. CFDId must
                    // therefore have at least as many entries as there are concepts.
                    XmlNodeList NodoConceptos = documentoXML.GetElementsByTagName("cfdi:Conceptos");
                    for (int iConcepto = 0; iConcepto < NodoConceptos.Item(0).ChildNodes.Count; iConcepto++)
                    {
                        Paso = "Get Element CONCEPTOS 3.3 i = " + iConcepto.ToString();
                        // Importe, ValorUnitario, Descripcion, Cantidad, ClaveUnidad and
                        // ClaveProdServ are required here. If any one is missing, the read fails
                        // with the index of that concept in Paso.
                        CFDId[iConcepto].Importe = Convert.ToDouble(NodoConceptos.Item(0).ChildNodes.Item(iConcepto).Attributes["Importe"].Value.ToString());
                        CFDId[iConcepto].ValorUnitario = Convert.ToDouble(NodoConceptos.Item(0).ChildNodes.Item(iConcepto).Attributes["ValorUnitario"].Value.ToString());
                        CFDId[iConcepto].Descripcion = NodoConceptos.Item(0).ChildNodes.Item(iConcepto).Attributes["Descripcion"].Value.ToString();
                        try
                        {
                            CFDId[iConcepto].NoIdentificacion = NodoConceptos.Item(0).ChildNodes.Item(iConcepto).Attributes["NoIdentificacion"].Value.ToString();
                        }
                        catch { }
                        try
                        {
                            CFDId[iConcepto].Unidad = NodoConceptos.Item(0).ChildNodes.Item(iConcepto).Attributes["Unidad"].Value.ToString();
                        }
                        catch { }
                        CFDId[iConcepto].Cantidad = Convert.ToDouble(NodoConceptos.Item(0).ChildNodes.Item(iConcepto).Attributes["Cantidad"].Value.ToString());
                        CFDId[iConcepto].ClaveUnidad = NodoConceptos.Item(0).ChildNodes.Item(iConcepto).Attributes["ClaveUnidad"].Value.ToString();
                        CFDId[iConcepto].ClaveProdServ = NodoConceptos.Item(0).ChildNodes.Item(iConcepto).Attributes["ClaveProdServ"].Value.ToString();

                        Paso = "Get nHijosDelCpto 3.3 ";
                        // A concept's children can include other nodes besides taxes, so each
                        // child is checked by name below.
                        XmlNodeList NodosHijosDelConcepto = NodoConceptos.Item(0).ChildNodes.Item(iConcepto).ChildNodes;
                        for (int nHijosDelCpto = 0; nHijosDelCpto < NodosHijosDelConcepto.Count; nHijosDelCpto++)
                        {
                            // Contains() matches the prefixed name "cfdi:Impuestos" without having
                            // to spell out the prefix.
                            if (NodosHijosDelConcepto.Item(nHijosDelCpto).Name.Contains("Impuestos"))
                            {
                                for (int im = 0; im < NodosHijosDelConcepto.Item(nHijosDelCpto).ChildNodes.Count; im++)
                                {
                                    string NombreHijo = NodosHijosDelConcepto.Item(nHijosDelCpto).ChildNodes.Item(im).Name;
                                    // Transferred taxes and withheld taxes are separate child
                                    // nodes, each holding one entry per tax.
                                    if (NombreHijo.Contains("Traslados"))
                                    {
                                        XmlNodeList ListaImpuestoTraslados = NodosHijosDelConcepto.Item(nHijosDelCpto).ChildNodes.Item(im).ChildNodes;
                                        for (int t = 0; t < ListaImpuestoTraslados.Count; t++)
                                        {
                                            // Tax codes are compared as exact strings. Per the
                                            // field names, "002" goes to the IVA fields and "003"
                                            // to the IEPS fields; other codes are skipped. If the
                                            // same code appears twice in one concept, the later
                                            // entry overwrites the earlier one.
                                            if (ListaImpuestoTraslados.Item(t).Attributes["Impuesto"].Value.ToString() == "002")
                                            {
                                                Paso = "Get Nodos IVA. Trasladados 3.3 t = " + t.ToString();
                                                try//IVA
                                                {
                                                    // Importe and TasaOCuota can be absent on a
                                                    // transfer. In that case they fall back to 0 instead
                                                    // of failing the whole read.
                                                    CFDId[iConcepto].Impuestos_Trasladados_IVA_Importe = Convert.ToDouble(ListaImpuestoTraslados.Item(t).Attributes["Importe"].Value.ToString());
                                                }
                                                catch { CFDId[iConcepto].Impuestos_Trasladados_IVA_Importe = 0; }
                                                try
                                                {
                                                    CFDId[iConcepto].Impuestos_Trasladados_IVA_TasaOCuota = Convert.ToDouble(ListaImpuestoTraslados.Item(t).Attributes["TasaOCuota"].Value.ToString());
                                                }
                                                catch { CFDId[iConcepto].Impuestos_Trasladados_IVA_TasaOCuota = 0; }
                                                // TipoFactor, Impuesto and Base are read without a
                                                // local catch. Missing any of them ends the method
                                                // with the IVA step name and position.
                                                CFDId[iConcepto].Impuestos_Trasladados_IVA_TipoFactor = ListaImpuestoTraslados.Item(t).Attributes["TipoFactor"].Value.ToString();
                                                CFDId[iConcepto].Impuestos_Trasladados_IVA_Impuesto = ListaImpuestoTraslados.Item(t).Attributes["Impuesto"].Value.ToString();
                                                CFDId[iConcepto].Impuestos_Trasladados_IVA_Base = Convert.ToDouble(ListaImpuestoTraslados.Item(t).Attributes["Base"].Value.ToString());
                                            }
                                            // Kept as a separate if, not else-if, because a single
                                            // entry has only one Impuesto code. The order of the
                                            // two checks does not matter.
                                            if (ListaImpuestoTraslados.Item(t).Attributes["Impuesto"].Value.ToString() == "003")
                                            {
                                                Paso = "Get Nodos IEPS Trasladados 3.3 t = " + t.ToString();
                                                try//IEPS
                                                {
                                                    CFDId[iConcepto].Impuestos_Trasladados_IEPS_Importe = Convert.ToDouble(ListaImpuestoTraslados.Item(t).Attributes["Importe"].Value.ToString());
                                                }
                                                catch { CFDId[iConcepto].Impuestos_Trasladados_IEPS_Importe = 0; }
                                                try
                                                {
                                                    // The IEPS rate can be a rate or a fixed quota.
                                                    // Either one is stored in this double, and a missing
                                                    // value gives 0.
                                                    CFDId[iConcepto].Impuestos_Trasladados_IEPS_TasaOCuota = Convert.ToDouble(ListaImpuestoTraslados.Item(t).Attributes["TasaOCuota"].Value.ToString());
                                                }
                                                catch { CFDId[iConcepto].Impuestos_Trasladados_IEPS_TasaOCuota = 0; }
                                                CFDId[iConcepto].Impuestos_Trasladados_IEPS_TipoFactor = ListaImpuestoTraslados.Item(t).Attributes["TipoFactor"].Value.ToString();
                                                CFDId[iConcepto].Impuestos_Trasladados_IEPS_Impuesto = ListaImpuestoTraslados.Item(t).Attributes["Impuesto"].Value.ToString();
                                                CFDId[iConcepto].Impuestos_Trasladados_IEPS_Base = Convert.ToDouble(ListaImpuestoTraslados.Item(t).Attributes["Base"].Value.ToString());

                                            }
                                        }
                                    }
                                    // Withholdings use the same layout as transfers. Here "002"
                                    // goes to the withheld IVA fields and "001" to the withheld
                                    // ISR fields.
                                    if (NombreHijo.Contains("Retenciones"))
                                    {
                                        XmlNodeList ImpuestosRetenidos = NodosHijosDelConcepto.Item(nHijosDelCpto).ChildNodes.Item(im).ChildNodes;
                                        for (int r = 0; r < ImpuestosRetenidos.Count; r++)
                                        {
                                            // A repeated code within one concept keeps only the
                                            // last entry, the same as for transfers.
                                            if (ImpuestosRetenidos.Item(r).Attributes["Impuesto"].Value.ToString() == "002")
                                            {
                                                Paso = "Get Nodos Ret.IVA  3.3 t = " + r.ToString();
                                                try//IVA
                                                {
                                                    // A missing withheld Importe or TasaOCuota becomes
                                                    // 0. Base is still required.
                                                    CFDId[iConcepto].Impuestos_Retenidos_IVA_Importe = Convert.ToDouble(ImpuestosRetenidos.Item(r).Attributes["Importe"].Value.ToString());
                                                }
                                                catch { CFDId[iConcepto].Impuestos_Retenidos_IVA_Importe = 0; }
                                                try
                                                {
                                                    CFDId[iConcepto].Impuestos_Retenidos_IVA_TasaOCuota = Convert.ToDouble(ImpuestosRetenidos.Item(r).Attributes["TasaOCuota"].Value.ToString());
                                                }
                                                catch { CFDId[iConcepto].Impuestos_Retenidos_IVA_TasaOCuota = 0; }
                                                CFDId[iConcepto].Impuestos_Retenidos_IVA_TipoFactor = ImpuestosRetenidos.Item(r).Attributes["TipoFactor"].Value.ToString();
                                                CFDId[iConcepto].Impuestos_Retenidos_IVA_Impuesto = ImpuestosRetenidos.Item(r).Attributes["Impuesto"].Value.ToString();
                                                CFDId[iConcepto].Impuestos_Retenidos_IVA_Base = Convert.ToDouble(ImpuestosRetenidos.Item(r).Attributes["Base"].Value.ToString());
                                            }
                                            if (ImpuestosRetenidos.Item(r).Attributes["Impuesto"].Value.ToString() == "001")
                                            {
                                                Paso = "Get Nodos Ret.ISR  3.3 t = " + r.ToString();
                                                try//ISR
                                                {
                                                    CFDId[iConcepto].Impuestos_Retenidos_ISR_Importe = Convert.ToDouble(ImpuestosRetenidos.Item(r).Attributes["Importe"].Value.ToString());
                                                }
                                                catch { CFDId[iConcepto].Impuestos_Retenidos_ISR_Importe = 0; }
                                                try
                                                {
                                                    CFDId[iConcepto].Impuestos_Retenidos_ISR_TasaOCuota = Convert.ToDouble(ImpuestosRetenidos.Item(r).Attributes["TasaOCuota"].Value.ToString());
                                                }
                                                catch { CFDId[iConcepto].Impuestos_Retenidos_ISR_TasaOCuota = 0; }
                                                CFDId[iConcepto].Impuestos_Retenidos_ISR_TipoFactor = ImpuestosRetenidos.Item(r).Attributes["TipoFactor"].Value.ToString();
                                                CFDId[iConcepto].Impuestos_Retenidos_ISR_Impuesto = ImpuestosRetenidos.Item(r).Attributes["Impuesto"].Value.ToString();
                                                CFDId[iConcepto].Impuestos_Retenidos_ISR_Base = Convert.ToDouble(ImpuestosRetenidos.Item(r).Attributes["Base"].Value.ToString());
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                    Paso = "Get Nodos IMPUESTOS  3.3 ";
                    // Only direct children of the root are scanned. That way the concept-level
                    // cfdi:Impuestos nodes, which also carry this name, are never taken for the
                    // document totals.
                    for (int i = 0; i < documentoXML.DocumentElement.ChildNodes.Count; i++)
                    {
                        // ToUpper() makes the name match independent of case. The "cfdi:" prefix
                        // is still required.
                        if (documentoXML.DocumentElement.ChildNodes.Item(i).Name.ToUpper() == "CFDI:IMPUESTOS")
                        {
                            Paso = "Get Nodos IMPUESTOS  3.3 encontrado";
                            XmlNode ImpuestosCFDI = documentoXML.DocumentElement.ChildNodes.Item(i);
                            // Both totals are optional. A document with only transfers or only
                            // withholdings keeps 0 for the other one.
                            try
                            {
                                CFDIg.Impuestos_TotalTrasladaos = Convert.ToDouble(ImpuestosCFDI.Attributes["TotalImpuestosTrasladados"].Value.ToString());
                            }
                            catch { }
                            try
                            {
                                CFDIg.Impuestos_TotalRetenidos = Convert.ToDouble(ImpuestosCFDI.Attributes["TotalImpuestosRetenidos"].Value.ToString());
                            }
                            catch { }
                            for (int imp = 0; imp < ImpuestosCFDI.ChildNodes.Count; imp++)
                            {
                                if (ImpuestosCFDI.ChildNodes.Item(imp).Name.Contains("Traslados"))
                                {
                                    Paso = "Get Nodos TRASLADOS IMPUESTOS  3.3 encontrado";
                                    XmlNode ImpuestosTraslados = ImpuestosCFDI.ChildNodes.Item(imp);
                                    // Each transfer entry fills Impuestos_Traslados at its own
                                    // position, so the array must be at least as long as the entry
                                    // count.
                                    for (int imp2 = 0; imp2 < ImpuestosTraslados.ChildNodes.Count; imp2++)
                                    {
                                        Paso = "Get Nodo Impuesto TRASLADOS 3.3 t = " +imp2.ToString();
                                        try
                                        {
                                            // Importe and TasaOCuota fall back to 0 when absent.
                                            // TipoFactor and Impuesto below are required.
                                            Impuestos_Traslados[imp2].Importe = Convert.ToDouble(ImpuestosTraslados.ChildNodes.Item(imp2).Attributes["Importe"].Value.ToString());
                                        }
                                        catch { Impuestos_Traslados[imp2].Importe = 0; }
                                        try
                                        {
                                            Impuestos_Traslados[imp2].TasaOCuota = Convert.ToDouble(ImpuestosTraslados.ChildNodes.Item(imp2).Attributes["TasaOCuota"].Value.ToString());
                                        }
                                        catch { Impuestos_Traslados[imp2].TasaOCuota = 0; }
                                        Impuestos_Traslados[imp2].TipoFactor = ImpuestosTraslados.ChildNodes.Item(imp2).Attributes["TipoFactor"].Value.ToString();
                                        Impuestos_Traslados[imp2].Impuesto = ImpuestosTraslados.ChildNodes.Item(imp2).Attributes["Impuesto"].Value.ToString();
                                    }
                                }
                                if (ImpuestosCFDI.ChildNodes.Item(imp).Name.Contains("Retenciones"))
                                {
                                    Paso = "Get Nodos RETENCIONS IMPUESTOS  3.3 encontrado";
                                    XmlNode ImpuestosRetenciones = ImpuestosCFDI.ChildNodes.Item(imp);
                                    // Withholding entries fill Impuestos_Retenciones by position
                                    // in the same way.
                                    for (int imp2 = 0; imp2 < ImpuestosRetenciones.ChildNodes.Count; imp2++)
                                    {
                                        Paso = "Get Nodo Impuesto Retenciones 3.3 t = " + imp2.ToString();
                                        // Here Importe is required. A withholding entry without it
                                        // ends the read with this step's name and position.
                                        Impuestos_Retenciones[imp2].Importe = Convert.ToDouble(ImpuestosRetenciones.ChildNodes.Item(imp2).Attributes["Importe"].Value.ToString());
                                        Impuestos_Retenciones[imp2].Impuesto = ImpuestosRetenciones.ChildNodes.Item(imp2).Attributes["Impuesto"].Value.ToString();
                                    }
                                }
                            }
                        }
                    }
                    Paso = "Get Nodo TIMBRE 3.3 ";
                    // The stamp element is required in both versions. An unstamped file fails at
                    // "Get Nodo TIMBRE" even though the header has already been filled.
                    XmlNodeList nodeTimbrado = documentoXML.GetElementsByTagName("tfd:TimbreFiscalDigital");
                    CFDIg.DatosTimbrado_versiont = nodeTimbrado.Item(0).Attributes["Version"].Value.ToString();
                    CFDIg.DatosTimbrado_selloSAT = nodeTimbrado.Item(0).Attributes["SelloSAT"].Value.ToString();
                    CFDIg.DatosTimbrado_noCertificadoSAT = nodeTimbrado.Item(0).Attributes["NoCertificadoSAT"].Value.ToString();
                    // SelloCFD only goes into a local variable, yet it is still read without a
                    // catch. A stamp missing it ends the read at this step.
                    string SelloCFD = nodeTimbrado.Item(0).Attributes["SelloCFD"].Value.ToString();
                    CFDIg.DatosTimbrado_RFCPAC = nodeTimbrado.Item(0).Attributes["RfcProvCertif"].Value.ToString();
                    CFDIg.DatosTimbrado_FechaTimbrado = nodeTimbrado.Item(0).Attributes["FechaTimbrado"].Value.ToString();
                    CFDIg.DatosTimbrado_UUID = nodeTimbrado.Item(0).Attributes["UUID"].Value.ToString();
                }
                if (VersionCFDI == "3.2")
                {
                    Paso = "Get Comprobante 3.2 ";
                    // The version 3.2 attribute names use camelCase. Each read below uses the 3.2
                    // spelling and leaves the 3.3 spelling alone.
                    CFDIg.Version = NodeComprobante.Item(0).Attributes["version"].Value.ToString(); //'ATRIBUTO REQUERIDO
                    try
                    {
                        CFDIg.Serie = NodeComprobante.Item(0).Attributes["serie"].Value.ToString();   //'ATRIBUTO OPCIONAL 
                    }
                    catch { }
                    try
                    {
                        CFDIg.Folio = NodeComprobante.Item(0).Attributes["folio"].Value.ToString();   //'ATRIBUTO OPCIONAL 
                    }
                    catch { }
                    CFDIg.Fecha = NodeComprobante.Item(0).Attributes["fecha"].Value.ToString();   //'ATRIBUTO REQUERIDO
                    CFDIg.Sello = NodeComprobante.Item(0).Attributes["sello"].Value.ToString();   //'ATRIBUTO REQUERIDO
                    try
                    {
                        // This reads the 3.3-style name "FormaPago", which a 3.2 file usually
                        // lacks. The empty catch keeps the default, and "formaDePago" below is the
                        // value that really applies.
                        CFDIg.FormaPago = NodeComprobante.Item(0).Attributes["FormaPago"].Value.ToString();//'ATRIBUTO OPCIONAL (CUENTA DE PAGO)
                    }
                    catch { }
                    CFDIg.NoCertificado = NodeComprobante.Item(0).Attributes["noCertificado"].Value.ToString();   //' ATRIBUTO REQUERIDO
                    CFDIg.Certificado = NodeComprobante.Item(0).Attributes["certificado"].Value.ToString(); // ' ATRIBUTO REQUERIDO
                    try
                    {
                        CFDIg.CondicionesDePago = NodeComprobante.Item(0).Attributes["condicionesDePago"].Value.ToString();    //'ATRIBUTO OPCIONAL 
                    }
                    catch { }
                    CFDIg.Subtotal = Convert.ToDouble(NodeComprobante.Item(0).Attributes["subTotal"].Value.ToString());   //  'ATRIBUTO REQUERIDO
                    try
                    {
                        CFDIg.Descuento = Convert.ToDouble(NodeComprobante.Item(0).Attributes["descuento"].Value.ToString());    //'ATRIBUTO OPCIONAL
                    }
                    catch { }
                    // motivoDescuento exists only in 3.2. It goes into the commercial data block
                    // because the 3.3 header has no such field.
                    try
                    {
                        CFDIg.DatosComerciales_MotivoDescuento = NodeComprobante.Item(0).Attributes["motivoDescuento"].Value.ToString();   // 'ATRIBUTO OPCIONAL
                    }
                    catch { }
                    // Version 3.2 files can omit Moneda. In that case MXN is assumed, so the
                    // currency is never empty for these files.
                    try
                    {
                        CFDIg.Moneda = NodeComprobante.Item(0).Attributes["Moneda"].Value.ToString();// 'ATRIBUTO REQUERIDO
                    }
                    catch
                    {
                        CFDIg.Moneda = "MXN";
                    }
                    // Total and tipoDeComprobante are required. Either one missing fails the read
                    // at "Get Comprobante 3.2".
                    CFDIg.Total = Convert.ToDouble(NodeComprobante.Item(0).Attributes["total"].Value.ToString());// 'ATRIBUTO REQUERIDO
                    CFDIg.TipoDeComprobante = NodeComprobante.Item(0).Attributes["tipoDeComprobante"].Value.ToString();    //' ATRIBUTO REQUERIDO
                    try
                    {
                        // In 3.2, metodoDePago and formaDePago are the counterparts of the 3.3
                        // MetodoPago and FormaPago. They fill the same fields, so reports can use
                        // either version the same way.
                        CFDIg.MetodoPago = NodeComprobante.Item(0).Attributes["metodoDePago"].Value.ToString(); //'ATRIBUTO OPCIONAL;
                    }
                    catch { }
                    try
                    {
                        CFDIg.FormaPago = NodeComprobante.Item(0).Attributes["formaDePago"].Value.ToString();   //'ATRIBUTO OPCIONAL (FORMA DE PAGO)
                    }
                    catch { }
                    // NumCtaPago exists only in 3.2 and is kept among the commercial fields.
                    try
                    {
                        CFDIg.DatosComerciales_NumCtaPago = NodeComprobante.Item(0).Attributes["NumCtaPago"].Value.ToString(); //' VARIABLE INTERNA PARA EL USO DE OPERACIONES COMERCIALES 
                    }
                    catch { }
                    CFDIg.LugarExpedicion = NodeComprobante.Item(0).Attributes["LugarExpedicion"].Value.ToString(); // 'ATRIBUTO REQUERIDO
                    try
                    {
                        CFDIg.TipoCambio = Convert.ToDouble(NodeComprobante.Item(0).Attributes["TipoCambio"].Value.ToString());    // 'ATRIBUTO OPCIONAL
                    }
                    catch { }
                    //' VARIABLES INTERNAS PARA EL USO DE OPERACIONES COMERCIALES 
                    try
                    {
                        CFDIg.DatosComerciales_FolioFiscalOrig = NodeComprobante.Item(0).Attributes["FolioFiscalOrig"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        CFDIg.DatosComerciales_SerieFolioFiscalOrig = NodeComprobante.Item(0).Attributes["SerieFolioFiscalOrig"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        CFDIg.DatosComerciales_FechaFolioFiscalOrig = NodeComprobante.Item(0).Attributes["FechaFolioFiscalOrig"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        CFDIg.DatosComerciales_MontoFolioFiscalOrig = Convert.ToDouble(NodeComprobante.Item(0).Attributes["MontoFolioFiscalOrig"].Value.ToString());
                    }
                    catch { }

                    Paso = "Get Nodo Emisor 3.2 ";
                    XmlNodeList ListaEmisores32 = documentoXML.GetElementsByTagName("cfdi:Emisor");
                    // In 3.2 the issuer RFC attribute is lowercase "rfc". The 3.3 branch reads
                    // "Rfc".
                    CFDIg.Emisor_RFC = ListaEmisores32.Item(0).Attributes["rfc"].Value.ToString();  // ' ATRIBUTO REQUERIDO
                    try
                    {
                        CFDIg.Emisor_Nombre = ListaEmisores32.Item(0).Attributes["nombre"].Value.ToString();// ' ATRIBUTO OPCIONAL
                    }
                    catch
                    {
                        CFDIg.Emisor_Nombre = "";
                    }
                    Paso = "Get Nodo Regimen Fisca 3.2 ";
                    // In 3.2 the issuer regime is a cfdi:RegimenFiscal child element with a
                    // Regimen attribute, not an attribute of cfdi:Emisor. The element is required
                    // here.
                    XmlNodeList ListaRegimenFiscal = documentoXML.GetElementsByTagName("cfdi:RegimenFiscal");
                    CFDIg.Emisor_RegimenFiscal = ListaRegimenFiscal.Item(0).Attributes["Regimen"].Value.ToString();  //  'ATRIBUTO REQUERIDO
                    Paso = "Get Nodo Receptor 3.2 ";
                    XmlNodeList ListaReceptores32 = documentoXML.GetElementsByTagName("cfdi:Receptor");
                    // Version 3.2 has no UsoCFDI, ResidenciaFiscal or NumRegIdTrib, so those
                    // fields stay "".
                    CFDIg.Receptor_RFC = ListaReceptores32.Item(0).Attributes["rfc"].Value.ToString();// 'ATRIBUTO REQUERIDO
                    try
                    {
                        CFDIg.Receptor_Nombre = ListaReceptores32.Item(0).Attributes["nombre"].Value.ToString();   // 'ATRIBUTO OPCIONAL
                    }
                    catch
                    {
                        CFDIg.Receptor_Nombre = "";
                    }
                    Paso = "Get Nodo Concepto 3.2 ";
                    XmlNodeList NodoConceptos32 = documentoXML.GetElementsByTagName("cfdi:Conceptos");
                    // As in 3.3, each concept fills CFDId at its own position. Version 3.2
                    // concepts have no ClaveUnidad or ClaveProdServ, so those stay "".
                    for (int iConcepto = 0; iConcepto < NodoConceptos32.Item(0).ChildNodes.Count; iConcepto++)
                    {
                        Paso = "Get Nodo Concepto 3.2 i = " + iConcepto.ToString();
                        CFDId[iConcepto].Importe = Convert.ToDouble(NodoConceptos32.Item(0).ChildNodes.Item(iConcepto).Attributes["importe"].Value.ToString());
                        CFDId[iConcepto].ValorUnitario = Convert.ToDouble(NodoConceptos32.Item(0).ChildNodes.Item(iConcepto).Attributes["valorUnitario"].Value.ToString());
                        CFDId[iConcepto].Descripcion = NodoConceptos32.Item(0).ChildNodes.Item(iConcepto).Attributes["descripcion"].Value.ToString();
                        try
                        {
                            CFDId[iConcepto].NoIdentificacion = NodoConceptos32.Item(0).ChildNodes.Item(iConcepto).Attributes["noIdentificacion"].Value.ToString();
                        }
                        catch { }
                        try
                        {
                            CFDId[iConcepto].Unidad = NodoConceptos32.Item(0).ChildNodes.Item(iConcepto).Attributes["unidad"].Value.ToString();
                        }
                        catch { }
                        CFDId[iConcepto].Cantidad = Convert.ToDouble(NodoConceptos32.Item(0).ChildNodes.Item(iConcepto).Attributes["cantidad"].Value.ToString());
                        Paso = "Get Nodo Concepto Children 3.2 i = " + iConcepto.ToString();
                        XmlNodeList HijosDelConcepto32 = NodoConceptos32.Item(0).ChildNodes.Item(iConcepto).ChildNodes;
                        // A 3.2 concept's children are checked only for customs information.
                        // Per-concept taxes do not exist in 3.2, so the concept tax fields stay at
                        // 0.
                        for (int iHijos = 0; iHijos < HijosDelConcepto32.Count; iHijos++)
                        {
                            // Contains() matches the prefixed name "cfdi:InformacionAduanera".
                            if (HijosDelConcepto32.Item(iHijos).Name.Contains("InformacionAduanera"))
                            {
                                Paso = "Get Nodo Info Aduanera 3.2 h = " + iHijos.ToString();
                                // Builds "numero|aduana|fecha|" with a trailing pipe. For example,
                                // numero A, aduana B and fecha C give "A|B|C|". If a concept has
                                // several customs nodes, only the last one is kept.
                                CFDId[iConcepto].InfoAduana_NumeroPedimento_0 = HijosDelConcepto32.Item(iHijos).Attributes["numero"].Value.ToString() + "|" +
                                                                                HijosDelConcepto32.Item(iHijos).Attributes["aduana"].Value.ToString() + "|" +
                                                                                HijosDelConcepto32.Item(iHijos).Attributes["fecha"].Value.ToString() + "|";
                            }
                        }
                    }
                    // Like in 3.3, only direct children of the root are scanned for the
                    // document-level cfdi:Impuestos node.
                    for (int i = 0; i < documentoXML.DocumentElement.ChildNodes.Count; i++)
                    {
                        if (documentoXML.DocumentElement.ChildNodes.Item(i).Name.ToUpper() == "CFDI:IMPUESTOS")
                        {
                            Paso = "Get Nodo Impuestos 3.2 ";
                            XmlNode ImpuestosCFDI = documentoXML.DocumentElement.ChildNodes.Item(i);
                            try
                            {
                                // The 3.2 totals use lowercase first letters and are optional.
                                CFDIg.Impuestos_TotalTrasladaos = Convert.ToDouble(ImpuestosCFDI.Attributes["totalImpuestosTrasladados"].Value.ToString());
                            }
                            catch { }
                            try
                            {
                                CFDIg.Impuestos_TotalRetenidos = Convert.ToDouble(ImpuestosCFDI.Attributes["totalImpuestosRetenidos"].Value.ToString());
                            }
                            catch { }
                            for (int imp = 0; imp < ImpuestosCFDI.ChildNodes.Count; imp++)
                            {
                                if (ImpuestosCFDI.ChildNodes.Item(imp).Name.Contains("Traslados"))
                                {
                                    XmlNode ImpuestosTraslados = ImpuestosCFDI.ChildNodes.Item(imp);
                                    // In 3.2 the transfer entries use "importe", "tasa" and
                                    // "impuesto", and all three are required. The rate goes into
                                    // TasaOCuota, and TipoFactor stays "" because 3.2 has no
                                    // factor type.
                                    for (int imp2 = 0; imp2 < ImpuestosTraslados.ChildNodes.Count; imp2++)
                                    {
                                        Paso = "Get Impuesto Trasladado 3.2 t = " + imp2.ToString();
                                        Impuestos_Traslados[imp2].Importe = Convert.ToDouble(ImpuestosTraslados.ChildNodes.Item(imp2).Attributes["importe"].Value.ToString());
                                        Impuestos_Traslados[imp2].TasaOCuota = Convert.ToDouble(ImpuestosTraslados.ChildNodes.Item(imp2).Attributes["tasa"].Value.ToString());
                                        Impuestos_Traslados[imp2].Impuesto = ImpuestosTraslados.ChildNodes.Item(imp2).Attributes["impuesto"].Value.ToString();
                                    }
                                }
                                if (ImpuestosCFDI.ChildNodes.Item(imp).Name.Contains("Retenciones"))
                                {
                                    XmlNode ImpuestosRetenciones = ImpuestosCFDI.ChildNodes.Item(imp);
                                    // Version 3.2 withholding entries use lowercase "importe" and
                                    // "impuesto", and both are required.
                                    for (int imp2 = 0; imp2 < ImpuestosRetenciones.ChildNodes.Count; imp2++)
                                    {
                                        Paso = "Get Impuesto Retencion 3.2 t = " + imp2.ToString();
                                        Impuestos_Retenciones[imp2].Importe = Convert.ToDouble(ImpuestosRetenciones.ChildNodes.Item(imp2).Attributes["importe"].Value.ToString());
                                        Impuestos_Retenciones[imp2].Impuesto = ImpuestosRetenciones.ChildNodes.Item(imp2).Attributes["impuesto"].Value.ToString();
                                    }
                                }
                            }
                        }
                    }
                    Paso = "Get nodo TIMBRE 3.2 ";
                    // The 3.2 stamp uses lowercase "version", "selloSAT", "noCertificadoSAT" and
                    // "selloCFD", but "FechaTimbrado" and "UUID" stay capitalized.
                    XmlNodeList nodeTimbrado = documentoXML.GetElementsByTagName("tfd:TimbreFiscalDigital");
                    CFDIg.DatosTimbrado_versiont = nodeTimbrado.Item(0).Attributes["version"].Value.ToString();
                    CFDIg.DatosTimbrado_selloSAT = nodeTimbrado.Item(0).Attributes["selloSAT"].Value.ToString();
                    CFDIg.DatosTimbrado_noCertificadoSAT = nodeTimbrado.Item(0).Attributes["noCertificadoSAT"].Value.ToString();
                    // Read only into a local variable. Its absence still ends the read at this
                    // step.
                    string SelloCFD = nodeTimbrado.Item(0).Attributes["selloCFD"].Value.ToString();
                    // A 3.2 stamp carries no provider RFC, so DatosTimbrado_RFCPAC stays "".
                    CFDIg.DatosTimbrado_FechaTimbrado = nodeTimbrado.Item(0).Attributes["FechaTimbrado"].Value.ToString();
                    CFDIg.DatosTimbrado_UUID = nodeTimbrado.Item(0).Attributes["UUID"].Value.ToString();
                }
                //' NODOS PARA COMPLEMENTO DE NOMINA
                Paso = "Get Version de Nomina ";
                // The payroll complement is looked up by the "nomina12:" prefix regardless of the
                // CFDI version. If it is absent, the whole 1.2 block is skipped.
                XmlNodeList ListaNomina = documentoXML.GetElementsByTagName("nomina12:Nomina");
                if (ListaNomina.Count > 0)
                {
                    Paso = "Get Nomina 1.2 Atributos";
                    // Version, TipoNomina, NumDiasPagados and the three dates are required once
                    // the element exists. TotalDeducciones and TotalPercepciones are optional and
                    // stay 0 when absent.
                    Nomina.Version = ListaNomina.Item(0).Attributes["Version"].Value.ToString();
                    Nomina.TipoNomina = ListaNomina.Item(0).Attributes["TipoNomina"].Value.ToString();
                    try
                    {
                        Nomina.TotalDeducciones = Convert.ToDouble(ListaNomina.Item(0).Attributes["TotalDeducciones"].Value.ToString());
                    }
                    catch { }
                    try
                    {
                        Nomina.TotalPercepciones = Convert.ToDouble(ListaNomina.Item(0).Attributes["TotalPercepciones"].Value.ToString());
                    }
                    catch { }
                    Nomina.NumDiasPagados = Convert.ToDouble(ListaNomina.Item(0).Attributes["NumDiasPagados"].Value.ToString());
                    Nomina.FechaFinalPago = ListaNomina.Item(0).Attributes["FechaFinalPago"].Value.ToString();
                    Nomina.FechaInicialPago = ListaNomina.Item(0).Attributes["FechaInicialPago"].Value.ToString();
                    Nomina.FechaPago = ListaNomina.Item(0).Attributes["FechaPago"].Value.ToString();
                    //' NODO PATRON 
                    XmlNodeList ListaNominaPatron = documentoXML.GetElementsByTagName("nomina12:Emisor");
                    try
                    {
                        Nomina.Emisor_RegistroPatronal = ListaNominaPatron.Item(0).Attributes["RegistroPatronal"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        Nomina.Emisor_CURP = ListaNominaPatron.Item(0).Attributes["Curp"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        Nomina.Emisor_RfcPatronOrigen = ListaNominaPatron.Item(0).Attributes["RfcPatronOrigen"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        Nomina.Emisor_RegimenFiscal = ListaNominaPatron.Item(0).Attributes["RegimenFiscal"].Value.ToString();
                    }
                    catch { }
                    //' NODO RECEPTOR 
                    Paso = "Get Nomina 1.2 Receptor ";
                    // Every payroll receiver attribute is read with its own catch, so any subset
                    // may be missing without failing the read.
                    XmlNodeList ListaNominaEmpleado = documentoXML.GetElementsByTagName("nomina12:Receptor");
                    try
                    {
                        Nomina.Receptor_ClaveEntFed = ListaNominaEmpleado.Item(0).Attributes["ClaveEntFed"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        Nomina.Receptor_PeriodicidadPago = ListaNominaEmpleado.Item(0).Attributes["PeriodicidadPago"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        Nomina.Receptor_Puesto = ListaNominaEmpleado.Item(0).Attributes["Puesto"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        Nomina.Receptor_Departamento = ListaNominaEmpleado.Item(0).Attributes["Departamento"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        Nomina.Receptor_NumEmpleado = ListaNominaEmpleado.Item(0).Attributes["NumEmpleado"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        Nomina.Receptor_TipoRegimen = ListaNominaEmpleado.Item(0).Attributes["TipoRegimen"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        Nomina.Receptor_TipoContrato = ListaNominaEmpleado.Item(0).Attributes["TipoContrato"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        Nomina.Receptor_SalarioDiarioIntegrado = Convert.ToDouble(ListaNominaEmpleado.Item(0).Attributes["SalarioDiarioIntegrado"].Value.ToString());
                    }
                    catch { }
                    try
                    {
                        Nomina.Receptor_SalarioBaseCotApor = Convert.ToDouble(ListaNominaEmpleado.Item(0).Attributes["SalarioBaseCotApor"].Value.ToString());
                    }
                    catch { }
                    try
                    {
                        Nomina.Receptor_RiesgoPuesto = ListaNominaEmpleado.Item(0).Attributes["RiesgoPuesto"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        Nomina.Receptor_TipoJornada = ListaNominaEmpleado.Item(0).Attributes["TipoJornada"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        // The 1.2 attribute name is spelled with the diaeresis, "Antigüedad". The
                        // 1.1 block reads "Antiguedad" without it.
                        Nomina.Receptor_Antiguedad = ListaNominaEmpleado.Item(0).Attributes["Antigüedad"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        Nomina.Receptor_FechaInicioRelLaboral = ListaNominaEmpleado.Item(0).Attributes["FechaInicioRelLaboral"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        Nomina.Receptor_NumSeguridadSocial = ListaNominaEmpleado.Item(0).Attributes["NumSeguridadSocial"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        Nomina.Receptor_CURP = ListaNominaEmpleado.Item(0).Attributes["Curp"].Value.ToString();
                    }
                    catch { }
                    Paso = "Get Nomina 1.2 Percepciones ";
                    XmlNodeList ListaPercepciones = documentoXML.GetElementsByTagName("nomina12:Percepciones");
                    // Perceptions are optional as a whole. When the element exists, each child
                    // must still carry all five attributes read in the loop.
                    if (ListaPercepciones.Count > 0)
                    {
                        try
                        {
                            Nomina.Percepciones_TotalExento = Convert.ToDouble(ListaPercepciones.Item(0).Attributes["TotalExento"].Value.ToString());
                        }
                        catch { }
                        try
                        {
                            Nomina.Percepciones_TotalGravado = Convert.ToDouble(ListaPercepciones.Item(0).Attributes["TotalGravado"].Value.ToString());
                        }
                        catch { }
                        try
                        {
                            Nomina.Percepciones_TotalSueldos = Convert.ToDouble(ListaPercepciones.Item(0).Attributes["TotalSueldos"].Value.ToString());
                        }
                        catch { }
                        try
                        {
                            Nomina.Percepciones_TotalSeparacionIndemnizacion = Convert.ToDouble(ListaPercepciones.Item(0).Attributes["TotalSeparacionIndemnizacion"].Value.ToString());
                        }
                        catch { }
                        try
                        {
                            Nomina.Percepciones_TotalJubilacionPensionRetiro = Convert.ToDouble(ListaPercepciones.Item(0).Attributes["TotalJubilacionPensionRetiro"].Value.ToString());
                        }
                        catch { }
                        // Each perception fills Nomina_Percepciones at its own position, so the
                        // array must hold at least as many entries as there are perceptions.
                        for (int prc = 0; prc < ListaPercepciones.Item(0).ChildNodes.Count; prc++)
                        {
                            Paso = "Get Nomina 1.2 Percepciones i = " + prc.ToString();
                            Nomina_Percepciones[prc].TipoPercepcion = ListaPercepciones.Item(0).ChildNodes.Item(prc).Attributes["TipoPercepcion"].Value.ToString();
                            Nomina_Percepciones[prc].Clave = ListaPercepciones.Item(0).ChildNodes.Item(prc).Attributes["Clave"].Value.ToString();
                            Nomina_Percepciones[prc].Concepto = ListaPercepciones.Item(0).ChildNodes.Item(prc).Attributes["Concepto"].Value.ToString();
                            Nomina_Percepciones[prc].ImporteExento = Convert.ToDouble(ListaPercepciones.Item(0).ChildNodes.Item(prc).Attributes["ImporteExento"].Value.ToString());
                            Nomina_Percepciones[prc].ImporteGravado = Convert.ToDouble(ListaPercepciones.Item(0).ChildNodes.Item(prc).Attributes["ImporteGravado"].Value.ToString());
                        }
                    }
                    Paso = "Get Nomina 1.2 Deducciones ";
                    XmlNodeList ListaDeducciones = documentoXML.GetElementsByTagName("nomina12:Deducciones");
                    // Deductions are optional. Both totals fall back to 0 explicitly when absent.
                    if (ListaDeducciones.Count > 0)
                    {
                        try
                        {
                            Nomina.Deducciones_TotalImpuestosRetenidos = Convert.ToDouble(ListaDeducciones.Item(0).Attributes["TotalImpuestosRetenidos"].Value.ToString());
                        }
                        catch
                        {
                            Nomina.Deducciones_TotalImpuestosRetenidos = 0;
                        }
                        try
                        {
                            Nomina.Deducciones_TotalOtrasDeducciones = Convert.ToDouble(ListaDeducciones.Item(0).Attributes["TotalOtrasDeducciones"].Value.ToString());
                        }
                        catch
                        {
                            Nomina.Deducciones_TotalOtrasDeducciones = 0;
                        }
                        // Each deduction fills Nomina_Deducciones at its own position, and all
                        // four attributes are required.
                        for (int i = 0; i < ListaDeducciones.Item(0).ChildNodes.Count; i++)
                        {
                            Paso = "Get Nomina 1.2 Deducciones i = " + i.ToString();
                            Nomina_Deducciones[i].TipoDeduccion = ListaDeducciones.Item(0).ChildNodes.Item(i).Attributes["TipoDeduccion"].Value.ToString();
                            Nomina_Deducciones[i].Clave = ListaDeducciones.Item(0).ChildNodes.Item(i).Attributes["Clave"].Value.ToString();
                            Nomina_Deducciones[i].Concepto = ListaDeducciones.Item(0).ChildNodes.Item(i).Attributes["Concepto"].Value.ToString();
                            Nomina_Deducciones[i].Importe = Convert.ToDouble(ListaDeducciones.Item(0).ChildNodes.Item(i).Attributes["Importe"].Value.ToString());
                        }
                    }
                    Paso = "Get Nomina 1.2 Otros Pagos ";
                    XmlNodeList ListaOtrosPagos = documentoXML.GetElementsByTagName("nomina12:OtrosPagos");
                    if (ListaOtrosPagos.Count > 0)
                    {
                        // Paso is set before every read in this loop, so an error names both the
                        // payment's position and the exact attribute step.
                        int otr = 0;
                        for (otr = 0; otr < ListaOtrosPagos.Item(0).ChildNodes.Count; otr++)
                        {
                            Paso = "Get Nomina 1.2 Otros Pagos (nomina12:OtrosPagos) i = " + otr.ToString();
                            Nomina_OtrosPagos[otr].TipoOtroPago = ListaOtrosPagos.Item(0).ChildNodes.Item(otr).Attributes["TipoOtroPago"].Value.ToString();
                            Paso = "Get Nomina 1.2 Otros Pagos  1";
                            Nomina_OtrosPagos[otr].Clave = ListaOtrosPagos.Item(0).ChildNodes.Item(otr).Attributes["Clave"].Value.ToString();
                            Paso = "Get Nomina 1.2 Otros Pagos  2";
                            Nomina_OtrosPagos[otr].Concepto = ListaOtrosPagos.Item(0).ChildNodes.Item(otr).Attributes["Concepto"].Value.ToString();
                            Paso = "Get Nomina 1.2 Otros Pagos  3";
                            Nomina_OtrosPagos[otr].Importe = Convert.ToDouble(ListaOtrosPagos.Item(0).ChildNodes.Item(otr).Attributes["Importe"].Value.ToString());
                            Paso = "Get Nomina 1.2 Otros Pagos  4";
                            // Each known TipoOtroPago code also fills its own summary field on
                            // Nomina. If a code appears more than once, only the last amount is
                            // kept in that field. Codes other than these five appear only in the
                            // array.
                            if (Nomina_OtrosPagos[otr].TipoOtroPago == "001")       // 'ReintegroISREmpleoAjusteAnual
                                Nomina.OtrosPagos_ReintegroISR = Nomina_OtrosPagos[otr].Importe;
                            Paso = "Get Nomina 1.2 Otros Pagos  5";
                            if (Nomina_OtrosPagos[otr].TipoOtroPago == "002")       // 'SubsidioAlEmpleo
                                Nomina.OtrosPagos_SubsidioEmpleo = Nomina_OtrosPagos[otr].Importe;
                            Paso = "Get Nomina 1.2 Otros Pagos  6";
                            if (Nomina_OtrosPagos[otr].TipoOtroPago == "003")       // 'Viáticos
                                Nomina.OtrosPagos_Viaticos = Nomina_OtrosPagos[otr].Importe;
                            Paso = "Get Nomina 1.2 Otros Pagos  7";
                            if (Nomina_OtrosPagos[otr].TipoOtroPago == "004")       // 'SaldoAFavor
                                Nomina.OtrosPagos_SaladoAFavor = Nomina_OtrosPagos[otr].Importe;
                            Paso = "Get Nomina 1.2 Otros Pagos  8";
                            if (Nomina_OtrosPagos[otr].TipoOtroPago == "999")       // 'OtrosConceptos
                                Nomina.OtrosPagos_Otros = Nomina_OtrosPagos[otr].Importe;
                            Paso = "Get Nomina 1.2 Otros Pagos  9";
                        }
                    }
                    //' NOMINA 1.2 -------------------------
                }
                //' NODOS PARA COMPLEMENTO DE NOMINA
                Paso = "Get Nomina 1.1  ";
                // Payroll 1.1 is checked on its own after 1.2. If a file carries both, the 1.1
                // values overwrite whatever fields 1.2 set.
                ListaNomina = documentoXML.GetElementsByTagName("nomina:Nomina");
                if (ListaNomina.Count > 0)
                {
                    Paso = "Get Nomina 1.1 Atributos ";
                    // Version 1.1 has no TipoNomina. Receiver data and RegistroPatronal are
                    // attributes of the nomina:Nomina element itself, not of separate child
                    // elements.
                    Nomina.Version = ListaNomina.Item(0).Attributes["Version"].Value.ToString();
                    try
                    {
                        Nomina.TotalDeducciones = Convert.ToDouble(ListaNomina.Item(0).Attributes["TotalDeducciones"].Value.ToString());
                    }
                    catch { }
                    try
                    {
                        Nomina.TotalPercepciones = Convert.ToDouble(ListaNomina.Item(0).Attributes["TotalPercepciones"].Value.ToString());
                    }
                    catch { }
                    // NumDiasPagados and the three dates are required in 1.1 as well.
                    Nomina.NumDiasPagados = Convert.ToDouble(ListaNomina.Item(0).Attributes["NumDiasPagados"].Value.ToString());
                    Nomina.FechaFinalPago = ListaNomina.Item(0).Attributes["FechaFinalPago"].Value.ToString();
                    Nomina.FechaInicialPago = ListaNomina.Item(0).Attributes["FechaInicialPago"].Value.ToString();
                    Nomina.FechaPago = ListaNomina.Item(0).Attributes["FechaPago"].Value.ToString();
                    try
                    {
                        Nomina.Receptor_ClaveEntFed = ListaNomina.Item(0).Attributes["ClaveEntFed"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        Nomina.Receptor_PeriodicidadPago = ListaNomina.Item(0).Attributes["PeriodicidadPago"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        Nomina.Receptor_Puesto = ListaNomina.Item(0).Attributes["Puesto"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        Nomina.Receptor_Departamento = ListaNomina.Item(0).Attributes["Departamento"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        Nomina.Receptor_NumEmpleado = ListaNomina.Item(0).Attributes["NumEmpleado"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        Nomina.Receptor_TipoRegimen = ListaNomina.Item(0).Attributes["TipoRegimen"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        Nomina.Receptor_TipoContrato = ListaNomina.Item(0).Attributes["TipoContrato"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        Nomina.Receptor_SalarioDiarioIntegrado = Convert.ToDouble(ListaNomina.Item(0).Attributes["SalarioDiarioIntegrado"].Value.ToString());
                    }
                    catch { }
                    try
                    {
                        Nomina.Receptor_SalarioBaseCotApor = Convert.ToDouble(ListaNomina.Item(0).Attributes["SalarioBaseCotApor"].Value.ToString());
                    }
                    catch { }
                    try
                    {
                        Nomina.Receptor_RiesgoPuesto = ListaNomina.Item(0).Attributes["RiesgoPuesto"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        Nomina.Receptor_TipoJornada = ListaNomina.Item(0).Attributes["TipoJornada"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        // The 1.1 spelling has no diaeresis. Compare the 1.2 read above.
                        Nomina.Receptor_Antiguedad = ListaNomina.Item(0).Attributes["Antiguedad"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        Nomina.Receptor_FechaInicioRelLaboral = ListaNomina.Item(0).Attributes["FechaInicioRelLaboral"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        Nomina.Receptor_NumSeguridadSocial = ListaNomina.Item(0).Attributes["NumSeguridadSocial"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        Nomina.Receptor_CURP = ListaNomina.Item(0).Attributes["Curp"].Value.ToString();
                    }
                    catch { }
                    try
                    {
                        Nomina.Emisor_RegistroPatronal = ListaNomina.Item(0).Attributes["RegistroPatronal"].Value.ToString();
                    }
                    catch { }
                    Paso = "Get Nomina 1.1 Percepciones ";
                    XmlNodeList ListaPercepciones = documentoXML.GetElementsByTagName("nomina:Percepciones");
                    // In 1.1, perceptions carry only TotalExento and TotalGravado. TotalSueldos
                    // and the other perception totals stay 0.
                    if (ListaPercepciones.Count > 0)
                    {
                        try
                        {
                            Nomina.Percepciones_TotalExento = Convert.ToDouble(ListaPercepciones.Item(0).Attributes["TotalExento"].Value.ToString());
                        }
                        catch { }
                        try
                        {
                            Nomina.Percepciones_TotalGravado = Convert.ToDouble(ListaPercepciones.Item(0).Attributes["TotalGravado"].Value.ToString());
                        }
                        catch { }
                        for (int prc = 0; prc < ListaPercepciones.Item(0).ChildNodes.Count; prc++)
                        {
                            Paso = "Get Nomina 1.1 Percepciones i = " + prc.ToString();
                            Nomina_Percepciones[prc].TipoPercepcion = ListaPercepciones.Item(0).ChildNodes.Item(prc).Attributes["TipoPercepcion"].Value.ToString();
                            Nomina_Percepciones[prc].Clave = ListaPercepciones.Item(0).ChildNodes.Item(prc).Attributes["Clave"].Value.ToString();
                            Nomina_Percepciones[prc].Concepto = ListaPercepciones.Item(0).ChildNodes.Item(prc).Attributes["Concepto"].Value.ToString();
                            Nomina_Percepciones[prc].ImporteExento = Convert.ToDouble(ListaPercepciones.Item(0).ChildNodes.Item(prc).Attributes["ImporteExento"].Value.ToString());
                            Nomina_Percepciones[prc].ImporteGravado = Convert.ToDouble(ListaPercepciones.Item(0).ChildNodes.Item(prc).Attributes["ImporteGravado"].Value.ToString());
                        }
                    }
                    Paso = "Get Nomina 1.1 Deducciones ";
                    XmlNodeList ListaDeducciones11 = documentoXML.GetElementsByTagName("nomina:Deducciones");
                    if (ListaDeducciones11.Count > 0)
                    {
                        Nomina.Deducciones_TotalImpuestosRetenidos = Convert.ToDouble(ListaDeducciones11.Item(0).Attributes["TotalGravado"].Value.ToString());
                        Nomina.Deducciones_TotalOtrasDeducciones = Convert.ToDouble(ListaDeducciones11.Item(0).Attributes["TotalExento"].Value.ToString());
                        // Each 1.1 deduction fills Nomina_Deducciones by position, and all five
                        // attributes are required.
                        for (int i = 0; i < ListaDeducciones11.Item(0).ChildNodes.Count; i++)
                        {
                            Paso = "Get Nomina 1.1 Deducciones i = " + i.ToString();
                            Nomina_Deducciones[i].TipoDeduccion = ListaDeducciones11.Item(0).ChildNodes.Item(i).Attributes["TipoDeduccion"].Value.ToString();
                            Nomina_Deducciones[i].Clave = ListaDeducciones11.Item(0).ChildNodes.Item(i).Attributes["Clave"].Value.ToString();
                            Nomina_Deducciones[i].Concepto = ListaDeducciones11.Item(0).ChildNodes.Item(i).Attributes["Concepto"].Value.ToString();
                            // Version 1.1 splits each deduction into a taxed part and an exempt
                            // part, and this stores their sum. For example, ImporteGravado 150.25
                            // and ImporteExento 49.75 give Importe 200.
                            Nomina_Deducciones[i].Importe = Convert.ToDouble(ListaDeducciones11.Item(0).ChildNodes.Item(i).Attributes["ImporteGravado"].Value.ToString()) +
                                                            Convert.ToDouble(ListaDeducciones11.Item(0).ChildNodes.Item(i).Attributes["ImporteExento"].Value.ToString());
                        }
                    }

                    //' NOMINA 1.1 -------------------------
                }
                //' NODOS PARA COMPLEMENTO DE Pagos10
                Paso = "Get Pagos 1.1 ";
                // The payment complement is looked up by the "pago10:" prefix. Every payment and
                // related-document attribute is read as optional, so a partially filled payment
                // never fails the read.
                XmlNodeList ListaPagos = documentoXML.GetElementsByTagName("pago10:Pagos");
                if (ListaPagos.Count > 0)
                {
                    // Version is the one required attribute here. A pago10:Pagos element without
                    // it ends the read at "Get Pagos 1.1".
                    Pagos.Version = ListaPagos.Item(0).Attributes["Version"].Value.ToString();
                    int d = 0;
                    for (int i = 0; i < ListaPagos.Item(0).ChildNodes.Count; i++)
                    {
                        Paso = "Get Pagos 1.1 Atributos i = " + i.ToString();
                        // Stores the payment's position, from 1, so that related documents read
                        // below can be matched to it through the same value.
                        Pago[i].IDPago = i + 1;
                        try
                        {
                            Pago[i].CtaBeneficiario = ListaPagos.Item(0).ChildNodes.Item(i).Attributes["CtaBeneficiario"].Value.ToString();
                        }
                        catch { }
                        try
                        {
                            Pago[i].RfcEmisorCtaBen = ListaPagos.Item(0).ChildNodes.Item(i).Attributes["RfcEmisorCtaBen"].Value.ToString();
                        }
                        catch { }
                        try
                        {
                            Pago[i].CtaOrdenante = ListaPagos.Item(0).ChildNodes.Item(i).Attributes["CtaOrdenante"].Value.ToString();
                        }
                        catch { }
                        try
                        {
                            Pago[i].RfcEmisorCtaOrd = ListaPagos.Item(0).ChildNodes.Item(i).Attributes["RfcEmisorCtaOrd"].Value.ToString();
                        }
                        catch { }
                        try
                        {
                            Pago[i].NumOperacion = ListaPagos.Item(0).ChildNodes.Item(i).Attributes["NumOperacion"].Value.ToString();
                        }
                        catch { }
                        try
                        {
                            // Monto and TipoCambioP stay 0 when absent or unparseable.
                            Pago[i].Monto = Convert.ToDouble(ListaPagos.Item(0).ChildNodes.Item(i).Attributes["Monto"].Value.ToString());
                        }
                        catch { }
                        try
                        {
                            Pago[i].TipoCambioP = Convert.ToDouble(ListaPagos.Item(0).ChildNodes.Item(i).Attributes["TipoCambioP"].Value.ToString());
                        }
                        catch { }
                        try
                        {
                            Pago[i].MonedaP = ListaPagos.Item(0).ChildNodes.Item(i).Attributes["MonedaP"].Value.ToString();
                        }
                        catch { }
                        try
                        {
                            Pago[i].FormaDePagoP = ListaPagos.Item(0).ChildNodes.Item(i).Attributes["FormaDePagoP"].Value.ToString();
                        }
                        catch { }
                        try
                        {
                            Pago[i].FechaPago = ListaPagos.Item(0).ChildNodes.Item(i).Attributes["FechaPago"].Value.ToString();
                        }
                        catch { }
                        try
                        {
                            Pago[i].TipoCadPago = ListaPagos.Item(0).ChildNodes.Item(i).Attributes["TipoCadPago"].Value.ToString();
                        }
                        catch { }
                        try
                        {
                            Pago[i].CertPago = ListaPagos.Item(0).ChildNodes.Item(i).Attributes["CertPago"].Value.ToString();
                        }
                        catch { }
                        try
                        {
                            Pago[i].CadPago = ListaPagos.Item(0).ChildNodes.Item(i).Attributes["CadPago"].Value.ToString();
                        }
                        catch { }
                        try
                        {
                            Pago[i].SelloPago = ListaPagos.Item(0).ChildNodes.Item(i).Attributes["SelloPago"].Value.ToString();
                        }
                        catch { }
                        Paso = "Get Doc Relacionados 1.1  i = " + i.ToString();
                        // Every child of a payment is taken as a related document. The attribute
                        // reads below tolerate nodes that lack them.
                        XmlNodeList ListaDocRel = ListaPagos.Item(0).ChildNodes.Item(i).ChildNodes;
                        for (int j = 0; j < ListaDocRel.Count; j++, d++)
                        {
                            Paso = "Get Doc Relacionados 1.1  i,J = " + i.ToString().Trim() + "," + j.ToString().Trim();
                            DocRel[d].IDPago = i + 1;
                            try
                            {
                                DocRel[d].Folio = ListaDocRel.Item(j).Attributes["Folio"].Value.ToString();
                            }
                            catch { }
                            try
                            {
                                DocRel[d].Serie = ListaDocRel.Item(j).Attributes["Serie"].Value.ToString();
                            }
                            catch { }
                            try
                            {
                                DocRel[d].ImpSaldoInsoluto = Convert.ToDouble(ListaDocRel.Item(j).Attributes["ImpSaldoInsoluto"].Value.ToString());
                            }
                            catch { }
                            try
                            {
                                DocRel[d].ImpPagado = Convert.ToDouble(ListaDocRel.Item(j).Attributes["ImpPagado"].Value.ToString());
                            }
                            catch { }
                            try
                            {
                                DocRel[d].ImpSaldoAnt = Convert.ToDouble(ListaDocRel.Item(j).Attributes["ImpSaldoAnt"].Value.ToString());
                            }
                            catch { }
                            try
                            {
                                // NumParcialidad is parsed as an integer. Text such as "1.0" fails
                                // Convert.ToInt32 and leaves 0.
                                DocRel[d].NumParcialidad = Convert.ToInt32(ListaDocRel.Item(j).Attributes["NumParcialidad"].Value.ToString());
                            }
                            catch { }
                            try
                            {
                                DocRel[d].MetodoDePagoDR = ListaDocRel.Item(j).Attributes["MetodoDePagoDR"].Value.ToString();
                            }
                            catch { }
                            try
                            {
                                DocRel[d].MonedaDR = ListaDocRel.Item(j).Attributes["MonedaDR"].Value.ToString();
                            }
                            catch { }
                            try
                            {
                                DocRel[d].IdDocumento = ListaDocRel.Item(j).Attributes["IdDocumento"].Value.ToString();
                            }
                            catch { }
                            try
                            {
                                DocRel[d].TipoCambioDR = Convert.ToDouble(ListaDocRel.Item(j).Attributes["TipoCambioDR"].Value.ToString());
                            }
                            catch { }
                        }
                    }
                }
            }
            catch (Exception errr)
            {
                // The message format is "ERROR (step)" followed directly by the exception text.
                // The fields filled before the failure keep their values.
                return "ERROR (" + Paso + ")" + errr.Message;
            }
            // Reached only when no step threw. Optional attributes that were skipped do not change
            // this result.
            resultado = "OK";
            return resultado;
        }
    }
}
