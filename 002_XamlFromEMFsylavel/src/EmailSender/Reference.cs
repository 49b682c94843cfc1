/*
 * A SOAP client proxy for a remote message-sending web service, bound as document/literal with
 * wrapped parameters. It offers one operation in two forms: a blocking call, and a Begin/End pair
 * built on the base class's asynchronous invoke.
 */
namespace Sylavel.EmfToXaml.WinEmfToXaml.ASPItalia.com {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="EmailSenderSoap", Namespace="http://webservices.aspitalia.com/EmailSender")]
    public class EmailSender : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public EmailSender() {
            // Each new proxy targets one fixed endpoint URL unless the caller changes Url.
            this.Url = "http://lab.aspitalia.com/zones/lab/emailsender.asmx";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservices.aspitalia.com/EmailSender/SendMessage", RequestNamespace="http://webservices.aspitalia.com/EmailSender", ResponseNamespace="http://webservices.aspitalia.com/EmailSender", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SendMessage(string fromAddress, string subject, string message) {
            // The array order must match the operation's parameters, which are serialized as named
            // elements of the request.
            this.Invoke("SendMessage", new object[] {
                        fromAddress,
                        subject,
                        message});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSendMessage(string fromAddress, string subject, string message, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SendMessage", new object[] {
                        fromAddress,
                        subject,
                        message}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndSendMessage(System.IAsyncResult asyncResult) {
            // This takes the IAsyncResult returned by BeginSendMessage and completes that call,
            // surfacing any failure of the request.
            this.EndInvoke(asyncResult);
        }
    }
}
