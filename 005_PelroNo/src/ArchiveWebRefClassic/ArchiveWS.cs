using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace PelroNo.ArchiveWebRefClassic {
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.34209")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Web.Services.WebServiceBindingAttribute(Name="ArchiveWSSoap", Namespace="http://archiveservice.example/SmartRecord/ArchiveService")]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(BusinessObject))]
public class ArchiveWS : System.Web.Services.Protocols.SoapHttpClientProtocol {
    private System.Threading.SendOrPostCallback VerifyCredentialsOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetCredentialsOperationCompleted;
    
    private System.Threading.SendOrPostCallback IsAdminUserOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetMatchingRecordCountAndMinMaxCallIDOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetRecordedCallsToBeArchivedByIdOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetRecordedCallsToBeArchivedOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetMatchingVideoCallRecordCountOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetRecordedCallsInRecycleBinOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetRecordedCallsInRecycleBinByIdOperationCompleted;
    
    private System.Threading.SendOrPostCallback RestoreRecordedCallOperationCompleted;
    
    private System.Threading.SendOrPostCallback AddFileDataToRestoredCallOperationCompleted;
    
    private System.Threading.SendOrPostCallback AddArchiveOperationCompleted;
    
    private System.Threading.SendOrPostCallback UpdateArchiveLinkTableOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetArchivedScreenRecordingOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetArchivedScreenRecordingListOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetMatchingScreenRecordingsCountAndMinMaxIDOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetScreenRecordingsToBeArchivedByIdOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetScreenRecordingsToBeArchivedOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetMatchingSmsMessagesCountAndMinMaxIDsOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetAllSelectedMessagesToBeArchivedByIdOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetAllSelectedMessagesToBeArchivedOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetRelatedMessagesOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetAllSelectedMessageAttachmentsToBeArchivedOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetAllSelectedSupplementalMessageContentToBeArchivedOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetAllSelectedMessageCategoryLinkRecsToBeArchivedOperationCompleted;
    
    private bool useDefaultCredentialsSetExplicitly;

    public ArchiveWS() {
        this.Url = PelroNo.Properties.Settings.Default.SRIPArchiveClientForm_ArchiveWebRefClassic_ArchiveWS;
        
        if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
            this.UseDefaultCredentials = true;
            this.useDefaultCredentialsSetExplicitly = false;
        }
        else {
            this.useDefaultCredentialsSetExplicitly = true;
        }
    }
    
    public new string Url {
        get {
            return base.Url;
        }
        set {
            if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                        && (this.useDefaultCredentialsSetExplicitly == false)) 
                        && (this.IsLocalFileSystemWebService(value) == false))) {
                base.UseDefaultCredentials = false;
            }
            base.Url = value;
        }
    }
    
    public new bool UseDefaultCredentials {
        get {
            return base.UseDefaultCredentials;
        }
        set {
            base.UseDefaultCredentials = value;
            this.useDefaultCredentialsSetExplicitly = true;
        }
    }
    
    public event VerifyCredentialsCompletedEventHandler VerifyCredentialsCompleted;
    
    public event GetCredentialsCompletedEventHandler GetCredentialsCompleted;
    
    public event IsAdminUserCompletedEventHandler IsAdminUserCompleted;
    
    public event GetMatchingRecordCountAndMinMaxCallIDCompletedEventHandler GetMatchingRecordCountAndMinMaxCallIDCompleted;
    
    public event GetRecordedCallsToBeArchivedByIdCompletedEventHandler GetRecordedCallsToBeArchivedByIdCompleted;
    
    public event GetRecordedCallsToBeArchivedCompletedEventHandler GetRecordedCallsToBeArchivedCompleted;
    
    public event GetMatchingVideoCallRecordCountCompletedEventHandler GetMatchingVideoCallRecordCountCompleted;
    
    public event GetRecordedCallsInRecycleBinCompletedEventHandler GetRecordedCallsInRecycleBinCompleted;
    
    public event GetRecordedCallsInRecycleBinByIdCompletedEventHandler GetRecordedCallsInRecycleBinByIdCompleted;
    
    public event RestoreRecordedCallCompletedEventHandler RestoreRecordedCallCompleted;
    
    public event AddFileDataToRestoredCallCompletedEventHandler AddFileDataToRestoredCallCompleted;
    
    public event AddArchiveCompletedEventHandler AddArchiveCompleted;
    
    public event UpdateArchiveLinkTableCompletedEventHandler UpdateArchiveLinkTableCompleted;
    
    public event GetArchivedScreenRecordingCompletedEventHandler GetArchivedScreenRecordingCompleted;
    
    public event GetArchivedScreenRecordingListCompletedEventHandler GetArchivedScreenRecordingListCompleted;
    
    public event GetMatchingScreenRecordingsCountAndMinMaxIDCompletedEventHandler GetMatchingScreenRecordingsCountAndMinMaxIDCompleted;
    
    public event GetScreenRecordingsToBeArchivedByIdCompletedEventHandler GetScreenRecordingsToBeArchivedByIdCompleted;
    
    public event GetScreenRecordingsToBeArchivedCompletedEventHandler GetScreenRecordingsToBeArchivedCompleted;
    
    public event GetMatchingSmsMessagesCountAndMinMaxIDsCompletedEventHandler GetMatchingSmsMessagesCountAndMinMaxIDsCompleted;
    
    public event GetAllSelectedMessagesToBeArchivedByIdCompletedEventHandler GetAllSelectedMessagesToBeArchivedByIdCompleted;
    
    public event GetAllSelectedMessagesToBeArchivedCompletedEventHandler GetAllSelectedMessagesToBeArchivedCompleted;
    
    public event GetRelatedMessagesCompletedEventHandler GetRelatedMessagesCompleted;
    
    public event GetAllSelectedMessageAttachmentsToBeArchivedCompletedEventHandler GetAllSelectedMessageAttachmentsToBeArchivedCompleted;
    
    public event GetAllSelectedSupplementalMessageContentToBeArchivedCompletedEventHandler GetAllSelectedSupplementalMessageContentToBeArchivedCompleted;
    
    public event GetAllSelectedMessageCategoryLinkRecsToBeArchivedCompletedEventHandler GetAllSelectedMessageCategoryLinkRecsToBeArchivedCompleted;
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://archiveservice.example/SmartRecord/ArchiveService/VerifyCredentials", RequestNamespace="http://archiveservice.example/SmartRecord/ArchiveService", ResponseNamespace="http://archiveservice.example/SmartRecord/ArchiveService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public bool VerifyCredentials(string username, string password) {
        object[] results = this.Invoke("VerifyCredentials", new object[] {
                    username,
                    password});
        return ((bool)(results[0]));
    }
    
    public void VerifyCredentialsAsync(string username, string password) {
        this.VerifyCredentialsAsync(username, password, null);
    }
    
    public void VerifyCredentialsAsync(string username, string password, object userState) {
        if ((this.VerifyCredentialsOperationCompleted == null)) {
            this.VerifyCredentialsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnVerifyCredentialsOperationCompleted);
        }
        this.InvokeAsync("VerifyCredentials", new object[] {
                    username,
                    password}, this.VerifyCredentialsOperationCompleted, userState);
    }
    
    private void OnVerifyCredentialsOperationCompleted(object arg) {
        if ((this.VerifyCredentialsCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.VerifyCredentialsCompleted(this, new VerifyCredentialsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://archiveservice.example/SmartRecord/ArchiveService/GetCredentials", RequestNamespace="http://archiveservice.example/SmartRecord/ArchiveService", ResponseNamespace="http://archiveservice.example/SmartRecord/ArchiveService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public User GetCredentials(string username, string password) {
        object[] results = this.Invoke("GetCredentials", new object[] {
                    username,
                    password});
        return ((User)(results[0]));
    }
    
    public void GetCredentialsAsync(string username, string password) {
        this.GetCredentialsAsync(username, password, null);
    }
    
    public void GetCredentialsAsync(string username, string password, object userState) {
        if ((this.GetCredentialsOperationCompleted == null)) {
            this.GetCredentialsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCredentialsOperationCompleted);
        }
        this.InvokeAsync("GetCredentials", new object[] {
                    username,
                    password}, this.GetCredentialsOperationCompleted, userState);
    }
    
    private void OnGetCredentialsOperationCompleted(object arg) {
        if ((this.GetCredentialsCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetCredentialsCompleted(this, new GetCredentialsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://archiveservice.example/SmartRecord/ArchiveService/IsAdminUser", RequestNamespace="http://archiveservice.example/SmartRecord/ArchiveService", ResponseNamespace="http://archiveservice.example/SmartRecord/ArchiveService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public bool IsAdminUser(string username, string password) {
        object[] results = this.Invoke("IsAdminUser", new object[] {
                    username,
                    password});
        return ((bool)(results[0]));
    }
    
    public void IsAdminUserAsync(string username, string password) {
        this.IsAdminUserAsync(username, password, null);
    }
    
    public void IsAdminUserAsync(string username, string password, object userState) {
        if ((this.IsAdminUserOperationCompleted == null)) {
            this.IsAdminUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIsAdminUserOperationCompleted);
        }
        this.InvokeAsync("IsAdminUser", new object[] {
                    username,
                    password}, this.IsAdminUserOperationCompleted, userState);
    }
    
    private void OnIsAdminUserOperationCompleted(object arg) {
        if ((this.IsAdminUserCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.IsAdminUserCompleted(this, new IsAdminUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://archiveservice.example/SmartRecord/ArchiveService/GetMatchingRecordCountAndMinMaxCallID", RequestNamespace="http://archiveservice.example/SmartRecord/ArchiveService", ResponseNamespace="http://archiveservice.example/SmartRecord/ArchiveService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public MatchingRecordCountAndMinMaxCallID[] GetMatchingRecordCountAndMinMaxCallID(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin, bool showAlreadyArchivedCalls) {
        object[] results = this.Invoke("GetMatchingRecordCountAndMinMaxCallID", new object[] {
                    username,
                    password,
                    startDt,
                    endDt,
                    isAdmin,
                    showAlreadyArchivedCalls});
        return ((MatchingRecordCountAndMinMaxCallID[])(results[0]));
    }
    
    public void GetMatchingRecordCountAndMinMaxCallIDAsync(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin, bool showAlreadyArchivedCalls) {
        this.GetMatchingRecordCountAndMinMaxCallIDAsync(username, password, startDt, endDt, isAdmin, showAlreadyArchivedCalls, null);
    }
    
    public void GetMatchingRecordCountAndMinMaxCallIDAsync(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin, bool showAlreadyArchivedCalls, object userState) {
        if ((this.GetMatchingRecordCountAndMinMaxCallIDOperationCompleted == null)) {
            this.GetMatchingRecordCountAndMinMaxCallIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetMatchingRecordCountAndMinMaxCallIDOperationCompleted);
        }
        this.InvokeAsync("GetMatchingRecordCountAndMinMaxCallID", new object[] {
                    username,
                    password,
                    startDt,
                    endDt,
                    isAdmin,
                    showAlreadyArchivedCalls}, this.GetMatchingRecordCountAndMinMaxCallIDOperationCompleted, userState);
    }
    
    private void OnGetMatchingRecordCountAndMinMaxCallIDOperationCompleted(object arg) {
        if ((this.GetMatchingRecordCountAndMinMaxCallIDCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetMatchingRecordCountAndMinMaxCallIDCompleted(this, new GetMatchingRecordCountAndMinMaxCallIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://archiveservice.example/SmartRecord/ArchiveService/GetRecordedCallsToBeArchivedById", RequestNamespace="http://archiveservice.example/SmartRecord/ArchiveService", ResponseNamespace="http://archiveservice.example/SmartRecord/ArchiveService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public RecordedCalls[] GetRecordedCallsToBeArchivedById(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin, bool showAlreadyArchivedCalls, long minCallID, long maxCallID) {
        object[] results = this.Invoke("GetRecordedCallsToBeArchivedById", new object[] {
                    username,
                    password,
                    startDt,
                    endDt,
                    isAdmin,
                    showAlreadyArchivedCalls,
                    minCallID,
                    maxCallID});
        return ((RecordedCalls[])(results[0]));
    }
    
    public void GetRecordedCallsToBeArchivedByIdAsync(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin, bool showAlreadyArchivedCalls, long minCallID, long maxCallID) {
        this.GetRecordedCallsToBeArchivedByIdAsync(username, password, startDt, endDt, isAdmin, showAlreadyArchivedCalls, minCallID, maxCallID, null);
    }
    
    public void GetRecordedCallsToBeArchivedByIdAsync(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin, bool showAlreadyArchivedCalls, long minCallID, long maxCallID, object userState) {
        if ((this.GetRecordedCallsToBeArchivedByIdOperationCompleted == null)) {
            this.GetRecordedCallsToBeArchivedByIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetRecordedCallsToBeArchivedByIdOperationCompleted);
        }
        this.InvokeAsync("GetRecordedCallsToBeArchivedById", new object[] {
                    username,
                    password,
                    startDt,
                    endDt,
                    isAdmin,
                    showAlreadyArchivedCalls,
                    minCallID,
                    maxCallID}, this.GetRecordedCallsToBeArchivedByIdOperationCompleted, userState);
    }
    
    private void OnGetRecordedCallsToBeArchivedByIdOperationCompleted(object arg) {
        if ((this.GetRecordedCallsToBeArchivedByIdCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetRecordedCallsToBeArchivedByIdCompleted(this, new GetRecordedCallsToBeArchivedByIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://archiveservice.example/SmartRecord/ArchiveService/GetRecordedCallsToBeArchived", RequestNamespace="http://archiveservice.example/SmartRecord/ArchiveService", ResponseNamespace="http://archiveservice.example/SmartRecord/ArchiveService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public RecordedCalls[] GetRecordedCallsToBeArchived(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin, bool showAlreadyArchivedCalls) {
        object[] results = this.Invoke("GetRecordedCallsToBeArchived", new object[] {
                    username,
                    password,
                    startDt,
                    endDt,
                    isAdmin,
                    showAlreadyArchivedCalls});
        return ((RecordedCalls[])(results[0]));
    }
    
    public void GetRecordedCallsToBeArchivedAsync(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin, bool showAlreadyArchivedCalls) {
        this.GetRecordedCallsToBeArchivedAsync(username, password, startDt, endDt, isAdmin, showAlreadyArchivedCalls, null);
    }
    
    public void GetRecordedCallsToBeArchivedAsync(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin, bool showAlreadyArchivedCalls, object userState) {
        if ((this.GetRecordedCallsToBeArchivedOperationCompleted == null)) {
            this.GetRecordedCallsToBeArchivedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetRecordedCallsToBeArchivedOperationCompleted);
        }
        this.InvokeAsync("GetRecordedCallsToBeArchived", new object[] {
                    username,
                    password,
                    startDt,
                    endDt,
                    isAdmin,
                    showAlreadyArchivedCalls}, this.GetRecordedCallsToBeArchivedOperationCompleted, userState);
    }
    
    private void OnGetRecordedCallsToBeArchivedOperationCompleted(object arg) {
        if ((this.GetRecordedCallsToBeArchivedCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetRecordedCallsToBeArchivedCompleted(this, new GetRecordedCallsToBeArchivedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://archiveservice.example/SmartRecord/ArchiveService/GetMatchingVideoCallRecordCount", RequestNamespace="http://archiveservice.example/SmartRecord/ArchiveService", ResponseNamespace="http://archiveservice.example/SmartRecord/ArchiveService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public MatchingRecordCountAndMinMaxCallID[] GetMatchingVideoCallRecordCount(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin, bool showAlreadyArchivedCalls, bool showAllVideoCallsInRecycleBin) {
        object[] results = this.Invoke("GetMatchingVideoCallRecordCount", new object[] {
                    username,
                    password,
                    startDt,
                    endDt,
                    isAdmin,
                    showAlreadyArchivedCalls,
                    showAllVideoCallsInRecycleBin});
        return ((MatchingRecordCountAndMinMaxCallID[])(results[0]));
    }
    
    public void GetMatchingVideoCallRecordCountAsync(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin, bool showAlreadyArchivedCalls, bool showAllVideoCallsInRecycleBin) {
        this.GetMatchingVideoCallRecordCountAsync(username, password, startDt, endDt, isAdmin, showAlreadyArchivedCalls, showAllVideoCallsInRecycleBin, null);
    }
    
    public void GetMatchingVideoCallRecordCountAsync(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin, bool showAlreadyArchivedCalls, bool showAllVideoCallsInRecycleBin, object userState) {
        if ((this.GetMatchingVideoCallRecordCountOperationCompleted == null)) {
            this.GetMatchingVideoCallRecordCountOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetMatchingVideoCallRecordCountOperationCompleted);
        }
        this.InvokeAsync("GetMatchingVideoCallRecordCount", new object[] {
                    username,
                    password,
                    startDt,
                    endDt,
                    isAdmin,
                    showAlreadyArchivedCalls,
                    showAllVideoCallsInRecycleBin}, this.GetMatchingVideoCallRecordCountOperationCompleted, userState);
    }
    
    private void OnGetMatchingVideoCallRecordCountOperationCompleted(object arg) {
        if ((this.GetMatchingVideoCallRecordCountCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetMatchingVideoCallRecordCountCompleted(this, new GetMatchingVideoCallRecordCountCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://archiveservice.example/SmartRecord/ArchiveService/GetRecordedCallsInRecycleBin", RequestNamespace="http://archiveservice.example/SmartRecord/ArchiveService", ResponseNamespace="http://archiveservice.example/SmartRecord/ArchiveService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public RecordedCalls[] GetRecordedCallsInRecycleBin(string username, string password, bool isAdmin, bool showAlreadyArchivedCalls) {
        object[] results = this.Invoke("GetRecordedCallsInRecycleBin", new object[] {
                    username,
                    password,
                    isAdmin,
                    showAlreadyArchivedCalls});
        return ((RecordedCalls[])(results[0]));
    }
    
    public void GetRecordedCallsInRecycleBinAsync(string username, string password, bool isAdmin, bool showAlreadyArchivedCalls) {
        this.GetRecordedCallsInRecycleBinAsync(username, password, isAdmin, showAlreadyArchivedCalls, null);
    }
    
    public void GetRecordedCallsInRecycleBinAsync(string username, string password, bool isAdmin, bool showAlreadyArchivedCalls, object userState) {
        if ((this.GetRecordedCallsInRecycleBinOperationCompleted == null)) {
            this.GetRecordedCallsInRecycleBinOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetRecordedCallsInRecycleBinOperationCompleted);
        }
        this.InvokeAsync("GetRecordedCallsInRecycleBin", new object[] {
                    username,
                    password,
                    isAdmin,
                    showAlreadyArchivedCalls}, this.GetRecordedCallsInRecycleBinOperationCompleted, userState);
    }
    
    private void OnGetRecordedCallsInRecycleBinOperationCompleted(object arg) {
        if ((this.GetRecordedCallsInRecycleBinCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetRecordedCallsInRecycleBinCompleted(this, new GetRecordedCallsInRecycleBinCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://archiveservice.example/SmartRecord/ArchiveService/GetRecordedCallsInRecycleBinById", RequestNamespace="http://archiveservice.example/SmartRecord/ArchiveService", ResponseNamespace="http://archiveservice.example/SmartRecord/ArchiveService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public RecordedCalls[] GetRecordedCallsInRecycleBinById(string username, string password, bool isAdmin, bool showAlreadyArchivedCalls, long minCallId, long maxCallId) {
        object[] results = this.Invoke("GetRecordedCallsInRecycleBinById", new object[] {
                    username,
                    password,
                    isAdmin,
                    showAlreadyArchivedCalls,
                    minCallId,
                    maxCallId});
        return ((RecordedCalls[])(results[0]));
    }
    
    public void GetRecordedCallsInRecycleBinByIdAsync(string username, string password, bool isAdmin, bool showAlreadyArchivedCalls, long minCallId, long maxCallId) {
        this.GetRecordedCallsInRecycleBinByIdAsync(username, password, isAdmin, showAlreadyArchivedCalls, minCallId, maxCallId, null);
    }
    
    public void GetRecordedCallsInRecycleBinByIdAsync(string username, string password, bool isAdmin, bool showAlreadyArchivedCalls, long minCallId, long maxCallId, object userState) {
        if ((this.GetRecordedCallsInRecycleBinByIdOperationCompleted == null)) {
            this.GetRecordedCallsInRecycleBinByIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetRecordedCallsInRecycleBinByIdOperationCompleted);
        }
        this.InvokeAsync("GetRecordedCallsInRecycleBinById", new object[] {
                    username,
                    password,
                    isAdmin,
                    showAlreadyArchivedCalls,
                    minCallId,
                    maxCallId}, this.GetRecordedCallsInRecycleBinByIdOperationCompleted, userState);
    }
    
    private void OnGetRecordedCallsInRecycleBinByIdOperationCompleted(object arg) {
        if ((this.GetRecordedCallsInRecycleBinByIdCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetRecordedCallsInRecycleBinByIdCompleted(this, new GetRecordedCallsInRecycleBinByIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://archiveservice.example/SmartRecord/ArchiveService/RestoreRecordedCall", RequestNamespace="http://archiveservice.example/SmartRecord/ArchiveService", ResponseNamespace="http://archiveservice.example/SmartRecord/ArchiveService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public long RestoreRecordedCall(string username, string password, bool isAdmin, long callID, string extensionNumber, System.Guid extensionID, System.DateTime callTime, string fromNumber, string toNumber, string fromCallerID, string toCallerID, long duration, decimal diskSize, string recordedFileName, string directionFlag, string comment, string locLookupDisplay, string location, string md5hash) {
        object[] results = this.Invoke("RestoreRecordedCall", new object[] {
                    username,
                    password,
                    isAdmin,
                    callID,
                    extensionNumber,
                    extensionID,
                    callTime,
                    fromNumber,
                    toNumber,
                    fromCallerID,
                    toCallerID,
                    duration,
                    diskSize,
                    recordedFileName,
                    directionFlag,
                    comment,
                    locLookupDisplay,
                    location,
                    md5hash});
        return ((long)(results[0]));
    }
    
    public void RestoreRecordedCallAsync(string username, string password, bool isAdmin, long callID, string extensionNumber, System.Guid extensionID, System.DateTime callTime, string fromNumber, string toNumber, string fromCallerID, string toCallerID, long duration, decimal diskSize, string recordedFileName, string directionFlag, string comment, string locLookupDisplay, string location, string md5hash) {
        this.RestoreRecordedCallAsync(username, password, isAdmin, callID, extensionNumber, extensionID, callTime, fromNumber, toNumber, fromCallerID, toCallerID, duration, diskSize, recordedFileName, directionFlag, comment, locLookupDisplay, location, md5hash, null);
    }
    
    public void RestoreRecordedCallAsync(string username, string password, bool isAdmin, long callID, string extensionNumber, System.Guid extensionID, System.DateTime callTime, string fromNumber, string toNumber, string fromCallerID, string toCallerID, long duration, decimal diskSize, string recordedFileName, string directionFlag, string comment, string locLookupDisplay, string location, string md5hash, object userState) {
        if ((this.RestoreRecordedCallOperationCompleted == null)) {
            this.RestoreRecordedCallOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRestoreRecordedCallOperationCompleted);
        }
        this.InvokeAsync("RestoreRecordedCall", new object[] {
                    username,
                    password,
                    isAdmin,
                    callID,
                    extensionNumber,
                    extensionID,
                    callTime,
                    fromNumber,
                    toNumber,
                    fromCallerID,
                    toCallerID,
                    duration,
                    diskSize,
                    recordedFileName,
                    directionFlag,
                    comment,
                    locLookupDisplay,
                    location,
                    md5hash}, this.RestoreRecordedCallOperationCompleted, userState);
    }
    
    private void OnRestoreRecordedCallOperationCompleted(object arg) {
        if ((this.RestoreRecordedCallCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.RestoreRecordedCallCompleted(this, new RestoreRecordedCallCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://archiveservice.example/SmartRecord/ArchiveService/AddFileDataToRestoredCall", RequestNamespace="http://archiveservice.example/SmartRecord/ArchiveService", ResponseNamespace="http://archiveservice.example/SmartRecord/ArchiveService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public void AddFileDataToRestoredCall(string username, string password, long recordedCall, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] recordedFileData) {
        this.Invoke("AddFileDataToRestoredCall", new object[] {
                    username,
                    password,
                    recordedCall,
                    recordedFileData});
    }
    
    public void AddFileDataToRestoredCallAsync(string username, string password, long recordedCall, byte[] recordedFileData) {
        this.AddFileDataToRestoredCallAsync(username, password, recordedCall, recordedFileData, null);
    }
    
    public void AddFileDataToRestoredCallAsync(string username, string password, long recordedCall, byte[] recordedFileData, object userState) {
        if ((this.AddFileDataToRestoredCallOperationCompleted == null)) {
            this.AddFileDataToRestoredCallOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddFileDataToRestoredCallOperationCompleted);
        }
        this.InvokeAsync("AddFileDataToRestoredCall", new object[] {
                    username,
                    password,
                    recordedCall,
                    recordedFileData}, this.AddFileDataToRestoredCallOperationCompleted, userState);
    }
    
    private void OnAddFileDataToRestoredCallOperationCompleted(object arg) {
        if ((this.AddFileDataToRestoredCallCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.AddFileDataToRestoredCallCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://archiveservice.example/SmartRecord/ArchiveService/AddArchive", RequestNamespace="http://archiveservice.example/SmartRecord/ArchiveService", ResponseNamespace="http://archiveservice.example/SmartRecord/ArchiveService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public int AddArchive(string username, string password, System.DateTime createDate, string archiveFileName, int itemCount, string md5Hash, bool isAdmin) {
        object[] results = this.Invoke("AddArchive", new object[] {
                    username,
                    password,
                    createDate,
                    archiveFileName,
                    itemCount,
                    md5Hash,
                    isAdmin});
        return ((int)(results[0]));
    }
    
    public void AddArchiveAsync(string username, string password, System.DateTime createDate, string archiveFileName, int itemCount, string md5Hash, bool isAdmin) {
        this.AddArchiveAsync(username, password, createDate, archiveFileName, itemCount, md5Hash, isAdmin, null);
    }
    
    public void AddArchiveAsync(string username, string password, System.DateTime createDate, string archiveFileName, int itemCount, string md5Hash, bool isAdmin, object userState) {
        if ((this.AddArchiveOperationCompleted == null)) {
            this.AddArchiveOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddArchiveOperationCompleted);
        }
        this.InvokeAsync("AddArchive", new object[] {
                    username,
                    password,
                    createDate,
                    archiveFileName,
                    itemCount,
                    md5Hash,
                    isAdmin}, this.AddArchiveOperationCompleted, userState);
    }
    
    private void OnAddArchiveOperationCompleted(object arg) {
        if ((this.AddArchiveCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.AddArchiveCompleted(this, new AddArchiveCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://archiveservice.example/SmartRecord/ArchiveService/UpdateArchiveLinkTable", RequestNamespace="http://archiveservice.example/SmartRecord/ArchiveService", ResponseNamespace="http://archiveservice.example/SmartRecord/ArchiveService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public bool UpdateArchiveLinkTable(string username, string password, int archiveID, ArchiveData[] archiveDataObject) {
        object[] results = this.Invoke("UpdateArchiveLinkTable", new object[] {
                    username,
                    password,
                    archiveID,
                    archiveDataObject});
        return ((bool)(results[0]));
    }
    
    public void UpdateArchiveLinkTableAsync(string username, string password, int archiveID, ArchiveData[] archiveDataObject) {
        this.UpdateArchiveLinkTableAsync(username, password, archiveID, archiveDataObject, null);
    }
    
    public void UpdateArchiveLinkTableAsync(string username, string password, int archiveID, ArchiveData[] archiveDataObject, object userState) {
        if ((this.UpdateArchiveLinkTableOperationCompleted == null)) {
            this.UpdateArchiveLinkTableOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateArchiveLinkTableOperationCompleted);
        }
        this.InvokeAsync("UpdateArchiveLinkTable", new object[] {
                    username,
                    password,
                    archiveID,
                    archiveDataObject}, this.UpdateArchiveLinkTableOperationCompleted, userState);
    }
    
    private void OnUpdateArchiveLinkTableOperationCompleted(object arg) {
        if ((this.UpdateArchiveLinkTableCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.UpdateArchiveLinkTableCompleted(this, new UpdateArchiveLinkTableCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://archiveservice.example/SmartRecord/ArchiveService/GetArchivedScreenRecording", RequestNamespace="http://archiveservice.example/SmartRecord/ArchiveService", ResponseNamespace="http://archiveservice.example/SmartRecord/ArchiveService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public ScreenRecordingForArchival GetArchivedScreenRecording(string username, string password, long callId, bool isAdmin) {
        object[] results = this.Invoke("GetArchivedScreenRecording", new object[] {
                    username,
                    password,
                    callId,
                    isAdmin});
        return ((ScreenRecordingForArchival)(results[0]));
    }
    
    public void GetArchivedScreenRecordingAsync(string username, string password, long callId, bool isAdmin) {
        this.GetArchivedScreenRecordingAsync(username, password, callId, isAdmin, null);
    }
    
    public void GetArchivedScreenRecordingAsync(string username, string password, long callId, bool isAdmin, object userState) {
        if ((this.GetArchivedScreenRecordingOperationCompleted == null)) {
            this.GetArchivedScreenRecordingOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetArchivedScreenRecordingOperationCompleted);
        }
        this.InvokeAsync("GetArchivedScreenRecording", new object[] {
                    username,
                    password,
                    callId,
                    isAdmin}, this.GetArchivedScreenRecordingOperationCompleted, userState);
    }
    
    private void OnGetArchivedScreenRecordingOperationCompleted(object arg) {
        if ((this.GetArchivedScreenRecordingCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetArchivedScreenRecordingCompleted(this, new GetArchivedScreenRecordingCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://archiveservice.example/SmartRecord/ArchiveService/GetArchivedScreenRecordingList", RequestNamespace="http://archiveservice.example/SmartRecord/ArchiveService", ResponseNamespace="http://archiveservice.example/SmartRecord/ArchiveService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public ScreenRecordingForArchival[] GetArchivedScreenRecordingList(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin) {
        object[] results = this.Invoke("GetArchivedScreenRecordingList", new object[] {
                    username,
                    password,
                    startDt,
                    endDt,
                    isAdmin});
        return ((ScreenRecordingForArchival[])(results[0]));
    }
    
    public void GetArchivedScreenRecordingListAsync(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin) {
        this.GetArchivedScreenRecordingListAsync(username, password, startDt, endDt, isAdmin, null);
    }
    
    public void GetArchivedScreenRecordingListAsync(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin, object userState) {
        if ((this.GetArchivedScreenRecordingListOperationCompleted == null)) {
            this.GetArchivedScreenRecordingListOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetArchivedScreenRecordingListOperationCompleted);
        }
        this.InvokeAsync("GetArchivedScreenRecordingList", new object[] {
                    username,
                    password,
                    startDt,
                    endDt,
                    isAdmin}, this.GetArchivedScreenRecordingListOperationCompleted, userState);
    }
    
    private void OnGetArchivedScreenRecordingListOperationCompleted(object arg) {
        if ((this.GetArchivedScreenRecordingListCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetArchivedScreenRecordingListCompleted(this, new GetArchivedScreenRecordingListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://archiveservice.example/SmartRecord/ArchiveService/GetMatchingScreenRecordingsCountAndMinMaxID", RequestNamespace="http://archiveservice.example/SmartRecord/ArchiveService", ResponseNamespace="http://archiveservice.example/SmartRecord/ArchiveService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public MatchingRecordCountAndMinMaxCallID[] GetMatchingScreenRecordingsCountAndMinMaxID(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin, bool showAlreadyArchivedCalls) {
        object[] results = this.Invoke("GetMatchingScreenRecordingsCountAndMinMaxID", new object[] {
                    username,
                    password,
                    startDt,
                    endDt,
                    isAdmin,
                    showAlreadyArchivedCalls});
        return ((MatchingRecordCountAndMinMaxCallID[])(results[0]));
    }
    
    public void GetMatchingScreenRecordingsCountAndMinMaxIDAsync(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin, bool showAlreadyArchivedCalls) {
        this.GetMatchingScreenRecordingsCountAndMinMaxIDAsync(username, password, startDt, endDt, isAdmin, showAlreadyArchivedCalls, null);
    }
    
    public void GetMatchingScreenRecordingsCountAndMinMaxIDAsync(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin, bool showAlreadyArchivedCalls, object userState) {
        if ((this.GetMatchingScreenRecordingsCountAndMinMaxIDOperationCompleted == null)) {
            this.GetMatchingScreenRecordingsCountAndMinMaxIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetMatchingScreenRecordingsCountAndMinMaxIDOperationCompleted);
        }
        this.InvokeAsync("GetMatchingScreenRecordingsCountAndMinMaxID", new object[] {
                    username,
                    password,
                    startDt,
                    endDt,
                    isAdmin,
                    showAlreadyArchivedCalls}, this.GetMatchingScreenRecordingsCountAndMinMaxIDOperationCompleted, userState);
    }
    
    private void OnGetMatchingScreenRecordingsCountAndMinMaxIDOperationCompleted(object arg) {
        if ((this.GetMatchingScreenRecordingsCountAndMinMaxIDCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetMatchingScreenRecordingsCountAndMinMaxIDCompleted(this, new GetMatchingScreenRecordingsCountAndMinMaxIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://archiveservice.example/SmartRecord/ArchiveService/GetScreenRecordingsToBeArchivedById", RequestNamespace="http://archiveservice.example/SmartRecord/ArchiveService", ResponseNamespace="http://archiveservice.example/SmartRecord/ArchiveService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public ScreenRecordingForArchival[] GetScreenRecordingsToBeArchivedById(string username, string password, bool isAdmin, long minScreenRecordingId, long maxScreenRecordingId) {
        object[] results = this.Invoke("GetScreenRecordingsToBeArchivedById", new object[] {
                    username,
                    password,
                    isAdmin,
                    minScreenRecordingId,
                    maxScreenRecordingId});
        return ((ScreenRecordingForArchival[])(results[0]));
    }
    
    public void GetScreenRecordingsToBeArchivedByIdAsync(string username, string password, bool isAdmin, long minScreenRecordingId, long maxScreenRecordingId) {
        this.GetScreenRecordingsToBeArchivedByIdAsync(username, password, isAdmin, minScreenRecordingId, maxScreenRecordingId, null);
    }
    
    public void GetScreenRecordingsToBeArchivedByIdAsync(string username, string password, bool isAdmin, long minScreenRecordingId, long maxScreenRecordingId, object userState) {
        if ((this.GetScreenRecordingsToBeArchivedByIdOperationCompleted == null)) {
            this.GetScreenRecordingsToBeArchivedByIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetScreenRecordingsToBeArchivedByIdOperationCompleted);
        }
        this.InvokeAsync("GetScreenRecordingsToBeArchivedById", new object[] {
                    username,
                    password,
                    isAdmin,
                    minScreenRecordingId,
                    maxScreenRecordingId}, this.GetScreenRecordingsToBeArchivedByIdOperationCompleted, userState);
    }
    
    private void OnGetScreenRecordingsToBeArchivedByIdOperationCompleted(object arg) {
        if ((this.GetScreenRecordingsToBeArchivedByIdCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetScreenRecordingsToBeArchivedByIdCompleted(this, new GetScreenRecordingsToBeArchivedByIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://archiveservice.example/SmartRecord/ArchiveService/GetScreenRecordingsToBeArchived", RequestNamespace="http://archiveservice.example/SmartRecord/ArchiveService", ResponseNamespace="http://archiveservice.example/SmartRecord/ArchiveService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public ScreenRecordingForArchival[] GetScreenRecordingsToBeArchived(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin) {
        object[] results = this.Invoke("GetScreenRecordingsToBeArchived", new object[] {
                    username,
                    password,
                    startDt,
                    endDt,
                    isAdmin});
        return ((ScreenRecordingForArchival[])(results[0]));
    }
    
    public void GetScreenRecordingsToBeArchivedAsync(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin) {
        this.GetScreenRecordingsToBeArchivedAsync(username, password, startDt, endDt, isAdmin, null);
    }
    
    public void GetScreenRecordingsToBeArchivedAsync(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin, object userState) {
        if ((this.GetScreenRecordingsToBeArchivedOperationCompleted == null)) {
            this.GetScreenRecordingsToBeArchivedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetScreenRecordingsToBeArchivedOperationCompleted);
        }
        this.InvokeAsync("GetScreenRecordingsToBeArchived", new object[] {
                    username,
                    password,
                    startDt,
                    endDt,
                    isAdmin}, this.GetScreenRecordingsToBeArchivedOperationCompleted, userState);
    }
    
    private void OnGetScreenRecordingsToBeArchivedOperationCompleted(object arg) {
        if ((this.GetScreenRecordingsToBeArchivedCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetScreenRecordingsToBeArchivedCompleted(this, new GetScreenRecordingsToBeArchivedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://archiveservice.example/SmartRecord/ArchiveService/GetMatchingSmsMessagesCountAndMinMaxIDs", RequestNamespace="http://archiveservice.example/SmartRecord/ArchiveService", ResponseNamespace="http://archiveservice.example/SmartRecord/ArchiveService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public MatchingRecordCountAndMinMaxMessageID[] GetMatchingSmsMessagesCountAndMinMaxIDs(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin, bool showAlreadyArchivedMessages, bool showAllMessagesInRecycleBin) {
        object[] results = this.Invoke("GetMatchingSmsMessagesCountAndMinMaxIDs", new object[] {
                    username,
                    password,
                    startDt,
                    endDt,
                    isAdmin,
                    showAlreadyArchivedMessages,
                    showAllMessagesInRecycleBin});
        return ((MatchingRecordCountAndMinMaxMessageID[])(results[0]));
    }
    
    public void GetMatchingSmsMessagesCountAndMinMaxIDsAsync(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin, bool showAlreadyArchivedMessages, bool showAllMessagesInRecycleBin) {
        this.GetMatchingSmsMessagesCountAndMinMaxIDsAsync(username, password, startDt, endDt, isAdmin, showAlreadyArchivedMessages, showAllMessagesInRecycleBin, null);
    }
    
    public void GetMatchingSmsMessagesCountAndMinMaxIDsAsync(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin, bool showAlreadyArchivedMessages, bool showAllMessagesInRecycleBin, object userState) {
        if ((this.GetMatchingSmsMessagesCountAndMinMaxIDsOperationCompleted == null)) {
            this.GetMatchingSmsMessagesCountAndMinMaxIDsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetMatchingSmsMessagesCountAndMinMaxIDsOperationCompleted);
        }
        this.InvokeAsync("GetMatchingSmsMessagesCountAndMinMaxIDs", new object[] {
                    username,
                    password,
                    startDt,
                    endDt,
                    isAdmin,
                    showAlreadyArchivedMessages,
                    showAllMessagesInRecycleBin}, this.GetMatchingSmsMessagesCountAndMinMaxIDsOperationCompleted, userState);
    }
    
    private void OnGetMatchingSmsMessagesCountAndMinMaxIDsOperationCompleted(object arg) {
        if ((this.GetMatchingSmsMessagesCountAndMinMaxIDsCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetMatchingSmsMessagesCountAndMinMaxIDsCompleted(this, new GetMatchingSmsMessagesCountAndMinMaxIDsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://archiveservice.example/SmartRecord/ArchiveService/GetAllSelectedMessagesToBeArchivedById", RequestNamespace="http://archiveservice.example/SmartRecord/ArchiveService", ResponseNamespace="http://archiveservice.example/SmartRecord/ArchiveService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public Message[] GetAllSelectedMessagesToBeArchivedById(string username, string password, bool isAdmin, System.DateTime startDt, System.DateTime endDt, long minSmsMessageId, long maxSmsMessageId, bool showAlreadyArchivedMessages, bool showAllMessagesInRecycleBin) {
        object[] results = this.Invoke("GetAllSelectedMessagesToBeArchivedById", new object[] {
                    username,
                    password,
                    isAdmin,
                    startDt,
                    endDt,
                    minSmsMessageId,
                    maxSmsMessageId,
                    showAlreadyArchivedMessages,
                    showAllMessagesInRecycleBin});
        return ((Message[])(results[0]));
    }
    
    public void GetAllSelectedMessagesToBeArchivedByIdAsync(string username, string password, bool isAdmin, System.DateTime startDt, System.DateTime endDt, long minSmsMessageId, long maxSmsMessageId, bool showAlreadyArchivedMessages, bool showAllMessagesInRecycleBin) {
        this.GetAllSelectedMessagesToBeArchivedByIdAsync(username, password, isAdmin, startDt, endDt, minSmsMessageId, maxSmsMessageId, showAlreadyArchivedMessages, showAllMessagesInRecycleBin, null);
    }
    
    public void GetAllSelectedMessagesToBeArchivedByIdAsync(string username, string password, bool isAdmin, System.DateTime startDt, System.DateTime endDt, long minSmsMessageId, long maxSmsMessageId, bool showAlreadyArchivedMessages, bool showAllMessagesInRecycleBin, object userState) {
        if ((this.GetAllSelectedMessagesToBeArchivedByIdOperationCompleted == null)) {
            this.GetAllSelectedMessagesToBeArchivedByIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAllSelectedMessagesToBeArchivedByIdOperationCompleted);
        }
        this.InvokeAsync("GetAllSelectedMessagesToBeArchivedById", new object[] {
                    username,
                    password,
                    isAdmin,
                    startDt,
                    endDt,
                    minSmsMessageId,
                    maxSmsMessageId,
                    showAlreadyArchivedMessages,
                    showAllMessagesInRecycleBin}, this.GetAllSelectedMessagesToBeArchivedByIdOperationCompleted, userState);
    }
    
    private void OnGetAllSelectedMessagesToBeArchivedByIdOperationCompleted(object arg) {
        if ((this.GetAllSelectedMessagesToBeArchivedByIdCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetAllSelectedMessagesToBeArchivedByIdCompleted(this, new GetAllSelectedMessagesToBeArchivedByIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://archiveservice.example/SmartRecord/ArchiveService/GetAllSelectedMessagesToBeArchived", RequestNamespace="http://archiveservice.example/SmartRecord/ArchiveService", ResponseNamespace="http://archiveservice.example/SmartRecord/ArchiveService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public Message[] GetAllSelectedMessagesToBeArchived(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin, bool showAlreadyArchivedMessages, bool showAllMessagesInRecycleBin) {
        object[] results = this.Invoke("GetAllSelectedMessagesToBeArchived", new object[] {
                    username,
                    password,
                    startDt,
                    endDt,
                    isAdmin,
                    showAlreadyArchivedMessages,
                    showAllMessagesInRecycleBin});
        return ((Message[])(results[0]));
    }
    
    public void GetAllSelectedMessagesToBeArchivedAsync(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin, bool showAlreadyArchivedMessages, bool showAllMessagesInRecycleBin) {
        this.GetAllSelectedMessagesToBeArchivedAsync(username, password, startDt, endDt, isAdmin, showAlreadyArchivedMessages, showAllMessagesInRecycleBin, null);
    }
    
    public void GetAllSelectedMessagesToBeArchivedAsync(string username, string password, System.DateTime startDt, System.DateTime endDt, bool isAdmin, bool showAlreadyArchivedMessages, bool showAllMessagesInRecycleBin, object userState) {
        if ((this.GetAllSelectedMessagesToBeArchivedOperationCompleted == null)) {
            this.GetAllSelectedMessagesToBeArchivedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAllSelectedMessagesToBeArchivedOperationCompleted);
        }
        this.InvokeAsync("GetAllSelectedMessagesToBeArchived", new object[] {
                    username,
                    password,
                    startDt,
                    endDt,
                    isAdmin,
                    showAlreadyArchivedMessages,
                    showAllMessagesInRecycleBin}, this.GetAllSelectedMessagesToBeArchivedOperationCompleted, userState);
    }
    
    private void OnGetAllSelectedMessagesToBeArchivedOperationCompleted(object arg) {
        if ((this.GetAllSelectedMessagesToBeArchivedCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetAllSelectedMessagesToBeArchivedCompleted(this, new GetAllSelectedMessagesToBeArchivedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://archiveservice.example/SmartRecord/ArchiveService/GetRelatedMessages", RequestNamespace="http://archiveservice.example/SmartRecord/ArchiveService", ResponseNamespace="http://archiveservice.example/SmartRecord/ArchiveService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public Message[] GetRelatedMessages(string username, string password, bool isAdmin, long messageId) {
        object[] results = this.Invoke("GetRelatedMessages", new object[] {
                    username,
                    password,
                    isAdmin,
                    messageId});
        return ((Message[])(results[0]));
    }
    
    public void GetRelatedMessagesAsync(string username, string password, bool isAdmin, long messageId) {
        this.GetRelatedMessagesAsync(username, password, isAdmin, messageId, null);
    }
    
    public void GetRelatedMessagesAsync(string username, string password, bool isAdmin, long messageId, object userState) {
        if ((this.GetRelatedMessagesOperationCompleted == null)) {
            this.GetRelatedMessagesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetRelatedMessagesOperationCompleted);
        }
        this.InvokeAsync("GetRelatedMessages", new object[] {
                    username,
                    password,
                    isAdmin,
                    messageId}, this.GetRelatedMessagesOperationCompleted, userState);
    }
    
    private void OnGetRelatedMessagesOperationCompleted(object arg) {
        if ((this.GetRelatedMessagesCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetRelatedMessagesCompleted(this, new GetRelatedMessagesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://archiveservice.example/SmartRecord/ArchiveService/GetAllSelectedMessageAttachmentsToBeArchived", RequestNamespace="http://archiveservice.example/SmartRecord/ArchiveService", ResponseNamespace="http://archiveservice.example/SmartRecord/ArchiveService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public MessageAttachment[] GetAllSelectedMessageAttachmentsToBeArchived(string username, string password, bool isAdmin, long messageId) {
        object[] results = this.Invoke("GetAllSelectedMessageAttachmentsToBeArchived", new object[] {
                    username,
                    password,
                    isAdmin,
                    messageId});
        return ((MessageAttachment[])(results[0]));
    }
    
    public void GetAllSelectedMessageAttachmentsToBeArchivedAsync(string username, string password, bool isAdmin, long messageId) {
        this.GetAllSelectedMessageAttachmentsToBeArchivedAsync(username, password, isAdmin, messageId, null);
    }
    
    public void GetAllSelectedMessageAttachmentsToBeArchivedAsync(string username, string password, bool isAdmin, long messageId, object userState) {
        if ((this.GetAllSelectedMessageAttachmentsToBeArchivedOperationCompleted == null)) {
            this.GetAllSelectedMessageAttachmentsToBeArchivedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAllSelectedMessageAttachmentsToBeArchivedOperationCompleted);
        }
        this.InvokeAsync("GetAllSelectedMessageAttachmentsToBeArchived", new object[] {
                    username,
                    password,
                    isAdmin,
                    messageId}, this.GetAllSelectedMessageAttachmentsToBeArchivedOperationCompleted, userState);
    }
    
    private void OnGetAllSelectedMessageAttachmentsToBeArchivedOperationCompleted(object arg) {
        if ((this.GetAllSelectedMessageAttachmentsToBeArchivedCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetAllSelectedMessageAttachmentsToBeArchivedCompleted(this, new GetAllSelectedMessageAttachmentsToBeArchivedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://archiveservice.example/SmartRecord/ArchiveService/GetAllSelectedSupplementalMessageContentToBeArchived", RequestNamespace="http://archiveservice.example/SmartRecord/ArchiveService", ResponseNamespace="http://archiveservice.example/SmartRecord/ArchiveService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public MessageContentSupWS[] GetAllSelectedSupplementalMessageContentToBeArchived(string username, string password, bool isAdmin, long messageId) {
        object[] results = this.Invoke("GetAllSelectedSupplementalMessageContentToBeArchived", new object[] {
                    username,
                    password,
                    isAdmin,
                    messageId});
        return ((MessageContentSupWS[])(results[0]));
    }
    
    public void GetAllSelectedSupplementalMessageContentToBeArchivedAsync(string username, string password, bool isAdmin, long messageId) {
        this.GetAllSelectedSupplementalMessageContentToBeArchivedAsync(username, password, isAdmin, messageId, null);
    }
    
    public void GetAllSelectedSupplementalMessageContentToBeArchivedAsync(string username, string password, bool isAdmin, long messageId, object userState) {
        if ((this.GetAllSelectedSupplementalMessageContentToBeArchivedOperationCompleted == null)) {
            this.GetAllSelectedSupplementalMessageContentToBeArchivedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAllSelectedSupplementalMessageContentToBeArchivedOperationCompleted);
        }
        this.InvokeAsync("GetAllSelectedSupplementalMessageContentToBeArchived", new object[] {
                    username,
                    password,
                    isAdmin,
                    messageId}, this.GetAllSelectedSupplementalMessageContentToBeArchivedOperationCompleted, userState);
    }
    
    private void OnGetAllSelectedSupplementalMessageContentToBeArchivedOperationCompleted(object arg) {
        if ((this.GetAllSelectedSupplementalMessageContentToBeArchivedCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetAllSelectedSupplementalMessageContentToBeArchivedCompleted(this, new GetAllSelectedSupplementalMessageContentToBeArchivedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://archiveservice.example/SmartRecord/ArchiveService/GetAllSelectedMessageCategoryLinkRecsToBeArchived", RequestNamespace="http://archiveservice.example/SmartRecord/ArchiveService", ResponseNamespace="http://archiveservice.example/SmartRecord/ArchiveService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public MessageCategoriesLink[] GetAllSelectedMessageCategoryLinkRecsToBeArchived(string username, string password, bool isAdmin, long messageId) {
        object[] results = this.Invoke("GetAllSelectedMessageCategoryLinkRecsToBeArchived", new object[] {
                    username,
                    password,
                    isAdmin,
                    messageId});
        return ((MessageCategoriesLink[])(results[0]));
    }
    
    public void GetAllSelectedMessageCategoryLinkRecsToBeArchivedAsync(string username, string password, bool isAdmin, long messageId) {
        this.GetAllSelectedMessageCategoryLinkRecsToBeArchivedAsync(username, password, isAdmin, messageId, null);
    }
    
    public void GetAllSelectedMessageCategoryLinkRecsToBeArchivedAsync(string username, string password, bool isAdmin, long messageId, object userState) {
        if ((this.GetAllSelectedMessageCategoryLinkRecsToBeArchivedOperationCompleted == null)) {
            this.GetAllSelectedMessageCategoryLinkRecsToBeArchivedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAllSelectedMessageCategoryLinkRecsToBeArchivedOperationCompleted);
        }
        this.InvokeAsync("GetAllSelectedMessageCategoryLinkRecsToBeArchived", new object[] {
                    username,
                    password,
                    isAdmin,
                    messageId}, this.GetAllSelectedMessageCategoryLinkRecsToBeArchivedOperationCompleted, userState);
    }
    
    private void OnGetAllSelectedMessageCategoryLinkRecsToBeArchivedOperationCompleted(object arg) {
        if ((this.GetAllSelectedMessageCategoryLinkRecsToBeArchivedCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetAllSelectedMessageCategoryLinkRecsToBeArchivedCompleted(this, new GetAllSelectedMessageCategoryLinkRecsToBeArchivedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    public new void CancelAsync(object userState) {
        base.CancelAsync(userState);
    }
    
    private bool IsLocalFileSystemWebService(string url) {
        if (((url == null) 
                    || (url == string.Empty))) {
            return false;
        }
        System.Uri wsUri = new System.Uri(url);
        if (((wsUri.Port >= 1024) 
                    && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
            return true;
        }
        return false;
    }
}
}
