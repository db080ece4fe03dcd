#pragma warning disable 1591

namespace sat_ws.Authenticator {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://DescargaMasivaTerceros.gob.mx", ConfigurationName="Authenticator.IAutenticacion")]
    public interface IAutenticacion {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://DescargaMasivaTerceros.gob.mx/IAutenticacion/Autentica", ReplyAction="http://DescargaMasivaTerceros.gob.mx/IAutenticacion/AutenticaResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string Autentica();
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class AutenticacionClient : System.ServiceModel.ClientBase<IAutenticacion>, IAutenticacion {
        
        public AutenticacionClient() {
        }
        
        public AutenticacionClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public string Autentica() {
            return base.Channel.Autentica();
        }
    }
}

#pragma warning restore 1591
