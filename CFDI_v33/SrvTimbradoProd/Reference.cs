namespace CFDI_v33.SrvTimbradoProd {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="TimbrarXMLSoap", Namespace="http://tempuri.org/")]
    public partial class TimbrarXML : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public TimbrarXML() {
            this.Url = global::CFDI_v33.Properties.Settings.Default.CFDI_v33_SrvTimbradoProd_TimbrarXML;
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/TimbrarCFDI", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string TimbrarCFDI(string XmlSinTimbre, string RFC, string Empresa, string PAC, string UserWS, string PasswordWS, string PassKeyPrivada, string Token, string Cuenta, string Sistema, string Ambiente, string VerCteTimbrado, string Reserva) {
            object[] results = this.Invoke("TimbrarCFDI", new object[] {
                        XmlSinTimbre,
                        RFC,
                        Empresa,
                        PAC,
                        UserWS,
                        PasswordWS,
                        PassKeyPrivada,
                        Token,
                        Cuenta,
                        Sistema,
                        Ambiente,
                        VerCteTimbrado,
                        Reserva});
            return ((string)(results[0]));
        }
    }
}
