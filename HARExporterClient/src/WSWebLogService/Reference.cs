namespace HAR.Exporter.Client.WSWebLogService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServiceOperationResult", Namespace="http://schemas.datacontract.org/2004/07/HAR.Exporter.IPC")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(HAR.Exporter.Client.WSWebLogService.ServiceOperationStatus))]
    public partial class ServiceOperationResult : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private object DataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private HAR.Exporter.Client.WSWebLogService.ServiceOperationStatus StatusField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string StatusMessageField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public object Data {
            get {
                return this.DataField;
            }
            set {
                if ((object.ReferenceEquals(this.DataField, value) != true)) {
                    this.DataField = value;
                    this.RaisePropertyChanged("Data");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public HAR.Exporter.Client.WSWebLogService.ServiceOperationStatus Status {
            get {
                return this.StatusField;
            }
            set {
                if ((this.StatusField.Equals(value) != true)) {
                    this.StatusField = value;
                    this.RaisePropertyChanged("Status");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string StatusMessage {
            get {
                return this.StatusMessageField;
            }
            set {
                if ((object.ReferenceEquals(this.StatusMessageField, value) != true)) {
                    this.StatusMessageField = value;
                    this.RaisePropertyChanged("StatusMessage");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServiceOperationStatus", Namespace="http://schemas.datacontract.org/2004/07/HAR.Exporter.IPC")]
    public enum ServiceOperationStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnknownError = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SearchTextEmpty = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SearchPidError = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ExportHarError = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ExportHarProcessIDInvalidAndMarkerInvalid = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ExportHarProcessIDInvalid = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ExportHarMarkerInvalid = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ExportHarPathInvalid = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ClearLogError = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CloseFiddlerError = 11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Invalid = 99,
    }
}
namespace HAR.Exporter.Client.WSWebLogService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="WSWebLogService.IWebLogService", SessionMode=System.ServiceModel.SessionMode.NotAllowed)]
    public interface IWebLogService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWebLogService/GetProcessByString", ReplyAction="http://tempuri.org/IWebLogService/GetProcessByStringResponse")]
        HAR.Exporter.Client.WSWebLogService.ServiceOperationResult GetProcessByString(string text);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWebLogService/ExportHar", ReplyAction="http://tempuri.org/IWebLogService/ExportHarResponse")]
        HAR.Exporter.Client.WSWebLogService.ServiceOperationResult ExportHar(int processID, string marker, string exportPath, bool removeMarker, bool zipFile);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWebLogService/ClearLog", ReplyAction="http://tempuri.org/IWebLogService/ClearLogResponse")]
        HAR.Exporter.Client.WSWebLogService.ServiceOperationResult ClearLog();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWebLogService/CloseFiddler", ReplyAction="http://tempuri.org/IWebLogService/CloseFiddlerResponse")]
        HAR.Exporter.Client.WSWebLogService.ServiceOperationResult CloseFiddler();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWebLogService/IsRunning", ReplyAction="http://tempuri.org/IWebLogService/IsRunningResponse")]
        HAR.Exporter.Client.WSWebLogService.ServiceOperationResult IsRunning();
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IWebLogServiceChannel : HAR.Exporter.Client.WSWebLogService.IWebLogService, System.ServiceModel.IClientChannel {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class WebLogServiceClient : System.ServiceModel.ClientBase<HAR.Exporter.Client.WSWebLogService.IWebLogService>, HAR.Exporter.Client.WSWebLogService.IWebLogService {
        
        public WebLogServiceClient() {
        }
        
        public WebLogServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public WebLogServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public WebLogServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public WebLogServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public HAR.Exporter.Client.WSWebLogService.ServiceOperationResult GetProcessByString(string text) {
            return base.Channel.GetProcessByString(text);
        }
        
        public HAR.Exporter.Client.WSWebLogService.ServiceOperationResult ExportHar(int processID, string marker, string exportPath, bool removeMarker, bool zipFile) {
            return base.Channel.ExportHar(processID, marker, exportPath, removeMarker, zipFile);
        }
        
        public HAR.Exporter.Client.WSWebLogService.ServiceOperationResult ClearLog() {
            return base.Channel.ClearLog();
        }
        
        public HAR.Exporter.Client.WSWebLogService.ServiceOperationResult CloseFiddler() {
            return base.Channel.CloseFiddler();
        }
        
        public HAR.Exporter.Client.WSWebLogService.ServiceOperationResult IsRunning() {
            return base.Channel.IsRunning();
        }
    }
}
