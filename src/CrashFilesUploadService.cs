using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;


/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Web.Services.WebServiceBindingAttribute(Name="babelBinding", Namespace="http://babel-upload.example")]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(Array))]
public class CrashFileService : System.Web.Services.Protocols.SoapHttpClientProtocol {
    private System.Threading.SendOrPostCallback crashUploadOperationCompleted;
    
    /// <remarks/>
    public CrashFileService() {
        this.Url = "http://127.0.0.1:0";
    }
    
    /// <remarks/>
    public event crashUploadCompletedEventHandler crashUploadCompleted;
    
    /// <remarks/>
    [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://babel-upload.example", ResponseNamespace="http://babel-upload.example", Use=System.Web.Services.Description.SoapBindingUse.Literal)]
    [return: System.Xml.Serialization.XmlElementAttribute("crashUploadReturn")]
    public stringArray crashUpload(clientInfo ClientInfo, deviceInfo DeviceInfo) {
        object[] results = this.Invoke("crashUpload", new object[] {
                    ClientInfo,
                    DeviceInfo});
        return ((stringArray)(results[0]));
    }

    /// <remarks/>
    public System.IAsyncResult BegincrashUpload(clientInfo ClientInfo, deviceInfo DeviceInfo, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("crashUpload", new object[] {
                    ClientInfo,
                    DeviceInfo}, callback, asyncState);
    }
    
    /// <remarks/>
    public stringArray EndcrashUpload(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((stringArray)(results[0]));
    }
    
    /// <remarks/>
    public void crashUploadAsync(clientInfo ClientInfo, deviceInfo DeviceInfo) {
        this.crashUploadAsync(ClientInfo, DeviceInfo, null);
    }
    
    /// <remarks/>
    public void crashUploadAsync(clientInfo ClientInfo, deviceInfo DeviceInfo, object userState) {
        if ((this.crashUploadOperationCompleted == null)) {
            this.crashUploadOperationCompleted = new System.Threading.SendOrPostCallback(this.OncrashUploadOperationCompleted);
        }
        this.InvokeAsync("crashUpload", new object[] {
                    ClientInfo,
                    DeviceInfo}, this.crashUploadOperationCompleted, userState);
    }
    
    private void OncrashUploadOperationCompleted(object arg) {
        if ((this.crashUploadCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.crashUploadCompleted(this, new crashUploadCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    /// <remarks/>
    public new void CancelAsync(object userState) {
        base.CancelAsync(userState);
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://babel-upload.example")]
public class clientInfo {
    
    private string clientNameField;
    
    private string clientVersionField;
    
    private string companyField;
    
    private string localTimeField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string ClientName {
        get {
            return this.clientNameField;
        }
        set {
            this.clientNameField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string ClientVersion {
        get {
            return this.clientVersionField;
        }
        set {
            this.clientVersionField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string Company {
        get {
            return this.companyField;
        }
        set {
            this.companyField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string LocalTime {
        get {
            return this.localTimeField;
        }
        set {
            this.localTimeField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(stringArray))]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.xmlsoap.org/soap/encoding/")]
public class Array {
    
    private System.Xml.XmlElement[] anyField;
    
    private string arrayTypeField;
    
    private string offsetField;
    
    private bool offsetFieldSpecified;
    
    private string idField;
    
    private string hrefField;
    
    private System.Xml.XmlAttribute[] anyAttrField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAnyElementAttribute()]
    public System.Xml.XmlElement[] Any {
        get {
            return this.anyField;
        }
        set {
            this.anyField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
    public string arrayType {
        get {
            return this.arrayTypeField;
        }
        set {
            this.arrayTypeField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
    public string offset {
        get {
            return this.offsetField;
        }
        set {
            this.offsetField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool offsetSpecified {
        get {
            return this.offsetFieldSpecified;
        }
        set {
            this.offsetFieldSpecified = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute(DataType="ID")]
    public string id {
        get {
            return this.idField;
        }
        set {
            this.idField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute(DataType="anyURI")]
    public string href {
        get {
            return this.hrefField;
        }
        set {
            this.hrefField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAnyAttributeAttribute()]
    public System.Xml.XmlAttribute[] AnyAttr {
        get {
            return this.anyAttrField;
        }
        set {
            this.anyAttrField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://babel-upload.example")]
public class stringArray : Array {
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://babel-upload.example")]
public class deviceInfo {
    
    private string imeiField;
    
    private string languagePackField;
    
    private int nbCrashesField;
    
    private string swField;
    
    private string typeDesignatorField;
    
    private string variantField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string Imei {
        get {
            return this.imeiField;
        }
        set {
            this.imeiField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string LanguagePack {
        get {
            return this.languagePackField;
        }
        set {
            this.languagePackField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public int NbCrashes {
        get {
            return this.nbCrashesField;
        }
        set {
            this.nbCrashesField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string SW {
        get {
            return this.swField;
        }
        set {
            this.swField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string TypeDesignator {
        get {
            return this.typeDesignatorField;
        }
        set {
            this.typeDesignatorField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public string Variant {
        get {
            return this.variantField;
        }
        set {
            this.variantField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
public delegate void crashUploadCompletedEventHandler(object sender, crashUploadCompletedEventArgs e);

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class crashUploadCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    
    private object[] results;
    
    internal crashUploadCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
            base(exception, cancelled, userState) {
        this.results = results;
    }
    
    /// <remarks/>
    public stringArray Result {
        get {
            this.RaiseExceptionIfNecessary();
            return ((stringArray)(this.results[0]));
        }
    }
}
