using System.Windows.Forms;

namespace PelroNo
{
    public partial class SRIPArchiveClientForm
    {
        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof (SRIPArchiveClientForm));
            splitContainerMain = new System.Windows.Forms.SplitContainer();
            lblTimeZone = new System.Windows.Forms.Label();
            comboBoxTimeZoneList = new System.Windows.Forms.ComboBox();
            tabControlISOWriter = new System.Windows.Forms.TabControl();
            tabPageParameters = new System.Windows.Forms.TabPage();
            grpBoxAuthenticate = new System.Windows.Forms.GroupBox();
            pnlGrpBoxAuthenticate = new System.Windows.Forms.Panel();
            txtPassword = new System.Windows.Forms.TextBox();
            lblPassword = new System.Windows.Forms.Label();
            txtUserName = new System.Windows.Forms.TextBox();
            lblUserName = new System.Windows.Forms.Label();
            grpDateRange = new System.Windows.Forms.GroupBox();
            pnlDateRange = new System.Windows.Forms.Panel();
            chkBoxIncludeArchivedCalls = new System.Windows.Forms.CheckBox();
            dtpEndTime = new System.Windows.Forms.DateTimePicker();
            dtpStartTime = new System.Windows.Forms.DateTimePicker();
            chkBoxArchiveRecylceBin = new System.Windows.Forms.CheckBox();
            dtpEndDate = new System.Windows.Forms.DateTimePicker();
            lblStartDate = new System.Windows.Forms.Label();
            lblEndDate = new System.Windows.Forms.Label();
            dtpStartDate = new System.Windows.Forms.DateTimePicker();
            grpBoxImageDetails = new System.Windows.Forms.GroupBox();
            pnlImageDetails = new System.Windows.Forms.Panel();
            lblMediaOption = new System.Windows.Forms.Label();
            grpBoxCDOptions = new System.Windows.Forms.GroupBox();
            radioBtnOther = new System.Windows.Forms.RadioButton();
            radioBtnCD = new System.Windows.Forms.RadioButton();
            radioBtnDVD = new System.Windows.Forms.RadioButton();
            txtMediaVolumeName = new System.Windows.Forms.TextBox();
            lblMediaVolumeName = new System.Windows.Forms.Label();
            btnSaveLocation = new System.Windows.Forms.Button();
            txtOutputLocation = new System.Windows.Forms.TextBox();
            lblLocation = new System.Windows.Forms.Label();
            tabPageConfig = new System.Windows.Forms.TabPage();
            grpBoxSettings = new System.Windows.Forms.GroupBox();
            grpBoxDiagnostics = new System.Windows.Forms.GroupBox();
            panel1 = new System.Windows.Forms.Panel();
            lblNrOfFilesDownloaded = new System.Windows.Forms.Label();
            nudConcurrentFileDownload = new System.Windows.Forms.NumericUpDown();
            nudConnections = new System.Windows.Forms.NumericUpDown();
            lblNrOfConnections = new System.Windows.Forms.Label();
            nudNumberOfCPUs = new System.Windows.Forms.NumericUpDown();
            lblNrOfCPUs = new System.Windows.Forms.Label();
            screenRecordingOptionsSrf = new System.Windows.Forms.RadioButton();
            screenRecordingOptionsZip = new System.Windows.Forms.RadioButton();
            chkBoxDoNotDownloadedVideoCallFiles = new System.Windows.Forms.CheckBox();
            chkBoxDoNotDeleteDownloadedFiles = new System.Windows.Forms.CheckBox();
            chkBoxDoNotUpdateArchiveTables = new System.Windows.Forms.CheckBox();
            chkBoxDoNotCreateISOImage = new System.Windows.Forms.CheckBox();
            chkBoxDoNotDownloadScreenRecordingFiles = new System.Windows.Forms.CheckBox();
            txtDefCustomFileName = new System.Windows.Forms.TextBox();
            txtDefISODirectoryLayout = new System.Windows.Forms.TextBox();
            txtDefWebServiceURL = new System.Windows.Forms.TextBox();
            lblCustomFileName = new System.Windows.Forms.Label();
            txtCustomFileName = new System.Windows.Forms.TextBox();
            lblISOFileStructure = new System.Windows.Forms.Label();
            txtISODirectoryLayout = new System.Windows.Forms.TextBox();
            lblWebServiceURL = new System.Windows.Forms.Label();
            txtWebServiceURL = new System.Windows.Forms.TextBox();
            tabPageIndexViewer = new System.Windows.Forms.TabPage();
            grpBoxIndexContents = new System.Windows.Forms.GroupBox();
            _dgISOContentView = new System.Windows.Forms.DataGridView();
            UploadCall = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            recordedFileNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewLinkColumn();
            extnNumberDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            callDateTimeDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            fromNumberDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            FromCallerID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            toNumberDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ToCallerID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            durationDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            StorageSize = new System.Windows.Forms.DataGridViewTextBoxColumn();
            locationDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            commentsDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            md5HashDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            userNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            callIDDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ExtensionId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            DirectionFlag = new System.Windows.Forms.DataGridViewTextBoxColumn();
            LocLookupDisplay = new System.Windows.Forms.DataGridViewTextBoxColumn();
            VideoCallZipFileName = new System.Windows.Forms.DataGridViewLinkColumn();
            ScreenRecordingFileName = new System.Windows.Forms.DataGridViewLinkColumn();
            RecordingId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            RecordingGuid = new System.Windows.Forms.DataGridViewTextBoxColumn();
            AudioPosition = new System.Windows.Forms.DataGridViewTextBoxColumn();
            StartPos = new System.Windows.Forms.DataGridViewTextBoxColumn();
            EndPos = new System.Windows.Forms.DataGridViewTextBoxColumn();
            _recordedCallsBindingSource = new System.Windows.Forms.BindingSource(components);
            _recordedCallsBindingNavigator = new System.Windows.Forms.BindingNavigator(components);
            bindingNavigatorCountItem = new System.Windows.Forms.ToolStripLabel();
            bindingNavigatorMoveFirstItem = new System.Windows.Forms.ToolStripButton();
            bindingNavigatorMovePreviousItem = new System.Windows.Forms.ToolStripButton();
            bindingNavigatorSeparator = new System.Windows.Forms.ToolStripSeparator();
            bindingNavigatorPositionItem = new System.Windows.Forms.ToolStripTextBox();
            bindingNavigatorSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            bindingNavigatorMoveNextItem = new System.Windows.Forms.ToolStripButton();
            bindingNavigatorMoveLastItem = new System.Windows.Forms.ToolStripButton();
            bindingNavigatorSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            toolStripLabelSearchText = new System.Windows.Forms.ToolStripLabel();
            toolStripComboBoxColumnNames = new System.Windows.Forms.ToolStripComboBox();
            toolStripLabelSearchCriteria = new System.Windows.Forms.ToolStripLabel();
            toolStripTextBoxFilter = new System.Windows.Forms.ToolStripTextBox();
            grpBoxISOFile = new System.Windows.Forms.GroupBox();
            btnISOReaderOutputDir = new System.Windows.Forms.Button();
            lblISOFileReaderOutput = new System.Windows.Forms.Label();
            lblISOFileReaderInput = new System.Windows.Forms.Label();
            txtISOFileReaderOutputDir = new System.Windows.Forms.TextBox();
            btnISOFileLoad = new System.Windows.Forms.Button();
            btnISOFileBrowse = new System.Windows.Forms.Button();
            txtISOFile = new System.Windows.Forms.TextBox();
            tabPageMessageViewer = new System.Windows.Forms.TabPage();
            splitContainerMessageView = new System.Windows.Forms.SplitContainer();
            grpBoxMessages = new System.Windows.Forms.GroupBox();
            _messagessBindingNavigator = new System.Windows.Forms.BindingNavigator(components);
            _messagesBindingSource = new System.Windows.Forms.BindingSource(components);
            bindingNavigatorCountItem1 = new System.Windows.Forms.ToolStripLabel();
            bindingNavigatorMoveFirstItem1 = new System.Windows.Forms.ToolStripButton();
            bindingNavigatorMovePreviousItem1 = new System.Windows.Forms.ToolStripButton();
            bindingNavigatorSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            bindingNavigatorPositionItem1 = new System.Windows.Forms.ToolStripTextBox();
            bindingNavigatorSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            bindingNavigatorMoveNextItem1 = new System.Windows.Forms.ToolStripButton();
            bindingNavigatorMoveLastItem1 = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            _messagesTsPagesLabel = new System.Windows.Forms.ToolStripLabel();
            toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            _messagesTsFirstBtn = new System.Windows.Forms.ToolStripButton();
            _messagesTsNextBtn = new System.Windows.Forms.ToolStripButton();
            _messagesTsPreviousBtn = new System.Windows.Forms.ToolStripButton();
            _messagesTsLastBtn = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            _tsbGoToPageText = new System.Windows.Forms.ToolStripLabel();
            _messagesTsGoToPageTextBox = new System.Windows.Forms.ToolStripTextBox();
            toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            _tsbSearchText = new System.Windows.Forms.ToolStripLabel();
            _tsbSearchDDL = new System.Windows.Forms.ToolStripComboBox();
            _tsbForText = new System.Windows.Forms.ToolStripLabel();
            _messagesTsSearchForTextBox = new System.Windows.Forms.ToolStripTextBox();
            _dgvMessages = new System.Windows.Forms.DataGridView();
            directionFlagDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            messageIDDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            extnNumberDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            messageContentDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            dayOfWeekDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            messageTimeDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            fromNumberDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            fromNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            toNumberDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            toNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            relatedMessagesCountDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            convertedMessageTimeDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            dateStringDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            timeStringDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            numberStringDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            extensionsRidDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            messageGuidDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            extensionIdDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            dialogIdDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            externalDialogIdDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            fromDisplayDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            toDisplayDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            encryptedMessageIDDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            timeZoneDisplayNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            timeStringMinutesDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            hasMessageContentDataGridViewCheckBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            commentsDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            categoryIDDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            categoryNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            categoryIconUrlDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            messageExpiresDataGridViewCheckBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            toDeleteDataGridViewCheckBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            mD5HashDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            encryptionKeyIdDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            syncStatusDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            messageAttachmentLinksDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            messageLinkWithRelatedDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            messageLinkWithoutRelatedDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            messageContentForEmailBodyDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            messageContentForEmailBodyWithLinkDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            splitContainerRelatedDetails = new System.Windows.Forms.SplitContainer();
            grpBoxConversation = new System.Windows.Forms.GroupBox();
            _dgvRelatedMessages = new System.Windows.Forms.DataGridView();
            messageIDDataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            directionFlagDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            messageTimeDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            fromDisplayDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            messageContentDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            encryptedMessageIDDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            timeStringDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            messageGuidDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            timeStringMinutesDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            timeZoneDisplayNameDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            uploadMessagesDataGridViewCheckBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            convertedMessageTimeDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            dayOfWeekDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            dateStringDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            extnNumberDataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            numberStringDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            extensionsRidDataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            extensionIdDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            dialogIdDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            externalDialogIdDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            fromNumberDataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            toNumberDataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            fromNameDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            toNameDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            toDisplayDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            hasMessageContentDataGridViewCheckBoxColumn1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            commentsDataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            categoryIDDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            categoryNameDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            categoryIconUrlDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            relatedMessagesCountDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            messageExpiresDataGridViewCheckBoxColumn1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            toDeleteDataGridViewCheckBoxColumn1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            mD5HashDataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            encryptionKeyIdDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            syncStatusDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            messageAttachmentLinksDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            messageLinkWithRelatedDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            messageLinkWithoutRelatedDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            messageContentForEmailBodyDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            messageContentForEmailBodyWithLinkDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            _relatedMessagesBindingSource = new System.Windows.Forms.BindingSource(components);
            grpBoxAttachments = new System.Windows.Forms.GroupBox();
            _dgvMessageAttachments = new System.Windows.Forms.DataGridView();
            messageIdDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            messageAttachmentFileLocationDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewLinkColumn();
            originalFilenameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            storageSizeDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            fileSizeInMBDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            mD5HashDataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            messageAttachmentIDDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            encryptedMessageAttachmentIDDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            uploadMessageAttachmentDataGridViewCheckBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            contentLengthDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            hasMessageAttachmentFileLocationDataGridViewCheckBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            extensionsRidDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            messageAttachmentPathDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            _messageAttachmentBindingSource = new System.Windows.Forms.BindingSource(components);
            tabPageDocumentation = new System.Windows.Forms.TabPage();
            richTextBoxDocumentation = new System.Windows.Forms.RichTextBox();
            btnCopyText = new System.Windows.Forms.Button();
            btnSelectAll = new System.Windows.Forms.Button();
            grpBoxStatus = new System.Windows.Forms.GroupBox();
            txtBoxStatus = new System.Windows.Forms.TextBox();
            btnBeginAllArcProcesses = new System.Windows.Forms.Button();
            _fbDlg = new System.Windows.Forms.FolderBrowserDialog();
            _statusArchiveClientForm = new System.Windows.Forms.StatusStrip();
            toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            _ofDlg = new System.Windows.Forms.OpenFileDialog();
            _errProvider = new System.Windows.Forms.ErrorProvider(components);
            _arcToolTips = new System.Windows.Forms.ToolTip(components);
            indexLayoutMessagesCSVBindingSource = new System.Windows.Forms.BindingSource(components);
            chkBoxDoNotIncludeFilesWithoutMD5 = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize) (splitContainerMain)).BeginInit();
            splitContainerMain.Panel1.SuspendLayout();
            splitContainerMain.Panel2.SuspendLayout();
            splitContainerMain.SuspendLayout();
            tabControlISOWriter.SuspendLayout();
            tabPageParameters.SuspendLayout();
            grpBoxAuthenticate.SuspendLayout();
            pnlGrpBoxAuthenticate.SuspendLayout();
            grpDateRange.SuspendLayout();
            pnlDateRange.SuspendLayout();
            grpBoxImageDetails.SuspendLayout();
            pnlImageDetails.SuspendLayout();
            grpBoxCDOptions.SuspendLayout();
            tabPageConfig.SuspendLayout();
            grpBoxSettings.SuspendLayout();
            grpBoxDiagnostics.SuspendLayout();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (nudConcurrentFileDownload)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (nudConnections)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (nudNumberOfCPUs)).BeginInit();
            tabPageIndexViewer.SuspendLayout();
            grpBoxIndexContents.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (_dgISOContentView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (_recordedCallsBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (_recordedCallsBindingNavigator)).BeginInit();
            _recordedCallsBindingNavigator.SuspendLayout();
            grpBoxISOFile.SuspendLayout();
            tabPageMessageViewer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (splitContainerMessageView)).BeginInit();
            splitContainerMessageView.Panel1.SuspendLayout();
            splitContainerMessageView.Panel2.SuspendLayout();
            splitContainerMessageView.SuspendLayout();
            grpBoxMessages.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (_messagessBindingNavigator)).BeginInit();
            _messagessBindingNavigator.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (_messagesBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (_dgvMessages)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (splitContainerRelatedDetails)).BeginInit();
            splitContainerRelatedDetails.Panel1.SuspendLayout();
            splitContainerRelatedDetails.Panel2.SuspendLayout();
            splitContainerRelatedDetails.SuspendLayout();
            grpBoxConversation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (_dgvRelatedMessages)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (_relatedMessagesBindingSource)).BeginInit();
            grpBoxAttachments.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (_dgvMessageAttachments)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (_messageAttachmentBindingSource)).BeginInit();
            tabPageDocumentation.SuspendLayout();
            grpBoxStatus.SuspendLayout();
            _statusArchiveClientForm.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (_errProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (indexLayoutMessagesCSVBindingSource)).BeginInit();
            SuspendLayout();
            // 
            // splitContainerMain
            // 
            resources.ApplyResources(splitContainerMain, "splitContainerMain");
            splitContainerMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            splitContainerMain.Name = "splitContainerMain";
            // 
            // splitContainerMain.Panel1
            // 
            splitContainerMain.Panel1.Controls.Add(lblTimeZone);
            splitContainerMain.Panel1.Controls.Add(comboBoxTimeZoneList);
            splitContainerMain.Panel1.Controls.Add(tabControlISOWriter);
            // 
            // splitContainerMain.Panel2
            // 
            splitContainerMain.Panel2.Controls.Add(btnCopyText);
            splitContainerMain.Panel2.Controls.Add(btnSelectAll);
            splitContainerMain.Panel2.Controls.Add(grpBoxStatus);
            splitContainerMain.Panel2.Controls.Add(btnBeginAllArcProcesses);
            splitContainerMain.TabStop = false;
            // 
            // lblTimeZone
            // 
            resources.ApplyResources(lblTimeZone, "lblTimeZone");
            lblTimeZone.Name = "lblTimeZone";
            // 
            // comboBoxTimeZoneList
            // 
            comboBoxTimeZoneList.FormattingEnabled = true;
            resources.ApplyResources(comboBoxTimeZoneList, "comboBoxTimeZoneList");
            comboBoxTimeZoneList.Name = "comboBoxTimeZoneList";
            comboBoxTimeZoneList.SelectedIndexChanged += ComboBoxTimeZoneListSelectedIndexChanged;
            // 
            // tabControlISOWriter
            // 
            resources.ApplyResources(tabControlISOWriter, "tabControlISOWriter");
            tabControlISOWriter.Controls.Add(tabPageParameters);
            tabControlISOWriter.Controls.Add(tabPageConfig);
            tabControlISOWriter.Controls.Add(tabPageIndexViewer);
            tabControlISOWriter.Controls.Add(tabPageMessageViewer);
            tabControlISOWriter.Controls.Add(tabPageDocumentation);
            tabControlISOWriter.Name = "tabControlISOWriter";
            tabControlISOWriter.SelectedIndex = 0;
            tabControlISOWriter.SelectedIndexChanged += TabControlISOWriterSelectedIndexChanged;
            // 
            // tabPageParameters
            // 
            tabPageParameters.Controls.Add(grpBoxAuthenticate);
            tabPageParameters.Controls.Add(grpDateRange);
            tabPageParameters.Controls.Add(grpBoxImageDetails);
            resources.ApplyResources(tabPageParameters, "tabPageParameters");
            tabPageParameters.Name = "tabPageParameters";
            tabPageParameters.UseVisualStyleBackColor = true;
            // 
            // grpBoxAuthenticate
            // 
            grpBoxAuthenticate.Controls.Add(pnlGrpBoxAuthenticate);
            resources.ApplyResources(grpBoxAuthenticate, "grpBoxAuthenticate");
            grpBoxAuthenticate.Name = "grpBoxAuthenticate";
            grpBoxAuthenticate.TabStop = false;
            // 
            // pnlGrpBoxAuthenticate
            // 
            pnlGrpBoxAuthenticate.Controls.Add(txtPassword);
            pnlGrpBoxAuthenticate.Controls.Add(lblPassword);
            pnlGrpBoxAuthenticate.Controls.Add(txtUserName);
            pnlGrpBoxAuthenticate.Controls.Add(lblUserName);
            resources.ApplyResources(pnlGrpBoxAuthenticate, "pnlGrpBoxAuthenticate");
            pnlGrpBoxAuthenticate.Name = "pnlGrpBoxAuthenticate";
            // 
            // txtPassword
            // 
            resources.ApplyResources(txtPassword, "txtPassword");
            txtPassword.Name = "txtPassword";
            txtPassword.TextChanged += TxtPasswordTextChanged;
            txtPassword.Validated += TxtPasswordValidated;
            // 
            // lblPassword
            // 
            resources.ApplyResources(lblPassword, "lblPassword");
            lblPassword.Name = "lblPassword";
            // 
            // txtUserName
            // 
            resources.ApplyResources(txtUserName, "txtUserName");
            txtUserName.Name = "txtUserName";
            txtUserName.TextChanged += TxtUserNameTextChanged;
            txtUserName.Validated += TxtUserNameValidated;
            // 
            // lblUserName
            // 
            resources.ApplyResources(lblUserName, "lblUserName");
            lblUserName.Name = "lblUserName";
            // 
            // grpDateRange
            // 
            grpDateRange.Controls.Add(pnlDateRange);
            resources.ApplyResources(grpDateRange, "grpDateRange");
            grpDateRange.Name = "grpDateRange";
            grpDateRange.TabStop = false;
            // 
            // pnlDateRange
            // 
            pnlDateRange.Controls.Add(chkBoxIncludeArchivedCalls);
            pnlDateRange.Controls.Add(dtpEndTime);
            pnlDateRange.Controls.Add(dtpStartTime);
            pnlDateRange.Controls.Add(chkBoxArchiveRecylceBin);
            pnlDateRange.Controls.Add(dtpEndDate);
            pnlDateRange.Controls.Add(lblStartDate);
            pnlDateRange.Controls.Add(lblEndDate);
            pnlDateRange.Controls.Add(dtpStartDate);
            resources.ApplyResources(pnlDateRange, "pnlDateRange");
            pnlDateRange.Name = "pnlDateRange";
            // 
            // chkBoxIncludeArchivedCalls
            // 
            resources.ApplyResources(chkBoxIncludeArchivedCalls, "chkBoxIncludeArchivedCalls");
            chkBoxIncludeArchivedCalls.Name = "chkBoxIncludeArchivedCalls";
            chkBoxIncludeArchivedCalls.UseVisualStyleBackColor = true;
            chkBoxIncludeArchivedCalls.CheckedChanged += ChkBoxIncludeArchivedCallsCheckedChanged;
            // 
            // dtpEndTime
            // 
            resources.ApplyResources(dtpEndTime, "dtpEndTime");
            dtpEndTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            dtpEndTime.Name = "dtpEndTime";
            dtpEndTime.ShowUpDown = true;
            dtpEndTime.ValueChanged += DtpEndTimeValueChanged;
            dtpEndTime.Validated += DtpEndTimeValidated;
            // 
            // dtpStartTime
            // 
            resources.ApplyResources(dtpStartTime, "dtpStartTime");
            dtpStartTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            dtpStartTime.Name = "dtpStartTime";
            dtpStartTime.ShowUpDown = true;
            dtpStartTime.ValueChanged += DtpStartTimeValueChanged;
            dtpStartTime.Validated += DtpStartTimeValidated;
            // 
            // chkBoxArchiveRecylceBin
            // 
            resources.ApplyResources(chkBoxArchiveRecylceBin, "chkBoxArchiveRecylceBin");
            chkBoxArchiveRecylceBin.Name = "chkBoxArchiveRecylceBin";
            chkBoxArchiveRecylceBin.UseVisualStyleBackColor = true;
            chkBoxArchiveRecylceBin.CheckedChanged += ChkBoxArchiveRecylceBinCheckedChanged;
            // 
            // dtpEndDate
            // 
            resources.ApplyResources(dtpEndDate, "dtpEndDate");
            dtpEndDate.MinDate = new System.DateTime(2001, 1, 1, 0, 0, 0, 0);
            dtpEndDate.Name = "dtpEndDate";
            dtpEndDate.ValueChanged += DtpEndDateValueChanged;
            dtpEndDate.Validated += DtpEndDateValidated;
            // 
            // lblStartDate
            // 
            resources.ApplyResources(lblStartDate, "lblStartDate");
            lblStartDate.Name = "lblStartDate";
            // 
            // lblEndDate
            // 
            resources.ApplyResources(lblEndDate, "lblEndDate");
            lblEndDate.Name = "lblEndDate";
            // 
            // dtpStartDate
            // 
            resources.ApplyResources(dtpStartDate, "dtpStartDate");
            dtpStartDate.MinDate = new System.DateTime(2001, 1, 1, 0, 0, 0, 0);
            dtpStartDate.Name = "dtpStartDate";
            dtpStartDate.ValueChanged += DtpStartDateValueChanged;
            dtpStartDate.Validated += DtpStartDateValidated;
            // 
            // grpBoxImageDetails
            // 
            grpBoxImageDetails.Controls.Add(pnlImageDetails);
            resources.ApplyResources(grpBoxImageDetails, "grpBoxImageDetails");
            grpBoxImageDetails.Name = "grpBoxImageDetails";
            grpBoxImageDetails.TabStop = false;
            // 
            // pnlImageDetails
            // 
            pnlImageDetails.Controls.Add(lblMediaOption);
            pnlImageDetails.Controls.Add(grpBoxCDOptions);
            pnlImageDetails.Controls.Add(txtMediaVolumeName);
            pnlImageDetails.Controls.Add(lblMediaVolumeName);
            pnlImageDetails.Controls.Add(btnSaveLocation);
            pnlImageDetails.Controls.Add(txtOutputLocation);
            pnlImageDetails.Controls.Add(lblLocation);
            resources.ApplyResources(pnlImageDetails, "pnlImageDetails");
            pnlImageDetails.Name = "pnlImageDetails";
            // 
            // lblMediaOption
            // 
            resources.ApplyResources(lblMediaOption, "lblMediaOption");
            lblMediaOption.Name = "lblMediaOption";
            // 
            // grpBoxCDOptions
            // 
            grpBoxCDOptions.Controls.Add(radioBtnOther);
            grpBoxCDOptions.Controls.Add(radioBtnCD);
            grpBoxCDOptions.Controls.Add(radioBtnDVD);
            resources.ApplyResources(grpBoxCDOptions, "grpBoxCDOptions");
            grpBoxCDOptions.Name = "grpBoxCDOptions";
            grpBoxCDOptions.TabStop = false;
            // 
            // radioBtnOther
            // 
            resources.ApplyResources(radioBtnOther, "radioBtnOther");
            radioBtnOther.Name = "radioBtnOther";
            radioBtnOther.TabStop = true;
            radioBtnOther.UseVisualStyleBackColor = true;
            radioBtnOther.CheckedChanged += RadioBtnOtherCheckedChanged;
            // 
            // radioBtnCD
            // 
            resources.ApplyResources(radioBtnCD, "radioBtnCD");
            radioBtnCD.Checked = true;
            radioBtnCD.Name = "radioBtnCD";
            radioBtnCD.TabStop = true;
            radioBtnCD.UseVisualStyleBackColor = true;
            radioBtnCD.CheckedChanged += RadioBtnCDCheckedChanged;
            // 
            // radioBtnDVD
            // 
            resources.ApplyResources(radioBtnDVD, "radioBtnDVD");
            radioBtnDVD.Name = "radioBtnDVD";
            radioBtnDVD.UseVisualStyleBackColor = true;
            radioBtnDVD.CheckedChanged += RadioBtnDvdCheckedChanged;
            // 
            // txtMediaVolumeName
            // 
            resources.ApplyResources(txtMediaVolumeName, "txtMediaVolumeName");
            txtMediaVolumeName.Name = "txtMediaVolumeName";
            txtMediaVolumeName.TextChanged += TxtMediaVolumeNameTextChanged;
            txtMediaVolumeName.Validated += TxtMediaVolumeNameValidated;
            // 
            // lblMediaVolumeName
            // 
            resources.ApplyResources(lblMediaVolumeName, "lblMediaVolumeName");
            lblMediaVolumeName.Name = "lblMediaVolumeName";
            // 
            // btnSaveLocation
            // 
            resources.ApplyResources(btnSaveLocation, "btnSaveLocation");
            btnSaveLocation.Name = "btnSaveLocation";
            btnSaveLocation.UseVisualStyleBackColor = true;
            btnSaveLocation.Click += BtnSaveLocationClick;
            // 
            // txtOutputLocation
            // 
            resources.ApplyResources(txtOutputLocation, "txtOutputLocation");
            txtOutputLocation.Name = "txtOutputLocation";
            txtOutputLocation.TextChanged += TxtOutputLocationTextChanged;
            txtOutputLocation.Validated += TxtOutputLocationValidated;
            // 
            // lblLocation
            // 
            resources.ApplyResources(lblLocation, "lblLocation");
            lblLocation.Name = "lblLocation";
            // 
            // tabPageConfig
            // 
            tabPageConfig.Controls.Add(grpBoxSettings);
            resources.ApplyResources(tabPageConfig, "tabPageConfig");
            tabPageConfig.Name = "tabPageConfig";
            tabPageConfig.UseVisualStyleBackColor = true;
            // 
            // grpBoxSettings
            // 
            grpBoxSettings.Controls.Add(grpBoxDiagnostics);
            grpBoxSettings.Controls.Add(txtDefCustomFileName);
            grpBoxSettings.Controls.Add(txtDefISODirectoryLayout);
            grpBoxSettings.Controls.Add(txtDefWebServiceURL);
            grpBoxSettings.Controls.Add(lblCustomFileName);
            grpBoxSettings.Controls.Add(txtCustomFileName);
            grpBoxSettings.Controls.Add(lblISOFileStructure);
            grpBoxSettings.Controls.Add(txtISODirectoryLayout);
            grpBoxSettings.Controls.Add(lblWebServiceURL);
            grpBoxSettings.Controls.Add(txtWebServiceURL);
            resources.ApplyResources(grpBoxSettings, "grpBoxSettings");
            grpBoxSettings.Name = "grpBoxSettings";
            grpBoxSettings.TabStop = false;
            // 
            // grpBoxDiagnostics
            // 
            grpBoxDiagnostics.Controls.Add(panel1);
            resources.ApplyResources(grpBoxDiagnostics, "grpBoxDiagnostics");
            grpBoxDiagnostics.Name = "grpBoxDiagnostics";
            grpBoxDiagnostics.TabStop = false;
            // 
            // panel1
            // 
            panel1.Controls.Add(chkBoxDoNotIncludeFilesWithoutMD5);
            panel1.Controls.Add(lblNrOfFilesDownloaded);
            panel1.Controls.Add(nudConcurrentFileDownload);
            panel1.Controls.Add(nudConnections);
            panel1.Controls.Add(lblNrOfConnections);
            panel1.Controls.Add(nudNumberOfCPUs);
            panel1.Controls.Add(lblNrOfCPUs);
            panel1.Controls.Add(screenRecordingOptionsSrf);
            panel1.Controls.Add(screenRecordingOptionsZip);
            panel1.Controls.Add(chkBoxDoNotDownloadedVideoCallFiles);
            panel1.Controls.Add(chkBoxDoNotDeleteDownloadedFiles);
            panel1.Controls.Add(chkBoxDoNotUpdateArchiveTables);
            panel1.Controls.Add(chkBoxDoNotCreateISOImage);
            panel1.Controls.Add(chkBoxDoNotDownloadScreenRecordingFiles);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // lblNrOfFilesDownloaded
            // 
            resources.ApplyResources(lblNrOfFilesDownloaded, "lblNrOfFilesDownloaded");
            lblNrOfFilesDownloaded.Name = "lblNrOfFilesDownloaded";
            // 
            // nudConcurrentFileDownload
            // 
            resources.ApplyResources(nudConcurrentFileDownload, "nudConcurrentFileDownload");
            System.Windows.Forms.NumericUpDown nudConcurrentFileDownload1 = nudConcurrentFileDownload;
            int[] nudConcurrentFileDownload2 = new int[4];
            nudConcurrentFileDownload2[0] = 9;
            nudConcurrentFileDownload1.Maximum = new decimal(nudConcurrentFileDownload2);
            System.Windows.Forms.NumericUpDown nudConcurrentFileDownload3 = nudConcurrentFileDownload;
            int[] nudConcurrentFileDownload4 = new int[4];
            nudConcurrentFileDownload4[0] = 2;
            nudConcurrentFileDownload3.Minimum = new decimal(nudConcurrentFileDownload4);
            nudConcurrentFileDownload.Name = "nudConcurrentFileDownload";
            System.Windows.Forms.NumericUpDown nudConcurrentFileDownload5 = nudConcurrentFileDownload;
            int[] nudConcurrentFileDownload6 = new int[4];
            nudConcurrentFileDownload6[0] = 2;
            nudConcurrentFileDownload5.Value = new decimal(nudConcurrentFileDownload6);
            nudConcurrentFileDownload.ValueChanged += NudMultiFileDownloadValueChanged;
            // 
            // nudConnections
            // 
            resources.ApplyResources(nudConnections, "nudConnections");
            System.Windows.Forms.NumericUpDown nudConnections1 = nudConnections;
            int[] nudConnections2 = new int[4];
            nudConnections2[0] = 2;
            nudConnections1.Increment = new decimal(nudConnections2);
            System.Windows.Forms.NumericUpDown nudConnections3 = nudConnections;
            int[] nudConnections4 = new int[4];
            nudConnections4[0] = 9;
            nudConnections3.Maximum = new decimal(nudConnections4);
            System.Windows.Forms.NumericUpDown nudConnections5 = nudConnections;
            int[] nudConnections6 = new int[4];
            nudConnections6[0] = 2;
            nudConnections5.Minimum = new decimal(nudConnections6);
            nudConnections.Name = "nudConnections";
            System.Windows.Forms.NumericUpDown nudConnections7 = nudConnections;
            int[] nudConnections8 = new int[4];
            nudConnections8[0] = 2;
            nudConnections7.Value = new decimal(nudConnections8);
            nudConnections.ValueChanged += NudConnectionsValueChanged;
            // 
            // lblNrOfConnections
            // 
            resources.ApplyResources(lblNrOfConnections, "lblNrOfConnections");
            lblNrOfConnections.Name = "lblNrOfConnections";
            // 
            // nudNumberOfCPUs
            // 
            resources.ApplyResources(nudNumberOfCPUs, "nudNumberOfCPUs");
            System.Windows.Forms.NumericUpDown nudNumberOfCPUs1 = nudNumberOfCPUs;
            int[] nudNumberOfCPUs2 = new int[4];
            nudNumberOfCPUs2[0] = 9;
            nudNumberOfCPUs1.Maximum = new decimal(nudNumberOfCPUs2);
            System.Windows.Forms.NumericUpDown nudNumberOfCPUs3 = nudNumberOfCPUs;
            int[] nudNumberOfCPUs4 = new int[4];
            nudNumberOfCPUs4[0] = 2;
            nudNumberOfCPUs3.Minimum = new decimal(nudNumberOfCPUs4);
            nudNumberOfCPUs.Name = "nudNumberOfCPUs";
            System.Windows.Forms.NumericUpDown nudNumberOfCPUs5 = nudNumberOfCPUs;
            int[] nudNumberOfCPUs6 = new int[4];
            nudNumberOfCPUs6[0] = 2;
            nudNumberOfCPUs5.Value = new decimal(nudNumberOfCPUs6);
            nudNumberOfCPUs.ValueChanged += NudNumberOfCPUsValueChanged;
            // 
            // lblNrOfCPUs
            // 
            resources.ApplyResources(lblNrOfCPUs, "lblNrOfCPUs");
            lblNrOfCPUs.Name = "lblNrOfCPUs";
            // 
            // screenRecordingOptionsSrf
            // 
            resources.ApplyResources(screenRecordingOptionsSrf, "screenRecordingOptionsSrf");
            screenRecordingOptionsSrf.Name = "screenRecordingOptionsSrf";
            screenRecordingOptionsSrf.CheckedChanged += RadioScreenRecordingOptionsSrfCheckedChanged;
            // 
            // screenRecordingOptionsZip
            // 
            resources.ApplyResources(screenRecordingOptionsZip, "screenRecordingOptionsZip");
            screenRecordingOptionsZip.Name = "screenRecordingOptionsZip";
            screenRecordingOptionsZip.CheckedChanged += RadioScreenRecordingOptionsZipCheckedChanged;
            // 
            // chkBoxDoNotDownloadedVideoCallFiles
            // 
            resources.ApplyResources(chkBoxDoNotDownloadedVideoCallFiles, "chkBoxDoNotDownloadedVideoCallFiles");
            chkBoxDoNotDownloadedVideoCallFiles.Name = "chkBoxDoNotDownloadedVideoCallFiles";
            chkBoxDoNotDownloadedVideoCallFiles.UseVisualStyleBackColor = true;
            chkBoxDoNotDownloadedVideoCallFiles.CheckedChanged += ChkBoxDoNotDownloadedVideoCallFilesCheckedChanged;
            // 
            // chkBoxDoNotDeleteDownloadedFiles
            // 
            resources.ApplyResources(chkBoxDoNotDeleteDownloadedFiles, "chkBoxDoNotDeleteDownloadedFiles");
            chkBoxDoNotDeleteDownloadedFiles.Name = "chkBoxDoNotDeleteDownloadedFiles";
            chkBoxDoNotDeleteDownloadedFiles.UseVisualStyleBackColor = true;
            chkBoxDoNotDeleteDownloadedFiles.CheckedChanged += ChkBoxDoNotDeleteDownloadedFilesCheckedChanged;
            // 
            // chkBoxDoNotUpdateArchiveTables
            // 
            resources.ApplyResources(chkBoxDoNotUpdateArchiveTables, "chkBoxDoNotUpdateArchiveTables");
            chkBoxDoNotUpdateArchiveTables.Name = "chkBoxDoNotUpdateArchiveTables";
            chkBoxDoNotUpdateArchiveTables.UseVisualStyleBackColor = true;
            chkBoxDoNotUpdateArchiveTables.CheckedChanged += ChkBoxUpdateArchiveTablesCheckedChanged;
            // 
            // chkBoxDoNotCreateISOImage
            // 
            resources.ApplyResources(chkBoxDoNotCreateISOImage, "chkBoxDoNotCreateISOImage");
            chkBoxDoNotCreateISOImage.Name = "chkBoxDoNotCreateISOImage";
            chkBoxDoNotCreateISOImage.UseVisualStyleBackColor = true;
            chkBoxDoNotCreateISOImage.CheckedChanged += ChkBoxCreateISOImageCheckedChanged;
            // 
            // chkBoxDoNotDownloadScreenRecordingFiles
            // 
            resources.ApplyResources(chkBoxDoNotDownloadScreenRecordingFiles, "chkBoxDoNotDownloadScreenRecordingFiles");
            chkBoxDoNotDownloadScreenRecordingFiles.Name = "chkBoxDoNotDownloadScreenRecordingFiles";
            chkBoxDoNotDownloadScreenRecordingFiles.UseVisualStyleBackColor = true;
            chkBoxDoNotDownloadScreenRecordingFiles.CheckedChanged += ChkBoxDoNotDownloadVideoFilesCheckedChanged;
            // 
            // txtDefCustomFileName
            // 
            txtDefCustomFileName.BackColor = System.Drawing.SystemColors.Control;
            txtDefCustomFileName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            txtDefCustomFileName.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(txtDefCustomFileName, "txtDefCustomFileName");
            txtDefCustomFileName.Name = "txtDefCustomFileName";
            txtDefCustomFileName.ReadOnly = true;
            txtDefCustomFileName.TabStop = false;
            // 
            // txtDefISODirectoryLayout
            // 
            txtDefISODirectoryLayout.BackColor = System.Drawing.SystemColors.Control;
            txtDefISODirectoryLayout.BorderStyle = System.Windows.Forms.BorderStyle.None;
            txtDefISODirectoryLayout.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(txtDefISODirectoryLayout, "txtDefISODirectoryLayout");
            txtDefISODirectoryLayout.Name = "txtDefISODirectoryLayout";
            txtDefISODirectoryLayout.ReadOnly = true;
            txtDefISODirectoryLayout.TabStop = false;
            // 
            // txtDefWebServiceURL
            // 
            txtDefWebServiceURL.BackColor = System.Drawing.SystemColors.Control;
            txtDefWebServiceURL.BorderStyle = System.Windows.Forms.BorderStyle.None;
            txtDefWebServiceURL.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(txtDefWebServiceURL, "txtDefWebServiceURL");
            txtDefWebServiceURL.Name = "txtDefWebServiceURL";
            txtDefWebServiceURL.ReadOnly = true;
            txtDefWebServiceURL.TabStop = false;
            // 
            // lblCustomFileName
            // 
            resources.ApplyResources(lblCustomFileName, "lblCustomFileName");
            lblCustomFileName.Name = "lblCustomFileName";
            // 
            // txtCustomFileName
            // 
            resources.ApplyResources(txtCustomFileName, "txtCustomFileName");
            txtCustomFileName.Name = "txtCustomFileName";
            txtCustomFileName.TextChanged += TxtCustomFileNameTextChanged;
            // 
            // lblISOFileStructure
            // 
            resources.ApplyResources(lblISOFileStructure, "lblISOFileStructure");
            lblISOFileStructure.Name = "lblISOFileStructure";
            // 
            // txtISODirectoryLayout
            // 
            txtISODirectoryLayout.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            txtISODirectoryLayout.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            resources.ApplyResources(txtISODirectoryLayout, "txtISODirectoryLayout");
            txtISODirectoryLayout.Name = "txtISODirectoryLayout";
            txtISODirectoryLayout.TextChanged += TxtISOFileStructureTextChanged;
            txtISODirectoryLayout.Validated += TxtISODirectoryLayoutValidated;
            // 
            // lblWebServiceURL
            // 
            resources.ApplyResources(lblWebServiceURL, "lblWebServiceURL");
            lblWebServiceURL.Name = "lblWebServiceURL";
            // 
            // txtWebServiceURL
            // 
            txtWebServiceURL.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            txtWebServiceURL.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.AllUrl;
            resources.ApplyResources(txtWebServiceURL, "txtWebServiceURL");
            txtWebServiceURL.Name = "txtWebServiceURL";
            txtWebServiceURL.TextChanged += TxtWebServiceURLTextChanged;
            txtWebServiceURL.Validated += TxtWebServiceURLValidated;
            // 
            // tabPageIndexViewer
            // 
            tabPageIndexViewer.Controls.Add(grpBoxIndexContents);
            tabPageIndexViewer.Controls.Add(grpBoxISOFile);
            resources.ApplyResources(tabPageIndexViewer, "tabPageIndexViewer");
            tabPageIndexViewer.Name = "tabPageIndexViewer";
            tabPageIndexViewer.UseVisualStyleBackColor = true;
            // 
            // grpBoxIndexContents
            // 
            grpBoxIndexContents.Controls.Add(_dgISOContentView);
            grpBoxIndexContents.Controls.Add(_recordedCallsBindingNavigator);
            resources.ApplyResources(grpBoxIndexContents, "grpBoxIndexContents");
            grpBoxIndexContents.Name = "grpBoxIndexContents";
            grpBoxIndexContents.TabStop = false;
            // 
            // _dgISOContentView
            // 
            _dgISOContentView.AllowDrop = true;
            _dgISOContentView.AllowUserToDeleteRows = false;
            resources.ApplyResources(_dgISOContentView, "_dgISOContentView");
            _dgISOContentView.AutoGenerateColumns = false;
            _dgISOContentView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _dgISOContentView.Columns.AddRange(new DataGridViewColumn[]
            {
                UploadCall,
                recordedFileNameDataGridViewTextBoxColumn,
                extnNumberDataGridViewTextBoxColumn,
                callDateTimeDataGridViewTextBoxColumn,
                fromNumberDataGridViewTextBoxColumn,
                FromCallerID,
                toNumberDataGridViewTextBoxColumn,
                ToCallerID,
                durationDataGridViewTextBoxColumn,
                StorageSize,
                locationDataGridViewTextBoxColumn,
                commentsDataGridViewTextBoxColumn,
                md5HashDataGridViewTextBoxColumn,
                userNameDataGridViewTextBoxColumn,
                callIDDataGridViewTextBoxColumn,
                ExtensionId,
                DirectionFlag,
                LocLookupDisplay,
                VideoCallZipFileName,
                ScreenRecordingFileName,
                RecordingId,
                RecordingGuid,
                AudioPosition,
                StartPos,
                EndPos
            });
            _dgISOContentView.DataSource = _recordedCallsBindingSource;
            _dgISOContentView.EditMode = DataGridViewEditMode.EditProgrammatically;
            _dgISOContentView.Name = "_dgISOContentView";
            _dgISOContentView.StandardTab = true;
            _dgISOContentView.CellContentClick += DgvISOContentViewCellContentClick;
            _dgISOContentView.CellContentDoubleClick += DgvISOContentViewCellContentDoubleClick;
            _dgISOContentView.ColumnHeaderMouseClick += DgvISOContentViewColumnHeaderMouseClick;
            _dgISOContentView.DragDrop += DgISOContentViewDragDrop;
            _dgISOContentView.DragEnter += DgISOContentViewDragEnter;
            // 
            // UploadCall
            // 
            UploadCall.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            UploadCall.DataPropertyName = "UploadCall";
            resources.ApplyResources(UploadCall, "UploadCall");
            UploadCall.Name = "UploadCall";
            // 
            // recordedFileNameDataGridViewTextBoxColumn
            // 
            recordedFileNameDataGridViewTextBoxColumn.DataPropertyName = "RecordedFileName";
            resources.ApplyResources(recordedFileNameDataGridViewTextBoxColumn, "recordedFileNameDataGridViewTextBoxColumn");
            recordedFileNameDataGridViewTextBoxColumn.Name = "recordedFileNameDataGridViewTextBoxColumn";
            recordedFileNameDataGridViewTextBoxColumn.Resizable = DataGridViewTriState.True;
            recordedFileNameDataGridViewTextBoxColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            // 
            // extnNumberDataGridViewTextBoxColumn
            // 
            extnNumberDataGridViewTextBoxColumn.DataPropertyName = "ExtnNumber";
            resources.ApplyResources(extnNumberDataGridViewTextBoxColumn, "extnNumberDataGridViewTextBoxColumn");
            extnNumberDataGridViewTextBoxColumn.Name = "extnNumberDataGridViewTextBoxColumn";
            // 
            // callDateTimeDataGridViewTextBoxColumn
            // 
            callDateTimeDataGridViewTextBoxColumn.DataPropertyName = "CallDateTime";
            resources.ApplyResources(callDateTimeDataGridViewTextBoxColumn, "callDateTimeDataGridViewTextBoxColumn");
            callDateTimeDataGridViewTextBoxColumn.Name = "callDateTimeDataGridViewTextBoxColumn";
            // 
            // fromNumberDataGridViewTextBoxColumn
            // 
            fromNumberDataGridViewTextBoxColumn.DataPropertyName = "FromNumber";
            resources.ApplyResources(fromNumberDataGridViewTextBoxColumn, "fromNumberDataGridViewTextBoxColumn");
            fromNumberDataGridViewTextBoxColumn.Name = "fromNumberDataGridViewTextBoxColumn";
            // 
            // FromCallerID
            // 
            FromCallerID.DataPropertyName = "FromCallerID";
            resources.ApplyResources(FromCallerID, "FromCallerID");
            FromCallerID.Name = "FromCallerID";
            // 
            // toNumberDataGridViewTextBoxColumn
            // 
            toNumberDataGridViewTextBoxColumn.DataPropertyName = "ToNumber";
            resources.ApplyResources(toNumberDataGridViewTextBoxColumn, "toNumberDataGridViewTextBoxColumn");
            toNumberDataGridViewTextBoxColumn.Name = "toNumberDataGridViewTextBoxColumn";
            // 
            // ToCallerID
            // 
            ToCallerID.DataPropertyName = "ToCallerID";
            resources.ApplyResources(ToCallerID, "ToCallerID");
            ToCallerID.Name = "ToCallerID";
            // 
            // durationDataGridViewTextBoxColumn
            // 
            durationDataGridViewTextBoxColumn.DataPropertyName = "Duration";
            resources.ApplyResources(durationDataGridViewTextBoxColumn, "durationDataGridViewTextBoxColumn");
            durationDataGridViewTextBoxColumn.Name = "durationDataGridViewTextBoxColumn";
            // 
            // StorageSize
            // 
            StorageSize.DataPropertyName = "StorageSize";
            resources.ApplyResources(StorageSize, "StorageSize");
            StorageSize.Name = "StorageSize";
            // 
            // locationDataGridViewTextBoxColumn
            // 
            locationDataGridViewTextBoxColumn.DataPropertyName = "Location";
            resources.ApplyResources(locationDataGridViewTextBoxColumn, "locationDataGridViewTextBoxColumn");
            locationDataGridViewTextBoxColumn.Name = "locationDataGridViewTextBoxColumn";
            // 
            // commentsDataGridViewTextBoxColumn
            // 
            commentsDataGridViewTextBoxColumn.DataPropertyName = "Comments";
            resources.ApplyResources(commentsDataGridViewTextBoxColumn, "commentsDataGridViewTextBoxColumn");
            commentsDataGridViewTextBoxColumn.Name = "commentsDataGridViewTextBoxColumn";
            // 
            // md5HashDataGridViewTextBoxColumn
            // 
            md5HashDataGridViewTextBoxColumn.DataPropertyName = "Md5Hash";
            resources.ApplyResources(md5HashDataGridViewTextBoxColumn, "md5HashDataGridViewTextBoxColumn");
            md5HashDataGridViewTextBoxColumn.Name = "md5HashDataGridViewTextBoxColumn";
            // 
            // userNameDataGridViewTextBoxColumn
            // 
            userNameDataGridViewTextBoxColumn.DataPropertyName = "UserName";
            resources.ApplyResources(userNameDataGridViewTextBoxColumn, "userNameDataGridViewTextBoxColumn");
            userNameDataGridViewTextBoxColumn.Name = "userNameDataGridViewTextBoxColumn";
            // 
            // callIDDataGridViewTextBoxColumn
            // 
            callIDDataGridViewTextBoxColumn.DataPropertyName = "CallID";
            resources.ApplyResources(callIDDataGridViewTextBoxColumn, "callIDDataGridViewTextBoxColumn");
            callIDDataGridViewTextBoxColumn.Name = "callIDDataGridViewTextBoxColumn";
            // 
            // ExtensionId
            // 
            ExtensionId.DataPropertyName = "ExtensionId";
            resources.ApplyResources(ExtensionId, "ExtensionId");
            ExtensionId.Name = "ExtensionId";
            // 
            // DirectionFlag
            // 
            DirectionFlag.DataPropertyName = "DirectionFlag";
            resources.ApplyResources(DirectionFlag, "DirectionFlag");
            DirectionFlag.Name = "DirectionFlag";
            // 
            // LocLookupDisplay
            // 
            LocLookupDisplay.DataPropertyName = "LocLookupDisplay";
            resources.ApplyResources(LocLookupDisplay, "LocLookupDisplay");
            LocLookupDisplay.Name = "LocLookupDisplay";
            // 
            // VideoCallZipFileName
            // 
            VideoCallZipFileName.DataPropertyName = "VideoCallZipFileName";
            VideoCallZipFileName.Name = "VideoCallZipFileName";
            VideoCallZipFileName.Resizable = DataGridViewTriState.True;
            // 
            // ScreenRecordingFileName
            // 
            ScreenRecordingFileName.DataPropertyName = "ScreenRecordingFileName";
            ScreenRecordingFileName.Name = "ScreenRecordingFileName";
            // 
            // RecordingId
            // 
            RecordingId.DataPropertyName = "RecordingId";
            resources.ApplyResources(RecordingId, "RecordingId");
            RecordingId.Name = "RecordingId";
            // 
            // RecordingGuid
            // 
            RecordingGuid.DataPropertyName = "RecordingGuid";
            resources.ApplyResources(RecordingGuid, "RecordingGuid");
            RecordingGuid.Name = "RecordingGuid";
            // 
            // AudioPosition
            // 
            AudioPosition.DataPropertyName = "AudioPosition";
            resources.ApplyResources(AudioPosition, "AudioPosition");
            AudioPosition.Name = "AudioPosition";
            // 
            // StartPos
            // 
            StartPos.DataPropertyName = "StartPos";
            resources.ApplyResources(StartPos, "StartPos");
            StartPos.Name = "StartPos";
            // 
            // EndPos
            // 
            EndPos.DataPropertyName = "EndPos";
            resources.ApplyResources(EndPos, "EndPos");
            EndPos.Name = "EndPos";
            // 
            // _recordedCallsBindingSource
            // 
            _recordedCallsBindingSource.DataSource = typeof (IndexLayoutRecordedCallsCSV);
            // 
            // _recordedCallsBindingNavigator
            // 
            _recordedCallsBindingNavigator.AddNewItem = null;
            _recordedCallsBindingNavigator.BindingSource = _recordedCallsBindingSource;
            _recordedCallsBindingNavigator.CountItem = bindingNavigatorCountItem;
            _recordedCallsBindingNavigator.DeleteItem = null;
            _recordedCallsBindingNavigator.GripStyle = ToolStripGripStyle.Hidden;
            _recordedCallsBindingNavigator.Items.AddRange(new ToolStripItem[]
            {
                bindingNavigatorMoveFirstItem,
                bindingNavigatorMovePreviousItem,
                bindingNavigatorSeparator,
                bindingNavigatorPositionItem,
                bindingNavigatorCountItem,
                bindingNavigatorSeparator1,
                bindingNavigatorMoveNextItem,
                bindingNavigatorMoveLastItem,
                bindingNavigatorSeparator2,
                toolStripLabelSearchText,
                toolStripComboBoxColumnNames,
                toolStripLabelSearchCriteria,
                toolStripTextBoxFilter
            });
            resources.ApplyResources(_recordedCallsBindingNavigator, "_recordedCallsBindingNavigator");
            _recordedCallsBindingNavigator.MoveFirstItem = bindingNavigatorMoveFirstItem;
            _recordedCallsBindingNavigator.MoveLastItem = bindingNavigatorMoveLastItem;
            _recordedCallsBindingNavigator.MoveNextItem = bindingNavigatorMoveNextItem;
            _recordedCallsBindingNavigator.MovePreviousItem = bindingNavigatorMovePreviousItem;
            _recordedCallsBindingNavigator.Name = "_recordedCallsBindingNavigator";
            _recordedCallsBindingNavigator.PositionItem = bindingNavigatorPositionItem;
            // 
            // bindingNavigatorCountItem
            // 
            bindingNavigatorCountItem.Name = "bindingNavigatorCountItem";
            resources.ApplyResources(bindingNavigatorCountItem, "bindingNavigatorCountItem");
            // 
            // bindingNavigatorMoveFirstItem
            // 
            bindingNavigatorMoveFirstItem.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(bindingNavigatorMoveFirstItem, "bindingNavigatorMoveFirstItem");
            bindingNavigatorMoveFirstItem.Name = "bindingNavigatorMoveFirstItem";
            // 
            // bindingNavigatorMovePreviousItem
            // 
            bindingNavigatorMovePreviousItem.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(bindingNavigatorMovePreviousItem, "bindingNavigatorMovePreviousItem");
            bindingNavigatorMovePreviousItem.Name = "bindingNavigatorMovePreviousItem";
            // 
            // bindingNavigatorSeparator
            // 
            bindingNavigatorSeparator.Name = "bindingNavigatorSeparator";
            resources.ApplyResources(bindingNavigatorSeparator, "bindingNavigatorSeparator");
            // 
            // bindingNavigatorPositionItem
            // 
            resources.ApplyResources(bindingNavigatorPositionItem, "bindingNavigatorPositionItem");
            bindingNavigatorPositionItem.Name = "bindingNavigatorPositionItem";
            // 
            // bindingNavigatorSeparator1
            // 
            bindingNavigatorSeparator1.Name = "bindingNavigatorSeparator1";
            resources.ApplyResources(bindingNavigatorSeparator1, "bindingNavigatorSeparator1");
            // 
            // bindingNavigatorMoveNextItem
            // 
            bindingNavigatorMoveNextItem.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(bindingNavigatorMoveNextItem, "bindingNavigatorMoveNextItem");
            bindingNavigatorMoveNextItem.Name = "bindingNavigatorMoveNextItem";
            // 
            // bindingNavigatorMoveLastItem
            // 
            bindingNavigatorMoveLastItem.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(bindingNavigatorMoveLastItem, "bindingNavigatorMoveLastItem");
            bindingNavigatorMoveLastItem.Name = "bindingNavigatorMoveLastItem";
            // 
            // bindingNavigatorSeparator2
            // 
            bindingNavigatorSeparator2.Name = "bindingNavigatorSeparator2";
            resources.ApplyResources(bindingNavigatorSeparator2, "bindingNavigatorSeparator2");
            // 
            // toolStripLabelSearchText
            // 
            toolStripLabelSearchText.Name = "toolStripLabelSearchText";
            resources.ApplyResources(toolStripLabelSearchText, "toolStripLabelSearchText");
            // 
            // toolStripComboBoxColumnNames
            // 
            resources.ApplyResources(toolStripComboBoxColumnNames, "toolStripComboBoxColumnNames");
            toolStripComboBoxColumnNames.Name = "toolStripComboBoxColumnNames";
            // 
            // toolStripLabelSearchCriteria
            // 
            toolStripLabelSearchCriteria.Name = "toolStripLabelSearchCriteria";
            resources.ApplyResources(toolStripLabelSearchCriteria, "toolStripLabelSearchCriteria");
            // 
            // toolStripTextBoxFilter
            // 
            toolStripTextBoxFilter.Name = "toolStripTextBoxFilter";
            resources.ApplyResources(toolStripTextBoxFilter, "toolStripTextBoxFilter");
            toolStripTextBoxFilter.TextChanged += ToolStripTextBoxFilterTextChanged;
            // 
            // grpBoxISOFile
            // 
            grpBoxISOFile.Controls.Add(btnISOReaderOutputDir);
            grpBoxISOFile.Controls.Add(lblISOFileReaderOutput);
            grpBoxISOFile.Controls.Add(lblISOFileReaderInput);
            grpBoxISOFile.Controls.Add(txtISOFileReaderOutputDir);
            grpBoxISOFile.Controls.Add(btnISOFileLoad);
            grpBoxISOFile.Controls.Add(btnISOFileBrowse);
            grpBoxISOFile.Controls.Add(txtISOFile);
            resources.ApplyResources(grpBoxISOFile, "grpBoxISOFile");
            grpBoxISOFile.Name = "grpBoxISOFile";
            grpBoxISOFile.TabStop = false;
            // 
            // btnISOReaderOutputDir
            // 
            resources.ApplyResources(btnISOReaderOutputDir, "btnISOReaderOutputDir");
            btnISOReaderOutputDir.Name = "btnISOReaderOutputDir";
            btnISOReaderOutputDir.UseVisualStyleBackColor = true;
            btnISOReaderOutputDir.Click += BtnISOReaderOutputDirClick;
            // 
            // lblISOFileReaderOutput
            // 
            resources.ApplyResources(lblISOFileReaderOutput, "lblISOFileReaderOutput");
            lblISOFileReaderOutput.Name = "lblISOFileReaderOutput";
            // 
            // lblISOFileReaderInput
            // 
            resources.ApplyResources(lblISOFileReaderInput, "lblISOFileReaderInput");
            lblISOFileReaderInput.Name = "lblISOFileReaderInput";
            // 
            // txtISOFileReaderOutputDir
            // 
            txtISOFileReaderOutputDir.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            txtISOFileReaderOutputDir.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            resources.ApplyResources(txtISOFileReaderOutputDir, "txtISOFileReaderOutputDir");
            txtISOFileReaderOutputDir.Name = "txtISOFileReaderOutputDir";
            txtISOFileReaderOutputDir.TextChanged += TxtISOFileReaderOutputDirTextChanged;
            txtISOFileReaderOutputDir.Validated += TxtISOFileReaderOutputDirValidated;
            // 
            // btnISOFileLoad
            // 
            resources.ApplyResources(btnISOFileLoad, "btnISOFileLoad");
            btnISOFileLoad.Name = "btnISOFileLoad";
            btnISOFileLoad.UseVisualStyleBackColor = true;
            btnISOFileLoad.Click += BtnISOFileLoadClick;
            // 
            // btnISOFileBrowse
            // 
            resources.ApplyResources(btnISOFileBrowse, "btnISOFileBrowse");
            btnISOFileBrowse.Name = "btnISOFileBrowse";
            btnISOFileBrowse.UseVisualStyleBackColor = true;
            btnISOFileBrowse.Click += BtnISOFileBrowseClick;
            // 
            // txtISOFile
            // 
            txtISOFile.AcceptsReturn = true;
            txtISOFile.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            txtISOFile.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            resources.ApplyResources(txtISOFile, "txtISOFile");
            txtISOFile.Name = "txtISOFile";
            txtISOFile.TextChanged += TxtISOFileTextChanged;
            txtISOFile.KeyUp += TxtISOFileKeyUp;
            // 
            // tabPageMessageViewer
            // 
            tabPageMessageViewer.Controls.Add(splitContainerMessageView);
            resources.ApplyResources(tabPageMessageViewer, "tabPageMessageViewer");
            tabPageMessageViewer.Name = "tabPageMessageViewer";
            tabPageMessageViewer.UseVisualStyleBackColor = true;
            // 
            // splitContainerMessageView
            // 
            resources.ApplyResources(splitContainerMessageView, "splitContainerMessageView");
            splitContainerMessageView.Name = "splitContainerMessageView";
            // 
            // splitContainerMessageView.Panel1
            // 
            splitContainerMessageView.Panel1.Controls.Add(grpBoxMessages);
            // 
            // splitContainerMessageView.Panel2
            // 
            splitContainerMessageView.Panel2.Controls.Add(splitContainerRelatedDetails);
            // 
            // grpBoxMessages
            // 
            grpBoxMessages.Controls.Add(_messagessBindingNavigator);
            grpBoxMessages.Controls.Add(_dgvMessages);
            resources.ApplyResources(grpBoxMessages, "grpBoxMessages");
            grpBoxMessages.Name = "grpBoxMessages";
            grpBoxMessages.TabStop = false;
            // 
            // _messagessBindingNavigator
            // 
            _messagessBindingNavigator.AddNewItem = null;
            _messagessBindingNavigator.BindingSource = _messagesBindingSource;
            _messagessBindingNavigator.CountItem = bindingNavigatorCountItem1;
            _messagessBindingNavigator.DeleteItem = null;
            resources.ApplyResources(_messagessBindingNavigator, "_messagessBindingNavigator");
            _messagessBindingNavigator.Items.AddRange(new ToolStripItem[]
            {
                bindingNavigatorMoveFirstItem1,
                bindingNavigatorMovePreviousItem1,
                bindingNavigatorSeparator3,
                bindingNavigatorPositionItem1,
                bindingNavigatorCountItem1,
                bindingNavigatorSeparator4,
                bindingNavigatorMoveNextItem1,
                bindingNavigatorMoveLastItem1,
                toolStripSeparator1,
                _messagesTsPagesLabel,
                toolStripSeparator2,
                _messagesTsFirstBtn,
                _messagesTsNextBtn,
                _messagesTsPreviousBtn,
                _messagesTsLastBtn,
                toolStripSeparator3,
                _tsbGoToPageText,
                _messagesTsGoToPageTextBox,
                toolStripSeparator4,
                _tsbSearchText,
                _tsbSearchDDL,
                _tsbForText,
                _messagesTsSearchForTextBox
            });
            _messagessBindingNavigator.MoveFirstItem = bindingNavigatorMoveFirstItem1;
            _messagessBindingNavigator.MoveLastItem = bindingNavigatorMoveLastItem1;
            _messagessBindingNavigator.MoveNextItem = bindingNavigatorMoveNextItem1;
            _messagessBindingNavigator.MovePreviousItem = bindingNavigatorMovePreviousItem1;
            _messagessBindingNavigator.Name = "_messagessBindingNavigator";
            _messagessBindingNavigator.PositionItem = bindingNavigatorPositionItem1;
            // 
            // _messagesBindingSource
            // 
            _messagesBindingSource.DataSource = typeof (IndexLayoutMessagesCSV);
            // 
            // bindingNavigatorCountItem1
            // 
            bindingNavigatorCountItem1.Name = "bindingNavigatorCountItem1";
            resources.ApplyResources(bindingNavigatorCountItem1, "bindingNavigatorCountItem1");
            // 
            // bindingNavigatorMoveFirstItem1
            // 
            bindingNavigatorMoveFirstItem1.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(bindingNavigatorMoveFirstItem1, "bindingNavigatorMoveFirstItem1");
            bindingNavigatorMoveFirstItem1.Name = "bindingNavigatorMoveFirstItem1";
            // 
            // bindingNavigatorMovePreviousItem1
            // 
            bindingNavigatorMovePreviousItem1.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(bindingNavigatorMovePreviousItem1, "bindingNavigatorMovePreviousItem1");
            bindingNavigatorMovePreviousItem1.Name = "bindingNavigatorMovePreviousItem1";
            // 
            // bindingNavigatorSeparator3
            // 
            bindingNavigatorSeparator3.Name = "bindingNavigatorSeparator3";
            resources.ApplyResources(bindingNavigatorSeparator3, "bindingNavigatorSeparator3");
            // 
            // bindingNavigatorPositionItem1
            // 
            resources.ApplyResources(bindingNavigatorPositionItem1, "bindingNavigatorPositionItem1");
            bindingNavigatorPositionItem1.Name = "bindingNavigatorPositionItem1";
            // 
            // bindingNavigatorSeparator4
            // 
            bindingNavigatorSeparator4.Name = "bindingNavigatorSeparator4";
            resources.ApplyResources(bindingNavigatorSeparator4, "bindingNavigatorSeparator4");
            // 
            // bindingNavigatorMoveNextItem1
            // 
            bindingNavigatorMoveNextItem1.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(bindingNavigatorMoveNextItem1, "bindingNavigatorMoveNextItem1");
            bindingNavigatorMoveNextItem1.Name = "bindingNavigatorMoveNextItem1";
            // 
            // bindingNavigatorMoveLastItem1
            // 
            bindingNavigatorMoveLastItem1.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(bindingNavigatorMoveLastItem1, "bindingNavigatorMoveLastItem1");
            bindingNavigatorMoveLastItem1.Name = "bindingNavigatorMoveLastItem1";
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            // 
            // _messagesTsPagesLabel
            // 
            resources.ApplyResources(_messagesTsPagesLabel, "_messagesTsPagesLabel");
            _messagesTsPagesLabel.Name = "_messagesTsPagesLabel";
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
            // 
            // _messagesTsFirstBtn
            // 
            _messagesTsFirstBtn.CheckOnClick = true;
            _messagesTsFirstBtn.DisplayStyle = ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(_messagesTsFirstBtn, "_messagesTsFirstBtn");
            _messagesTsFirstBtn.Name = "_messagesTsFirstBtn";
            // 
            // _messagesTsNextBtn
            // 
            _messagesTsNextBtn.CheckOnClick = true;
            _messagesTsNextBtn.DisplayStyle = ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(_messagesTsNextBtn, "_messagesTsNextBtn");
            _messagesTsNextBtn.Name = "_messagesTsNextBtn";
            // 
            // _messagesTsPreviousBtn
            // 
            _messagesTsPreviousBtn.CheckOnClick = true;
            _messagesTsPreviousBtn.DisplayStyle = ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(_messagesTsPreviousBtn, "_messagesTsPreviousBtn");
            _messagesTsPreviousBtn.Name = "_messagesTsPreviousBtn";
            // 
            // _messagesTsLastBtn
            // 
            _messagesTsLastBtn.CheckOnClick = true;
            _messagesTsLastBtn.DisplayStyle = ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(_messagesTsLastBtn, "_messagesTsLastBtn");
            _messagesTsLastBtn.Name = "_messagesTsLastBtn";
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(toolStripSeparator3, "toolStripSeparator3");
            // 
            // _tsbGoToPageText
            // 
            _tsbGoToPageText.DisplayStyle = ToolStripItemDisplayStyle.Text;
            _tsbGoToPageText.Name = "_tsbGoToPageText";
            resources.ApplyResources(_tsbGoToPageText, "_tsbGoToPageText");
            // 
            // _messagesTsGoToPageTextBox
            // 
            _messagesTsGoToPageTextBox.Name = "_messagesTsGoToPageTextBox";
            resources.ApplyResources(_messagesTsGoToPageTextBox, "_messagesTsGoToPageTextBox");
            // 
            // toolStripSeparator4
            // 
            toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(toolStripSeparator4, "toolStripSeparator4");
            // 
            // _tsbSearchText
            // 
            _tsbSearchText.DisplayStyle = ToolStripItemDisplayStyle.Text;
            _tsbSearchText.Name = "_tsbSearchText";
            resources.ApplyResources(_tsbSearchText, "_tsbSearchText");
            // 
            // _tsbSearchDDL
            // 
            _tsbSearchDDL.Name = "_tsbSearchDDL";
            resources.ApplyResources(_tsbSearchDDL, "_tsbSearchDDL");
            // 
            // _tsbForText
            // 
            _tsbForText.DisplayStyle = ToolStripItemDisplayStyle.Text;
            _tsbForText.Name = "_tsbForText";
            resources.ApplyResources(_tsbForText, "_tsbForText");
            // 
            // _messagesTsSearchForTextBox
            // 
            _messagesTsSearchForTextBox.Name = "_messagesTsSearchForTextBox";
            resources.ApplyResources(_messagesTsSearchForTextBox, "_messagesTsSearchForTextBox");
            // 
            // _dgvMessages
            // 
            _dgvMessages.AllowUserToAddRows = false;
            _dgvMessages.AllowUserToDeleteRows = false;
            resources.ApplyResources(_dgvMessages, "_dgvMessages");
            _dgvMessages.AutoGenerateColumns = false;
            _dgvMessages.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _dgvMessages.Columns.AddRange(new DataGridViewColumn[]
            {
                directionFlagDataGridViewTextBoxColumn,
                messageIDDataGridViewTextBoxColumn,
                extnNumberDataGridViewTextBoxColumn1,
                messageContentDataGridViewTextBoxColumn,
                dayOfWeekDataGridViewTextBoxColumn,
                messageTimeDataGridViewTextBoxColumn,
                fromNumberDataGridViewTextBoxColumn1,
                fromNameDataGridViewTextBoxColumn,
                toNumberDataGridViewTextBoxColumn1,
                toNameDataGridViewTextBoxColumn,
                relatedMessagesCountDataGridViewTextBoxColumn,
                convertedMessageTimeDataGridViewTextBoxColumn,
                dateStringDataGridViewTextBoxColumn,
                timeStringDataGridViewTextBoxColumn,
                numberStringDataGridViewTextBoxColumn,
                extensionsRidDataGridViewTextBoxColumn,
                messageGuidDataGridViewTextBoxColumn,
                extensionIdDataGridViewTextBoxColumn,
                dialogIdDataGridViewTextBoxColumn,
                externalDialogIdDataGridViewTextBoxColumn,
                fromDisplayDataGridViewTextBoxColumn,
                toDisplayDataGridViewTextBoxColumn,
                encryptedMessageIDDataGridViewTextBoxColumn,
                timeZoneDisplayNameDataGridViewTextBoxColumn,
                timeStringMinutesDataGridViewTextBoxColumn,
                hasMessageContentDataGridViewCheckBoxColumn,
                commentsDataGridViewTextBoxColumn1,
                categoryIDDataGridViewTextBoxColumn,
                categoryNameDataGridViewTextBoxColumn,
                categoryIconUrlDataGridViewTextBoxColumn,
                messageExpiresDataGridViewCheckBoxColumn,
                toDeleteDataGridViewCheckBoxColumn,
                mD5HashDataGridViewTextBoxColumn1,
                encryptionKeyIdDataGridViewTextBoxColumn,
                syncStatusDataGridViewTextBoxColumn,
                messageAttachmentLinksDataGridViewTextBoxColumn,
                messageLinkWithRelatedDataGridViewTextBoxColumn,
                messageLinkWithoutRelatedDataGridViewTextBoxColumn,
                messageContentForEmailBodyDataGridViewTextBoxColumn,
                messageContentForEmailBodyWithLinkDataGridViewTextBoxColumn
            });
            _dgvMessages.DataSource = _messagesBindingSource;
            _dgvMessages.EditMode = DataGridViewEditMode.EditProgrammatically;
            _dgvMessages.Name = "_dgvMessages";
            _dgvMessages.ReadOnly = true;
            _dgvMessages.DataBindingComplete += DgvMessagesDataBindingComplete;
            _dgvMessages.RowEnter += DgvMessagesRowEnter;
            // 
            // directionFlagDataGridViewTextBoxColumn
            // 
            directionFlagDataGridViewTextBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
            directionFlagDataGridViewTextBoxColumn.DataPropertyName = "DirectionFlag";
            resources.ApplyResources(directionFlagDataGridViewTextBoxColumn, "directionFlagDataGridViewTextBoxColumn");
            directionFlagDataGridViewTextBoxColumn.Name = "directionFlagDataGridViewTextBoxColumn";
            directionFlagDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // messageIDDataGridViewTextBoxColumn
            // 
            messageIDDataGridViewTextBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
            messageIDDataGridViewTextBoxColumn.DataPropertyName = "MessageID";
            resources.ApplyResources(messageIDDataGridViewTextBoxColumn, "messageIDDataGridViewTextBoxColumn");
            messageIDDataGridViewTextBoxColumn.Name = "messageIDDataGridViewTextBoxColumn";
            messageIDDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // extnNumberDataGridViewTextBoxColumn1
            // 
            extnNumberDataGridViewTextBoxColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
            extnNumberDataGridViewTextBoxColumn1.DataPropertyName = "ExtnNumber";
            resources.ApplyResources(extnNumberDataGridViewTextBoxColumn1, "extnNumberDataGridViewTextBoxColumn1");
            extnNumberDataGridViewTextBoxColumn1.Name = "extnNumberDataGridViewTextBoxColumn1";
            extnNumberDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // messageContentDataGridViewTextBoxColumn
            // 
            messageContentDataGridViewTextBoxColumn.DataPropertyName = "MessageContent";
            resources.ApplyResources(messageContentDataGridViewTextBoxColumn, "messageContentDataGridViewTextBoxColumn");
            messageContentDataGridViewTextBoxColumn.Name = "messageContentDataGridViewTextBoxColumn";
            messageContentDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // dayOfWeekDataGridViewTextBoxColumn
            // 
            dayOfWeekDataGridViewTextBoxColumn.DataPropertyName = "DayOfWeek";
            resources.ApplyResources(dayOfWeekDataGridViewTextBoxColumn, "dayOfWeekDataGridViewTextBoxColumn");
            dayOfWeekDataGridViewTextBoxColumn.Name = "dayOfWeekDataGridViewTextBoxColumn";
            dayOfWeekDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // messageTimeDataGridViewTextBoxColumn
            // 
            messageTimeDataGridViewTextBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            messageTimeDataGridViewTextBoxColumn.DataPropertyName = "MessageTime";
            resources.ApplyResources(messageTimeDataGridViewTextBoxColumn, "messageTimeDataGridViewTextBoxColumn");
            messageTimeDataGridViewTextBoxColumn.Name = "messageTimeDataGridViewTextBoxColumn";
            messageTimeDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // fromNumberDataGridViewTextBoxColumn1
            // 
            fromNumberDataGridViewTextBoxColumn1.DataPropertyName = "FromNumber";
            resources.ApplyResources(fromNumberDataGridViewTextBoxColumn1, "fromNumberDataGridViewTextBoxColumn1");
            fromNumberDataGridViewTextBoxColumn1.Name = "fromNumberDataGridViewTextBoxColumn1";
            fromNumberDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // fromNameDataGridViewTextBoxColumn
            // 
            fromNameDataGridViewTextBoxColumn.DataPropertyName = "FromName";
            resources.ApplyResources(fromNameDataGridViewTextBoxColumn, "fromNameDataGridViewTextBoxColumn");
            fromNameDataGridViewTextBoxColumn.Name = "fromNameDataGridViewTextBoxColumn";
            fromNameDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // toNumberDataGridViewTextBoxColumn1
            // 
            toNumberDataGridViewTextBoxColumn1.DataPropertyName = "ToNumber";
            resources.ApplyResources(toNumberDataGridViewTextBoxColumn1, "toNumberDataGridViewTextBoxColumn1");
            toNumberDataGridViewTextBoxColumn1.Name = "toNumberDataGridViewTextBoxColumn1";
            toNumberDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // toNameDataGridViewTextBoxColumn
            // 
            toNameDataGridViewTextBoxColumn.DataPropertyName = "ToName";
            resources.ApplyResources(toNameDataGridViewTextBoxColumn, "toNameDataGridViewTextBoxColumn");
            toNameDataGridViewTextBoxColumn.Name = "toNameDataGridViewTextBoxColumn";
            toNameDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // relatedMessagesCountDataGridViewTextBoxColumn
            // 
            relatedMessagesCountDataGridViewTextBoxColumn.DataPropertyName = "RelatedMessagesCount";
            resources.ApplyResources(relatedMessagesCountDataGridViewTextBoxColumn, "relatedMessagesCountDataGridViewTextBoxColumn");
            relatedMessagesCountDataGridViewTextBoxColumn.Name = "relatedMessagesCountDataGridViewTextBoxColumn";
            relatedMessagesCountDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // convertedMessageTimeDataGridViewTextBoxColumn
            // 
            convertedMessageTimeDataGridViewTextBoxColumn.DataPropertyName = "ConvertedMessageTime";
            resources.ApplyResources(convertedMessageTimeDataGridViewTextBoxColumn, "convertedMessageTimeDataGridViewTextBoxColumn");
            convertedMessageTimeDataGridViewTextBoxColumn.Name = "convertedMessageTimeDataGridViewTextBoxColumn";
            convertedMessageTimeDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // dateStringDataGridViewTextBoxColumn
            // 
            dateStringDataGridViewTextBoxColumn.DataPropertyName = "DateString";
            resources.ApplyResources(dateStringDataGridViewTextBoxColumn, "dateStringDataGridViewTextBoxColumn");
            dateStringDataGridViewTextBoxColumn.Name = "dateStringDataGridViewTextBoxColumn";
            dateStringDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // timeStringDataGridViewTextBoxColumn
            // 
            timeStringDataGridViewTextBoxColumn.DataPropertyName = "TimeString";
            resources.ApplyResources(timeStringDataGridViewTextBoxColumn, "timeStringDataGridViewTextBoxColumn");
            timeStringDataGridViewTextBoxColumn.Name = "timeStringDataGridViewTextBoxColumn";
            timeStringDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // numberStringDataGridViewTextBoxColumn
            // 
            numberStringDataGridViewTextBoxColumn.DataPropertyName = "NumberString";
            resources.ApplyResources(numberStringDataGridViewTextBoxColumn, "numberStringDataGridViewTextBoxColumn");
            numberStringDataGridViewTextBoxColumn.Name = "numberStringDataGridViewTextBoxColumn";
            numberStringDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // extensionsRidDataGridViewTextBoxColumn
            // 
            extensionsRidDataGridViewTextBoxColumn.DataPropertyName = "ExtensionsRid";
            resources.ApplyResources(extensionsRidDataGridViewTextBoxColumn, "extensionsRidDataGridViewTextBoxColumn");
            extensionsRidDataGridViewTextBoxColumn.Name = "extensionsRidDataGridViewTextBoxColumn";
            extensionsRidDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // messageGuidDataGridViewTextBoxColumn
            // 
            messageGuidDataGridViewTextBoxColumn.DataPropertyName = "MessageGuid";
            resources.ApplyResources(messageGuidDataGridViewTextBoxColumn, "messageGuidDataGridViewTextBoxColumn");
            messageGuidDataGridViewTextBoxColumn.Name = "messageGuidDataGridViewTextBoxColumn";
            messageGuidDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // extensionIdDataGridViewTextBoxColumn
            // 
            extensionIdDataGridViewTextBoxColumn.DataPropertyName = "ExtensionId";
            resources.ApplyResources(extensionIdDataGridViewTextBoxColumn, "extensionIdDataGridViewTextBoxColumn");
            extensionIdDataGridViewTextBoxColumn.Name = "extensionIdDataGridViewTextBoxColumn";
            extensionIdDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // dialogIdDataGridViewTextBoxColumn
            // 
            dialogIdDataGridViewTextBoxColumn.DataPropertyName = "DialogId";
            resources.ApplyResources(dialogIdDataGridViewTextBoxColumn, "dialogIdDataGridViewTextBoxColumn");
            dialogIdDataGridViewTextBoxColumn.Name = "dialogIdDataGridViewTextBoxColumn";
            dialogIdDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // externalDialogIdDataGridViewTextBoxColumn
            // 
            externalDialogIdDataGridViewTextBoxColumn.DataPropertyName = "ExternalDialogId";
            resources.ApplyResources(externalDialogIdDataGridViewTextBoxColumn, "externalDialogIdDataGridViewTextBoxColumn");
            externalDialogIdDataGridViewTextBoxColumn.Name = "externalDialogIdDataGridViewTextBoxColumn";
            externalDialogIdDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // fromDisplayDataGridViewTextBoxColumn
            // 
            fromDisplayDataGridViewTextBoxColumn.DataPropertyName = "FromDisplay";
            resources.ApplyResources(fromDisplayDataGridViewTextBoxColumn, "fromDisplayDataGridViewTextBoxColumn");
            fromDisplayDataGridViewTextBoxColumn.Name = "fromDisplayDataGridViewTextBoxColumn";
            fromDisplayDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // toDisplayDataGridViewTextBoxColumn
            // 
            toDisplayDataGridViewTextBoxColumn.DataPropertyName = "ToDisplay";
            resources.ApplyResources(toDisplayDataGridViewTextBoxColumn, "toDisplayDataGridViewTextBoxColumn");
            toDisplayDataGridViewTextBoxColumn.Name = "toDisplayDataGridViewTextBoxColumn";
            toDisplayDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // encryptedMessageIDDataGridViewTextBoxColumn
            // 
            encryptedMessageIDDataGridViewTextBoxColumn.DataPropertyName = "EncryptedMessageID";
            resources.ApplyResources(encryptedMessageIDDataGridViewTextBoxColumn, "encryptedMessageIDDataGridViewTextBoxColumn");
            encryptedMessageIDDataGridViewTextBoxColumn.Name = "encryptedMessageIDDataGridViewTextBoxColumn";
            encryptedMessageIDDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // timeZoneDisplayNameDataGridViewTextBoxColumn
            // 
            timeZoneDisplayNameDataGridViewTextBoxColumn.DataPropertyName = "TimeZoneDisplayName";
            resources.ApplyResources(timeZoneDisplayNameDataGridViewTextBoxColumn, "timeZoneDisplayNameDataGridViewTextBoxColumn");
            timeZoneDisplayNameDataGridViewTextBoxColumn.Name = "timeZoneDisplayNameDataGridViewTextBoxColumn";
            timeZoneDisplayNameDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // timeStringMinutesDataGridViewTextBoxColumn
            // 
            timeStringMinutesDataGridViewTextBoxColumn.DataPropertyName = "TimeStringMinutes";
            resources.ApplyResources(timeStringMinutesDataGridViewTextBoxColumn, "timeStringMinutesDataGridViewTextBoxColumn");
            timeStringMinutesDataGridViewTextBoxColumn.Name = "timeStringMinutesDataGridViewTextBoxColumn";
            timeStringMinutesDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // hasMessageContentDataGridViewCheckBoxColumn
            // 
            hasMessageContentDataGridViewCheckBoxColumn.DataPropertyName = "HasMessageContent";
            resources.ApplyResources(hasMessageContentDataGridViewCheckBoxColumn, "hasMessageContentDataGridViewCheckBoxColumn");
            hasMessageContentDataGridViewCheckBoxColumn.Name = "hasMessageContentDataGridViewCheckBoxColumn";
            hasMessageContentDataGridViewCheckBoxColumn.ReadOnly = true;
            // 
            // commentsDataGridViewTextBoxColumn1
            // 
            commentsDataGridViewTextBoxColumn1.DataPropertyName = "Comments";
            resources.ApplyResources(commentsDataGridViewTextBoxColumn1, "commentsDataGridViewTextBoxColumn1");
            commentsDataGridViewTextBoxColumn1.Name = "commentsDataGridViewTextBoxColumn1";
            commentsDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // categoryIDDataGridViewTextBoxColumn
            // 
            categoryIDDataGridViewTextBoxColumn.DataPropertyName = "CategoryID";
            resources.ApplyResources(categoryIDDataGridViewTextBoxColumn, "categoryIDDataGridViewTextBoxColumn");
            categoryIDDataGridViewTextBoxColumn.Name = "categoryIDDataGridViewTextBoxColumn";
            categoryIDDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // categoryNameDataGridViewTextBoxColumn
            // 
            categoryNameDataGridViewTextBoxColumn.DataPropertyName = "CategoryName";
            resources.ApplyResources(categoryNameDataGridViewTextBoxColumn, "categoryNameDataGridViewTextBoxColumn");
            categoryNameDataGridViewTextBoxColumn.Name = "categoryNameDataGridViewTextBoxColumn";
            categoryNameDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // categoryIconUrlDataGridViewTextBoxColumn
            // 
            categoryIconUrlDataGridViewTextBoxColumn.DataPropertyName = "CategoryIconUrl";
            resources.ApplyResources(categoryIconUrlDataGridViewTextBoxColumn, "categoryIconUrlDataGridViewTextBoxColumn");
            categoryIconUrlDataGridViewTextBoxColumn.Name = "categoryIconUrlDataGridViewTextBoxColumn";
            categoryIconUrlDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // messageExpiresDataGridViewCheckBoxColumn
            // 
            messageExpiresDataGridViewCheckBoxColumn.DataPropertyName = "MessageExpires";
            resources.ApplyResources(messageExpiresDataGridViewCheckBoxColumn, "messageExpiresDataGridViewCheckBoxColumn");
            messageExpiresDataGridViewCheckBoxColumn.Name = "messageExpiresDataGridViewCheckBoxColumn";
            messageExpiresDataGridViewCheckBoxColumn.ReadOnly = true;
            // 
            // toDeleteDataGridViewCheckBoxColumn
            // 
            toDeleteDataGridViewCheckBoxColumn.DataPropertyName = "ToDelete";
            resources.ApplyResources(toDeleteDataGridViewCheckBoxColumn, "toDeleteDataGridViewCheckBoxColumn");
            toDeleteDataGridViewCheckBoxColumn.Name = "toDeleteDataGridViewCheckBoxColumn";
            toDeleteDataGridViewCheckBoxColumn.ReadOnly = true;
            // 
            // mD5HashDataGridViewTextBoxColumn1
            // 
            mD5HashDataGridViewTextBoxColumn1.DataPropertyName = "MD5Hash";
            resources.ApplyResources(mD5HashDataGridViewTextBoxColumn1, "mD5HashDataGridViewTextBoxColumn1");
            mD5HashDataGridViewTextBoxColumn1.Name = "mD5HashDataGridViewTextBoxColumn1";
            mD5HashDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // encryptionKeyIdDataGridViewTextBoxColumn
            // 
            encryptionKeyIdDataGridViewTextBoxColumn.DataPropertyName = "EncryptionKeyId";
            resources.ApplyResources(encryptionKeyIdDataGridViewTextBoxColumn, "encryptionKeyIdDataGridViewTextBoxColumn");
            encryptionKeyIdDataGridViewTextBoxColumn.Name = "encryptionKeyIdDataGridViewTextBoxColumn";
            encryptionKeyIdDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // syncStatusDataGridViewTextBoxColumn
            // 
            syncStatusDataGridViewTextBoxColumn.DataPropertyName = "SyncStatus";
            resources.ApplyResources(syncStatusDataGridViewTextBoxColumn, "syncStatusDataGridViewTextBoxColumn");
            syncStatusDataGridViewTextBoxColumn.Name = "syncStatusDataGridViewTextBoxColumn";
            syncStatusDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // messageAttachmentLinksDataGridViewTextBoxColumn
            // 
            messageAttachmentLinksDataGridViewTextBoxColumn.DataPropertyName = "MessageAttachmentLinks";
            resources.ApplyResources(messageAttachmentLinksDataGridViewTextBoxColumn, "messageAttachmentLinksDataGridViewTextBoxColumn");
            messageAttachmentLinksDataGridViewTextBoxColumn.Name = "messageAttachmentLinksDataGridViewTextBoxColumn";
            messageAttachmentLinksDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // messageLinkWithRelatedDataGridViewTextBoxColumn
            // 
            messageLinkWithRelatedDataGridViewTextBoxColumn.DataPropertyName = "MessageLinkWithRelated";
            resources.ApplyResources(messageLinkWithRelatedDataGridViewTextBoxColumn, "messageLinkWithRelatedDataGridViewTextBoxColumn");
            messageLinkWithRelatedDataGridViewTextBoxColumn.Name = "messageLinkWithRelatedDataGridViewTextBoxColumn";
            messageLinkWithRelatedDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // messageLinkWithoutRelatedDataGridViewTextBoxColumn
            // 
            messageLinkWithoutRelatedDataGridViewTextBoxColumn.DataPropertyName = "MessageLinkWithoutRelated";
            resources.ApplyResources(messageLinkWithoutRelatedDataGridViewTextBoxColumn, "messageLinkWithoutRelatedDataGridViewTextBoxColumn");
            messageLinkWithoutRelatedDataGridViewTextBoxColumn.Name = "messageLinkWithoutRelatedDataGridViewTextBoxColumn";
            messageLinkWithoutRelatedDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // messageContentForEmailBodyDataGridViewTextBoxColumn
            // 
            messageContentForEmailBodyDataGridViewTextBoxColumn.DataPropertyName = "MessageContentForEmailBody";
            resources.ApplyResources(messageContentForEmailBodyDataGridViewTextBoxColumn, "messageContentForEmailBodyDataGridViewTextBoxColumn");
            messageContentForEmailBodyDataGridViewTextBoxColumn.Name = "messageContentForEmailBodyDataGridViewTextBoxColumn";
            messageContentForEmailBodyDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // messageContentForEmailBodyWithLinkDataGridViewTextBoxColumn
            // 
            messageContentForEmailBodyWithLinkDataGridViewTextBoxColumn.DataPropertyName = "MessageContentForEmailBodyWithLink";
            resources.ApplyResources(messageContentForEmailBodyWithLinkDataGridViewTextBoxColumn, "messageContentForEmailBodyWithLinkDataGridViewTextBoxColumn");
            messageContentForEmailBodyWithLinkDataGridViewTextBoxColumn.Name = "messageContentForEmailBodyWithLinkDataGridViewTextBoxColumn";
            messageContentForEmailBodyWithLinkDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // splitContainerRelatedDetails
            // 
            resources.ApplyResources(splitContainerRelatedDetails, "splitContainerRelatedDetails");
            splitContainerRelatedDetails.Name = "splitContainerRelatedDetails";
            // 
            // splitContainerRelatedDetails.Panel1
            // 
            splitContainerRelatedDetails.Panel1.Controls.Add(grpBoxConversation);
            // 
            // splitContainerRelatedDetails.Panel2
            // 
            splitContainerRelatedDetails.Panel2.Controls.Add(grpBoxAttachments);
            // 
            // grpBoxConversation
            // 
            grpBoxConversation.Controls.Add(_dgvRelatedMessages);
            resources.ApplyResources(grpBoxConversation, "grpBoxConversation");
            grpBoxConversation.Name = "grpBoxConversation";
            grpBoxConversation.TabStop = false;
            // 
            // _dgvRelatedMessages
            // 
            _dgvRelatedMessages.AllowUserToAddRows = false;
            _dgvRelatedMessages.AllowUserToDeleteRows = false;
            _dgvRelatedMessages.AutoGenerateColumns = false;
            _dgvRelatedMessages.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _dgvRelatedMessages.Columns.AddRange(new DataGridViewColumn[]
            {
                messageIDDataGridViewTextBoxColumn2,
                directionFlagDataGridViewTextBoxColumn1,
                messageTimeDataGridViewTextBoxColumn1,
                fromDisplayDataGridViewTextBoxColumn1,
                messageContentDataGridViewTextBoxColumn1,
                encryptedMessageIDDataGridViewTextBoxColumn1,
                timeStringDataGridViewTextBoxColumn1,
                messageGuidDataGridViewTextBoxColumn1,
                timeStringMinutesDataGridViewTextBoxColumn1,
                timeZoneDisplayNameDataGridViewTextBoxColumn1,
                uploadMessagesDataGridViewCheckBoxColumn,
                convertedMessageTimeDataGridViewTextBoxColumn1,
                dayOfWeekDataGridViewTextBoxColumn1,
                dateStringDataGridViewTextBoxColumn1,
                extnNumberDataGridViewTextBoxColumn2,
                numberStringDataGridViewTextBoxColumn1,
                extensionsRidDataGridViewTextBoxColumn2,
                extensionIdDataGridViewTextBoxColumn1,
                dialogIdDataGridViewTextBoxColumn1,
                externalDialogIdDataGridViewTextBoxColumn1,
                fromNumberDataGridViewTextBoxColumn2,
                toNumberDataGridViewTextBoxColumn2,
                fromNameDataGridViewTextBoxColumn1,
                toNameDataGridViewTextBoxColumn1,
                toDisplayDataGridViewTextBoxColumn1,
                hasMessageContentDataGridViewCheckBoxColumn1,
                commentsDataGridViewTextBoxColumn2,
                categoryIDDataGridViewTextBoxColumn1,
                categoryNameDataGridViewTextBoxColumn1,
                categoryIconUrlDataGridViewTextBoxColumn1,
                relatedMessagesCountDataGridViewTextBoxColumn1,
                messageExpiresDataGridViewCheckBoxColumn1,
                toDeleteDataGridViewCheckBoxColumn1,
                mD5HashDataGridViewTextBoxColumn3,
                encryptionKeyIdDataGridViewTextBoxColumn1,
                syncStatusDataGridViewTextBoxColumn1,
                messageAttachmentLinksDataGridViewTextBoxColumn1,
                messageLinkWithRelatedDataGridViewTextBoxColumn1,
                messageLinkWithoutRelatedDataGridViewTextBoxColumn1,
                messageContentForEmailBodyDataGridViewTextBoxColumn1,
                messageContentForEmailBodyWithLinkDataGridViewTextBoxColumn1
            });
            _dgvRelatedMessages.DataSource = _relatedMessagesBindingSource;
            resources.ApplyResources(_dgvRelatedMessages, "_dgvRelatedMessages");
            _dgvRelatedMessages.EditMode = DataGridViewEditMode.EditProgrammatically;
            _dgvRelatedMessages.Name = "_dgvRelatedMessages";
            _dgvRelatedMessages.ReadOnly = true;
            _dgvRelatedMessages.DataBindingComplete += DgvRelatedMessagesDataBindingComplete;
            // 
            // messageIDDataGridViewTextBoxColumn2
            // 
            messageIDDataGridViewTextBoxColumn2.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
            messageIDDataGridViewTextBoxColumn2.DataPropertyName = "MessageID";
            resources.ApplyResources(messageIDDataGridViewTextBoxColumn2, "messageIDDataGridViewTextBoxColumn2");
            messageIDDataGridViewTextBoxColumn2.Name = "messageIDDataGridViewTextBoxColumn2";
            messageIDDataGridViewTextBoxColumn2.ReadOnly = true;
            // 
            // directionFlagDataGridViewTextBoxColumn1
            // 
            directionFlagDataGridViewTextBoxColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
            directionFlagDataGridViewTextBoxColumn1.DataPropertyName = "DirectionFlag";
            resources.ApplyResources(directionFlagDataGridViewTextBoxColumn1, "directionFlagDataGridViewTextBoxColumn1");
            directionFlagDataGridViewTextBoxColumn1.Name = "directionFlagDataGridViewTextBoxColumn1";
            directionFlagDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // messageTimeDataGridViewTextBoxColumn1
            // 
            messageTimeDataGridViewTextBoxColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            messageTimeDataGridViewTextBoxColumn1.DataPropertyName = "MessageTime";
            resources.ApplyResources(messageTimeDataGridViewTextBoxColumn1, "messageTimeDataGridViewTextBoxColumn1");
            messageTimeDataGridViewTextBoxColumn1.Name = "messageTimeDataGridViewTextBoxColumn1";
            messageTimeDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // fromDisplayDataGridViewTextBoxColumn1
            // 
            fromDisplayDataGridViewTextBoxColumn1.DataPropertyName = "FromDisplay";
            resources.ApplyResources(fromDisplayDataGridViewTextBoxColumn1, "fromDisplayDataGridViewTextBoxColumn1");
            fromDisplayDataGridViewTextBoxColumn1.Name = "fromDisplayDataGridViewTextBoxColumn1";
            fromDisplayDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // messageContentDataGridViewTextBoxColumn1
            // 
            messageContentDataGridViewTextBoxColumn1.DataPropertyName = "MessageContent";
            resources.ApplyResources(messageContentDataGridViewTextBoxColumn1, "messageContentDataGridViewTextBoxColumn1");
            messageContentDataGridViewTextBoxColumn1.Name = "messageContentDataGridViewTextBoxColumn1";
            messageContentDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // encryptedMessageIDDataGridViewTextBoxColumn1
            // 
            encryptedMessageIDDataGridViewTextBoxColumn1.DataPropertyName = "EncryptedMessageID";
            resources.ApplyResources(encryptedMessageIDDataGridViewTextBoxColumn1, "encryptedMessageIDDataGridViewTextBoxColumn1");
            encryptedMessageIDDataGridViewTextBoxColumn1.Name = "encryptedMessageIDDataGridViewTextBoxColumn1";
            encryptedMessageIDDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // timeStringDataGridViewTextBoxColumn1
            // 
            timeStringDataGridViewTextBoxColumn1.DataPropertyName = "TimeString";
            resources.ApplyResources(timeStringDataGridViewTextBoxColumn1, "timeStringDataGridViewTextBoxColumn1");
            timeStringDataGridViewTextBoxColumn1.Name = "timeStringDataGridViewTextBoxColumn1";
            timeStringDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // messageGuidDataGridViewTextBoxColumn1
            // 
            messageGuidDataGridViewTextBoxColumn1.DataPropertyName = "MessageGuid";
            resources.ApplyResources(messageGuidDataGridViewTextBoxColumn1, "messageGuidDataGridViewTextBoxColumn1");
            messageGuidDataGridViewTextBoxColumn1.Name = "messageGuidDataGridViewTextBoxColumn1";
            messageGuidDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // timeStringMinutesDataGridViewTextBoxColumn1
            // 
            timeStringMinutesDataGridViewTextBoxColumn1.DataPropertyName = "TimeStringMinutes";
            resources.ApplyResources(timeStringMinutesDataGridViewTextBoxColumn1, "timeStringMinutesDataGridViewTextBoxColumn1");
            timeStringMinutesDataGridViewTextBoxColumn1.Name = "timeStringMinutesDataGridViewTextBoxColumn1";
            timeStringMinutesDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // timeZoneDisplayNameDataGridViewTextBoxColumn1
            // 
            timeZoneDisplayNameDataGridViewTextBoxColumn1.DataPropertyName = "TimeZoneDisplayName";
            resources.ApplyResources(timeZoneDisplayNameDataGridViewTextBoxColumn1, "timeZoneDisplayNameDataGridViewTextBoxColumn1");
            timeZoneDisplayNameDataGridViewTextBoxColumn1.Name = "timeZoneDisplayNameDataGridViewTextBoxColumn1";
            timeZoneDisplayNameDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // uploadMessagesDataGridViewCheckBoxColumn
            // 
            uploadMessagesDataGridViewCheckBoxColumn.DataPropertyName = "UploadMessages";
            resources.ApplyResources(uploadMessagesDataGridViewCheckBoxColumn, "uploadMessagesDataGridViewCheckBoxColumn");
            uploadMessagesDataGridViewCheckBoxColumn.Name = "uploadMessagesDataGridViewCheckBoxColumn";
            uploadMessagesDataGridViewCheckBoxColumn.ReadOnly = true;
            // 
            // convertedMessageTimeDataGridViewTextBoxColumn1
            // 
            convertedMessageTimeDataGridViewTextBoxColumn1.DataPropertyName = "ConvertedMessageTime";
            resources.ApplyResources(convertedMessageTimeDataGridViewTextBoxColumn1, "convertedMessageTimeDataGridViewTextBoxColumn1");
            convertedMessageTimeDataGridViewTextBoxColumn1.Name = "convertedMessageTimeDataGridViewTextBoxColumn1";
            convertedMessageTimeDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dayOfWeekDataGridViewTextBoxColumn1
            // 
            dayOfWeekDataGridViewTextBoxColumn1.DataPropertyName = "DayOfWeek";
            resources.ApplyResources(dayOfWeekDataGridViewTextBoxColumn1, "dayOfWeekDataGridViewTextBoxColumn1");
            dayOfWeekDataGridViewTextBoxColumn1.Name = "dayOfWeekDataGridViewTextBoxColumn1";
            dayOfWeekDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dateStringDataGridViewTextBoxColumn1
            // 
            dateStringDataGridViewTextBoxColumn1.DataPropertyName = "DateString";
            resources.ApplyResources(dateStringDataGridViewTextBoxColumn1, "dateStringDataGridViewTextBoxColumn1");
            dateStringDataGridViewTextBoxColumn1.Name = "dateStringDataGridViewTextBoxColumn1";
            dateStringDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // extnNumberDataGridViewTextBoxColumn2
            // 
            extnNumberDataGridViewTextBoxColumn2.DataPropertyName = "ExtnNumber";
            resources.ApplyResources(extnNumberDataGridViewTextBoxColumn2, "extnNumberDataGridViewTextBoxColumn2");
            extnNumberDataGridViewTextBoxColumn2.Name = "extnNumberDataGridViewTextBoxColumn2";
            extnNumberDataGridViewTextBoxColumn2.ReadOnly = true;
            // 
            // numberStringDataGridViewTextBoxColumn1
            // 
            numberStringDataGridViewTextBoxColumn1.DataPropertyName = "NumberString";
            resources.ApplyResources(numberStringDataGridViewTextBoxColumn1, "numberStringDataGridViewTextBoxColumn1");
            numberStringDataGridViewTextBoxColumn1.Name = "numberStringDataGridViewTextBoxColumn1";
            numberStringDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // extensionsRidDataGridViewTextBoxColumn2
            // 
            extensionsRidDataGridViewTextBoxColumn2.DataPropertyName = "ExtensionsRid";
            resources.ApplyResources(extensionsRidDataGridViewTextBoxColumn2, "extensionsRidDataGridViewTextBoxColumn2");
            extensionsRidDataGridViewTextBoxColumn2.Name = "extensionsRidDataGridViewTextBoxColumn2";
            extensionsRidDataGridViewTextBoxColumn2.ReadOnly = true;
            // 
            // extensionIdDataGridViewTextBoxColumn1
            // 
            extensionIdDataGridViewTextBoxColumn1.DataPropertyName = "ExtensionId";
            resources.ApplyResources(extensionIdDataGridViewTextBoxColumn1, "extensionIdDataGridViewTextBoxColumn1");
            extensionIdDataGridViewTextBoxColumn1.Name = "extensionIdDataGridViewTextBoxColumn1";
            extensionIdDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dialogIdDataGridViewTextBoxColumn1
            // 
            dialogIdDataGridViewTextBoxColumn1.DataPropertyName = "DialogId";
            resources.ApplyResources(dialogIdDataGridViewTextBoxColumn1, "dialogIdDataGridViewTextBoxColumn1");
            dialogIdDataGridViewTextBoxColumn1.Name = "dialogIdDataGridViewTextBoxColumn1";
            dialogIdDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // externalDialogIdDataGridViewTextBoxColumn1
            // 
            externalDialogIdDataGridViewTextBoxColumn1.DataPropertyName = "ExternalDialogId";
            resources.ApplyResources(externalDialogIdDataGridViewTextBoxColumn1, "externalDialogIdDataGridViewTextBoxColumn1");
            externalDialogIdDataGridViewTextBoxColumn1.Name = "externalDialogIdDataGridViewTextBoxColumn1";
            externalDialogIdDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // fromNumberDataGridViewTextBoxColumn2
            // 
            fromNumberDataGridViewTextBoxColumn2.DataPropertyName = "FromNumber";
            resources.ApplyResources(fromNumberDataGridViewTextBoxColumn2, "fromNumberDataGridViewTextBoxColumn2");
            fromNumberDataGridViewTextBoxColumn2.Name = "fromNumberDataGridViewTextBoxColumn2";
            fromNumberDataGridViewTextBoxColumn2.ReadOnly = true;
            // 
            // toNumberDataGridViewTextBoxColumn2
            // 
            toNumberDataGridViewTextBoxColumn2.DataPropertyName = "ToNumber";
            resources.ApplyResources(toNumberDataGridViewTextBoxColumn2, "toNumberDataGridViewTextBoxColumn2");
            toNumberDataGridViewTextBoxColumn2.Name = "toNumberDataGridViewTextBoxColumn2";
            toNumberDataGridViewTextBoxColumn2.ReadOnly = true;
            // 
            // fromNameDataGridViewTextBoxColumn1
            // 
            fromNameDataGridViewTextBoxColumn1.DataPropertyName = "FromName";
            resources.ApplyResources(fromNameDataGridViewTextBoxColumn1, "fromNameDataGridViewTextBoxColumn1");
            fromNameDataGridViewTextBoxColumn1.Name = "fromNameDataGridViewTextBoxColumn1";
            fromNameDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // toNameDataGridViewTextBoxColumn1
            // 
            toNameDataGridViewTextBoxColumn1.DataPropertyName = "ToName";
            resources.ApplyResources(toNameDataGridViewTextBoxColumn1, "toNameDataGridViewTextBoxColumn1");
            toNameDataGridViewTextBoxColumn1.Name = "toNameDataGridViewTextBoxColumn1";
            toNameDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // toDisplayDataGridViewTextBoxColumn1
            // 
            toDisplayDataGridViewTextBoxColumn1.DataPropertyName = "ToDisplay";
            resources.ApplyResources(toDisplayDataGridViewTextBoxColumn1, "toDisplayDataGridViewTextBoxColumn1");
            toDisplayDataGridViewTextBoxColumn1.Name = "toDisplayDataGridViewTextBoxColumn1";
            toDisplayDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // hasMessageContentDataGridViewCheckBoxColumn1
            // 
            hasMessageContentDataGridViewCheckBoxColumn1.DataPropertyName = "HasMessageContent";
            resources.ApplyResources(hasMessageContentDataGridViewCheckBoxColumn1, "hasMessageContentDataGridViewCheckBoxColumn1");
            hasMessageContentDataGridViewCheckBoxColumn1.Name = "hasMessageContentDataGridViewCheckBoxColumn1";
            hasMessageContentDataGridViewCheckBoxColumn1.ReadOnly = true;
            // 
            // commentsDataGridViewTextBoxColumn2
            // 
            commentsDataGridViewTextBoxColumn2.DataPropertyName = "Comments";
            resources.ApplyResources(commentsDataGridViewTextBoxColumn2, "commentsDataGridViewTextBoxColumn2");
            commentsDataGridViewTextBoxColumn2.Name = "commentsDataGridViewTextBoxColumn2";
            commentsDataGridViewTextBoxColumn2.ReadOnly = true;
            // 
            // categoryIDDataGridViewTextBoxColumn1
            // 
            categoryIDDataGridViewTextBoxColumn1.DataPropertyName = "CategoryID";
            resources.ApplyResources(categoryIDDataGridViewTextBoxColumn1, "categoryIDDataGridViewTextBoxColumn1");
            categoryIDDataGridViewTextBoxColumn1.Name = "categoryIDDataGridViewTextBoxColumn1";
            categoryIDDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // categoryNameDataGridViewTextBoxColumn1
            // 
            categoryNameDataGridViewTextBoxColumn1.DataPropertyName = "CategoryName";
            resources.ApplyResources(categoryNameDataGridViewTextBoxColumn1, "categoryNameDataGridViewTextBoxColumn1");
            categoryNameDataGridViewTextBoxColumn1.Name = "categoryNameDataGridViewTextBoxColumn1";
            categoryNameDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // categoryIconUrlDataGridViewTextBoxColumn1
            // 
            categoryIconUrlDataGridViewTextBoxColumn1.DataPropertyName = "CategoryIconUrl";
            resources.ApplyResources(categoryIconUrlDataGridViewTextBoxColumn1, "categoryIconUrlDataGridViewTextBoxColumn1");
            categoryIconUrlDataGridViewTextBoxColumn1.Name = "categoryIconUrlDataGridViewTextBoxColumn1";
            categoryIconUrlDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // relatedMessagesCountDataGridViewTextBoxColumn1
            // 
            relatedMessagesCountDataGridViewTextBoxColumn1.DataPropertyName = "RelatedMessagesCount";
            resources.ApplyResources(relatedMessagesCountDataGridViewTextBoxColumn1, "relatedMessagesCountDataGridViewTextBoxColumn1");
            relatedMessagesCountDataGridViewTextBoxColumn1.Name = "relatedMessagesCountDataGridViewTextBoxColumn1";
            relatedMessagesCountDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // messageExpiresDataGridViewCheckBoxColumn1
            // 
            messageExpiresDataGridViewCheckBoxColumn1.DataPropertyName = "MessageExpires";
            resources.ApplyResources(messageExpiresDataGridViewCheckBoxColumn1, "messageExpiresDataGridViewCheckBoxColumn1");
            messageExpiresDataGridViewCheckBoxColumn1.Name = "messageExpiresDataGridViewCheckBoxColumn1";
            messageExpiresDataGridViewCheckBoxColumn1.ReadOnly = true;
            // 
            // toDeleteDataGridViewCheckBoxColumn1
            // 
            toDeleteDataGridViewCheckBoxColumn1.DataPropertyName = "ToDelete";
            resources.ApplyResources(toDeleteDataGridViewCheckBoxColumn1, "toDeleteDataGridViewCheckBoxColumn1");
            toDeleteDataGridViewCheckBoxColumn1.Name = "toDeleteDataGridViewCheckBoxColumn1";
            toDeleteDataGridViewCheckBoxColumn1.ReadOnly = true;
            // 
            // mD5HashDataGridViewTextBoxColumn3
            // 
            mD5HashDataGridViewTextBoxColumn3.DataPropertyName = "MD5Hash";
            resources.ApplyResources(mD5HashDataGridViewTextBoxColumn3, "mD5HashDataGridViewTextBoxColumn3");
            mD5HashDataGridViewTextBoxColumn3.Name = "mD5HashDataGridViewTextBoxColumn3";
            mD5HashDataGridViewTextBoxColumn3.ReadOnly = true;
            // 
            // encryptionKeyIdDataGridViewTextBoxColumn1
            // 
            encryptionKeyIdDataGridViewTextBoxColumn1.DataPropertyName = "EncryptionKeyId";
            resources.ApplyResources(encryptionKeyIdDataGridViewTextBoxColumn1, "encryptionKeyIdDataGridViewTextBoxColumn1");
            encryptionKeyIdDataGridViewTextBoxColumn1.Name = "encryptionKeyIdDataGridViewTextBoxColumn1";
            encryptionKeyIdDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // syncStatusDataGridViewTextBoxColumn1
            // 
            syncStatusDataGridViewTextBoxColumn1.DataPropertyName = "SyncStatus";
            resources.ApplyResources(syncStatusDataGridViewTextBoxColumn1, "syncStatusDataGridViewTextBoxColumn1");
            syncStatusDataGridViewTextBoxColumn1.Name = "syncStatusDataGridViewTextBoxColumn1";
            syncStatusDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // messageAttachmentLinksDataGridViewTextBoxColumn1
            // 
            messageAttachmentLinksDataGridViewTextBoxColumn1.DataPropertyName = "MessageAttachmentLinks";
            resources.ApplyResources(messageAttachmentLinksDataGridViewTextBoxColumn1, "messageAttachmentLinksDataGridViewTextBoxColumn1");
            messageAttachmentLinksDataGridViewTextBoxColumn1.Name = "messageAttachmentLinksDataGridViewTextBoxColumn1";
            messageAttachmentLinksDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // messageLinkWithRelatedDataGridViewTextBoxColumn1
            // 
            messageLinkWithRelatedDataGridViewTextBoxColumn1.DataPropertyName = "MessageLinkWithRelated";
            resources.ApplyResources(messageLinkWithRelatedDataGridViewTextBoxColumn1, "messageLinkWithRelatedDataGridViewTextBoxColumn1");
            messageLinkWithRelatedDataGridViewTextBoxColumn1.Name = "messageLinkWithRelatedDataGridViewTextBoxColumn1";
            messageLinkWithRelatedDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // messageLinkWithoutRelatedDataGridViewTextBoxColumn1
            // 
            messageLinkWithoutRelatedDataGridViewTextBoxColumn1.DataPropertyName = "MessageLinkWithoutRelated";
            resources.ApplyResources(messageLinkWithoutRelatedDataGridViewTextBoxColumn1, "messageLinkWithoutRelatedDataGridViewTextBoxColumn1");
            messageLinkWithoutRelatedDataGridViewTextBoxColumn1.Name = "messageLinkWithoutRelatedDataGridViewTextBoxColumn1";
            messageLinkWithoutRelatedDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // messageContentForEmailBodyDataGridViewTextBoxColumn1
            // 
            messageContentForEmailBodyDataGridViewTextBoxColumn1.DataPropertyName = "MessageContentForEmailBody";
            resources.ApplyResources(messageContentForEmailBodyDataGridViewTextBoxColumn1, "messageContentForEmailBodyDataGridViewTextBoxColumn1");
            messageContentForEmailBodyDataGridViewTextBoxColumn1.Name = "messageContentForEmailBodyDataGridViewTextBoxColumn1";
            messageContentForEmailBodyDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // messageContentForEmailBodyWithLinkDataGridViewTextBoxColumn1
            // 
            messageContentForEmailBodyWithLinkDataGridViewTextBoxColumn1.DataPropertyName = "MessageContentForEmailBodyWithLink";
            resources.ApplyResources(messageContentForEmailBodyWithLinkDataGridViewTextBoxColumn1, "messageContentForEmailBodyWithLinkDataGridViewTextBoxColumn1");
            messageContentForEmailBodyWithLinkDataGridViewTextBoxColumn1.Name = "messageContentForEmailBodyWithLinkDataGridViewTextBoxColumn1";
            messageContentForEmailBodyWithLinkDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // _relatedMessagesBindingSource
            // 
            _relatedMessagesBindingSource.DataSource = typeof (IndexLayoutRelatedMessagesCSV);
            // 
            // grpBoxAttachments
            // 
            grpBoxAttachments.Controls.Add(_dgvMessageAttachments);
            resources.ApplyResources(grpBoxAttachments, "grpBoxAttachments");
            grpBoxAttachments.Name = "grpBoxAttachments";
            grpBoxAttachments.TabStop = false;
            // 
            // _dgvMessageAttachments
            // 
            _dgvMessageAttachments.AllowUserToAddRows = false;
            _dgvMessageAttachments.AllowUserToDeleteRows = false;
            _dgvMessageAttachments.AutoGenerateColumns = false;
            _dgvMessageAttachments.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _dgvMessageAttachments.Columns.AddRange(new DataGridViewColumn[]
            {
                messageIdDataGridViewTextBoxColumn1,
                messageAttachmentFileLocationDataGridViewTextBoxColumn,
                originalFilenameDataGridViewTextBoxColumn,
                storageSizeDataGridViewTextBoxColumn,
                fileSizeInMBDataGridViewTextBoxColumn,
                mD5HashDataGridViewTextBoxColumn2,
                messageAttachmentIDDataGridViewTextBoxColumn,
                encryptedMessageAttachmentIDDataGridViewTextBoxColumn,
                uploadMessageAttachmentDataGridViewCheckBoxColumn,
                contentLengthDataGridViewTextBoxColumn,
                dataGridViewTextBoxColumn1,
                hasMessageAttachmentFileLocationDataGridViewCheckBoxColumn,
                extensionsRidDataGridViewTextBoxColumn1,
                messageAttachmentPathDataGridViewTextBoxColumn
            });
            _dgvMessageAttachments.DataSource = _messageAttachmentBindingSource;
            resources.ApplyResources(_dgvMessageAttachments, "_dgvMessageAttachments");
            _dgvMessageAttachments.EditMode = DataGridViewEditMode.EditProgrammatically;
            _dgvMessageAttachments.Name = "_dgvMessageAttachments";
            _dgvMessageAttachments.ReadOnly = true;
            _dgvMessageAttachments.CellContentClick += DgvMessageAttachmentsCellContentClick;
            _dgvMessageAttachments.CellContentDoubleClick += DgvMessageAttachmentsCellContentDoubleClick;
            _dgvMessageAttachments.DataBindingComplete += DgvMessageAttachmentsDataBindingComplete;
            // 
            // messageIdDataGridViewTextBoxColumn1
            // 
            messageIdDataGridViewTextBoxColumn1.DataPropertyName = "MessageId";
            resources.ApplyResources(messageIdDataGridViewTextBoxColumn1, "messageIdDataGridViewTextBoxColumn1");
            messageIdDataGridViewTextBoxColumn1.Name = "messageIdDataGridViewTextBoxColumn1";
            messageIdDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // messageAttachmentFileLocationDataGridViewTextBoxColumn
            // 
            messageAttachmentFileLocationDataGridViewTextBoxColumn.DataPropertyName = "MessageAttachmentFileLocation";
            resources.ApplyResources(messageAttachmentFileLocationDataGridViewTextBoxColumn, "messageAttachmentFileLocationDataGridViewTextBoxColumn");
            messageAttachmentFileLocationDataGridViewTextBoxColumn.Name = "messageAttachmentFileLocationDataGridViewTextBoxColumn";
            messageAttachmentFileLocationDataGridViewTextBoxColumn.ReadOnly = true;
            messageAttachmentFileLocationDataGridViewTextBoxColumn.Resizable = DataGridViewTriState.True;
            messageAttachmentFileLocationDataGridViewTextBoxColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            // 
            // originalFilenameDataGridViewTextBoxColumn
            // 
            originalFilenameDataGridViewTextBoxColumn.DataPropertyName = "OriginalFilename";
            resources.ApplyResources(originalFilenameDataGridViewTextBoxColumn, "originalFilenameDataGridViewTextBoxColumn");
            originalFilenameDataGridViewTextBoxColumn.Name = "originalFilenameDataGridViewTextBoxColumn";
            originalFilenameDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // storageSizeDataGridViewTextBoxColumn
            // 
            storageSizeDataGridViewTextBoxColumn.DataPropertyName = "StorageSize";
            resources.ApplyResources(storageSizeDataGridViewTextBoxColumn, "storageSizeDataGridViewTextBoxColumn");
            storageSizeDataGridViewTextBoxColumn.Name = "storageSizeDataGridViewTextBoxColumn";
            storageSizeDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // fileSizeInMBDataGridViewTextBoxColumn
            // 
            fileSizeInMBDataGridViewTextBoxColumn.DataPropertyName = "FileSizeInMB";
            resources.ApplyResources(fileSizeInMBDataGridViewTextBoxColumn, "fileSizeInMBDataGridViewTextBoxColumn");
            fileSizeInMBDataGridViewTextBoxColumn.Name = "fileSizeInMBDataGridViewTextBoxColumn";
            fileSizeInMBDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // mD5HashDataGridViewTextBoxColumn2
            // 
            mD5HashDataGridViewTextBoxColumn2.DataPropertyName = "MD5Hash";
            resources.ApplyResources(mD5HashDataGridViewTextBoxColumn2, "mD5HashDataGridViewTextBoxColumn2");
            mD5HashDataGridViewTextBoxColumn2.Name = "mD5HashDataGridViewTextBoxColumn2";
            mD5HashDataGridViewTextBoxColumn2.ReadOnly = true;
            // 
            // messageAttachmentIDDataGridViewTextBoxColumn
            // 
            messageAttachmentIDDataGridViewTextBoxColumn.DataPropertyName = "MessageAttachmentID";
            resources.ApplyResources(messageAttachmentIDDataGridViewTextBoxColumn, "messageAttachmentIDDataGridViewTextBoxColumn");
            messageAttachmentIDDataGridViewTextBoxColumn.Name = "messageAttachmentIDDataGridViewTextBoxColumn";
            messageAttachmentIDDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // encryptedMessageAttachmentIDDataGridViewTextBoxColumn
            // 
            encryptedMessageAttachmentIDDataGridViewTextBoxColumn.DataPropertyName = "EncryptedMessageAttachmentID";
            resources.ApplyResources(encryptedMessageAttachmentIDDataGridViewTextBoxColumn, "encryptedMessageAttachmentIDDataGridViewTextBoxColumn");
            encryptedMessageAttachmentIDDataGridViewTextBoxColumn.Name = "encryptedMessageAttachmentIDDataGridViewTextBoxColumn";
            encryptedMessageAttachmentIDDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // uploadMessageAttachmentDataGridViewCheckBoxColumn
            // 
            uploadMessageAttachmentDataGridViewCheckBoxColumn.DataPropertyName = "UploadMessageAttachment";
            resources.ApplyResources(uploadMessageAttachmentDataGridViewCheckBoxColumn, "uploadMessageAttachmentDataGridViewCheckBoxColumn");
            uploadMessageAttachmentDataGridViewCheckBoxColumn.Name = "uploadMessageAttachmentDataGridViewCheckBoxColumn";
            uploadMessageAttachmentDataGridViewCheckBoxColumn.ReadOnly = true;
            // 
            // contentLengthDataGridViewTextBoxColumn
            // 
            contentLengthDataGridViewTextBoxColumn.DataPropertyName = "ContentLength";
            resources.ApplyResources(contentLengthDataGridViewTextBoxColumn, "contentLengthDataGridViewTextBoxColumn");
            contentLengthDataGridViewTextBoxColumn.Name = "contentLengthDataGridViewTextBoxColumn";
            contentLengthDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn1
            // 
            dataGridViewTextBoxColumn1.DataPropertyName = "DiskSize";
            resources.ApplyResources(dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // hasMessageAttachmentFileLocationDataGridViewCheckBoxColumn
            // 
            hasMessageAttachmentFileLocationDataGridViewCheckBoxColumn.DataPropertyName = "HasMessageAttachmentFileLocation";
            resources.ApplyResources(hasMessageAttachmentFileLocationDataGridViewCheckBoxColumn, "hasMessageAttachmentFileLocationDataGridViewCheckBoxColumn");
            hasMessageAttachmentFileLocationDataGridViewCheckBoxColumn.Name = "hasMessageAttachmentFileLocationDataGridViewCheckBoxColumn";
            hasMessageAttachmentFileLocationDataGridViewCheckBoxColumn.ReadOnly = true;
            // 
            // extensionsRidDataGridViewTextBoxColumn1
            // 
            extensionsRidDataGridViewTextBoxColumn1.DataPropertyName = "ExtensionsRid";
            resources.ApplyResources(extensionsRidDataGridViewTextBoxColumn1, "extensionsRidDataGridViewTextBoxColumn1");
            extensionsRidDataGridViewTextBoxColumn1.Name = "extensionsRidDataGridViewTextBoxColumn1";
            extensionsRidDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // messageAttachmentPathDataGridViewTextBoxColumn
            // 
            messageAttachmentPathDataGridViewTextBoxColumn.DataPropertyName = "MessageAttachmentPath";
            resources.ApplyResources(messageAttachmentPathDataGridViewTextBoxColumn, "messageAttachmentPathDataGridViewTextBoxColumn");
            messageAttachmentPathDataGridViewTextBoxColumn.Name = "messageAttachmentPathDataGridViewTextBoxColumn";
            messageAttachmentPathDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // _messageAttachmentBindingSource
            // 
            _messageAttachmentBindingSource.DataSource = typeof (IndexLayoutMessageAttachmentsCSV);
            // 
            // tabPageDocumentation
            // 
            tabPageDocumentation.Controls.Add(richTextBoxDocumentation);
            resources.ApplyResources(tabPageDocumentation, "tabPageDocumentation");
            tabPageDocumentation.Name = "tabPageDocumentation";
            tabPageDocumentation.UseVisualStyleBackColor = true;
            // 
            // richTextBoxDocumentation
            // 
            richTextBoxDocumentation.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(richTextBoxDocumentation, "richTextBoxDocumentation");
            richTextBoxDocumentation.Name = "richTextBoxDocumentation";
            richTextBoxDocumentation.ReadOnly = true;
            richTextBoxDocumentation.LinkClicked += RichTextBoxDocumentationLinkClicked;
            // 
            // btnCopyText
            // 
            resources.ApplyResources(btnCopyText, "btnCopyText");
            btnCopyText.Name = "btnCopyText";
            btnCopyText.UseVisualStyleBackColor = true;
            btnCopyText.Click += BtnCopyTextClick;
            // 
            // btnSelectAll
            // 
            resources.ApplyResources(btnSelectAll, "btnSelectAll");
            btnSelectAll.Name = "btnSelectAll";
            btnSelectAll.UseVisualStyleBackColor = true;
            btnSelectAll.Click += BtnSelectAllClick;
            // 
            // grpBoxStatus
            // 
            grpBoxStatus.Controls.Add(txtBoxStatus);
            resources.ApplyResources(grpBoxStatus, "grpBoxStatus");
            grpBoxStatus.Name = "grpBoxStatus";
            grpBoxStatus.TabStop = false;
            // 
            // txtBoxStatus
            // 
            resources.ApplyResources(txtBoxStatus, "txtBoxStatus");
            txtBoxStatus.Name = "txtBoxStatus";
            txtBoxStatus.ReadOnly = true;
            txtBoxStatus.TabStop = false;
            // 
            // btnBeginAllArcProcesses
            // 
            resources.ApplyResources(btnBeginAllArcProcesses, "btnBeginAllArcProcesses");
            btnBeginAllArcProcesses.Name = "btnBeginAllArcProcesses";
            btnBeginAllArcProcesses.UseVisualStyleBackColor = true;
            btnBeginAllArcProcesses.Click += BtnBeginAllArcProcesses;
            // 
            // _statusArchiveClientForm
            // 
            _statusArchiveClientForm.Items.AddRange(new ToolStripItem[]
            {
                toolStripProgressBar,
                toolStripStatusLabel
            });
            resources.ApplyResources(_statusArchiveClientForm, "_statusArchiveClientForm");
            _statusArchiveClientForm.Name = "_statusArchiveClientForm";
            // 
            // toolStripProgressBar
            // 
            toolStripProgressBar.Alignment = ToolStripItemAlignment.Right;
            toolStripProgressBar.Maximum = 200;
            toolStripProgressBar.Name = "toolStripProgressBar";
            resources.ApplyResources(toolStripProgressBar, "toolStripProgressBar");
            toolStripProgressBar.Style = ProgressBarStyle.Continuous;
            // 
            // toolStripStatusLabel
            // 
            toolStripStatusLabel.Name = "toolStripStatusLabel";
            resources.ApplyResources(toolStripStatusLabel, "toolStripStatusLabel");
            toolStripStatusLabel.Spring = true;
            // 
            // _ofDlg
            // 
            _ofDlg.FileName = "openFileDialog1";
            // 
            // _errProvider
            // 
            _errProvider.ContainerControl = this;
            // 
            // indexLayoutMessagesCSVBindingSource
            // 
            indexLayoutMessagesCSVBindingSource.DataSource = typeof (IndexLayoutMessagesCSV);
            // 
            // chkBoxDoNotIncludeFilesWithoutMD5
            // 
            resources.ApplyResources(chkBoxDoNotIncludeFilesWithoutMD5, "chkBoxDoNotIncludeFilesWithoutMD5");
            chkBoxDoNotIncludeFilesWithoutMD5.Name = "chkBoxDoNotIncludeFilesWithoutMD5";
            chkBoxDoNotIncludeFilesWithoutMD5.UseVisualStyleBackColor = true;
            chkBoxDoNotIncludeFilesWithoutMD5.CheckedChanged += ChkBoxDoNotIncludeFilesWithoutMD5CheckedChanged;
            // 
            // SRIPArchiveClientForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(_statusArchiveClientForm);
            Controls.Add(splitContainerMain);
            MaximizeBox = false;
            Name = "SRIPArchiveClientForm";
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            FormClosing += SRIPArchiveClientFormFormClosing;
            FormClosed += SRIPArchiveClientFormFormClosed;
            splitContainerMain.Panel1.ResumeLayout(false);
            splitContainerMain.Panel1.PerformLayout();
            splitContainerMain.Panel2.ResumeLayout(false);
            splitContainerMain.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) (splitContainerMain)).EndInit();
            splitContainerMain.ResumeLayout(false);
            tabControlISOWriter.ResumeLayout(false);
            tabPageParameters.ResumeLayout(false);
            grpBoxAuthenticate.ResumeLayout(false);
            pnlGrpBoxAuthenticate.ResumeLayout(false);
            pnlGrpBoxAuthenticate.PerformLayout();
            grpDateRange.ResumeLayout(false);
            pnlDateRange.ResumeLayout(false);
            pnlDateRange.PerformLayout();
            grpBoxImageDetails.ResumeLayout(false);
            pnlImageDetails.ResumeLayout(false);
            pnlImageDetails.PerformLayout();
            grpBoxCDOptions.ResumeLayout(false);
            grpBoxCDOptions.PerformLayout();
            tabPageConfig.ResumeLayout(false);
            grpBoxSettings.ResumeLayout(false);
            grpBoxSettings.PerformLayout();
            grpBoxDiagnostics.ResumeLayout(false);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) (nudConcurrentFileDownload)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (nudConnections)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (nudNumberOfCPUs)).EndInit();
            tabPageIndexViewer.ResumeLayout(false);
            grpBoxIndexContents.ResumeLayout(false);
            grpBoxIndexContents.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) (_dgISOContentView)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (_recordedCallsBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (_recordedCallsBindingNavigator)).EndInit();
            _recordedCallsBindingNavigator.ResumeLayout(false);
            _recordedCallsBindingNavigator.PerformLayout();
            grpBoxISOFile.ResumeLayout(false);
            grpBoxISOFile.PerformLayout();
            tabPageMessageViewer.ResumeLayout(false);
            splitContainerMessageView.Panel1.ResumeLayout(false);
            splitContainerMessageView.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize) (splitContainerMessageView)).EndInit();
            splitContainerMessageView.ResumeLayout(false);
            grpBoxMessages.ResumeLayout(false);
            grpBoxMessages.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) (_messagessBindingNavigator)).EndInit();
            _messagessBindingNavigator.ResumeLayout(false);
            _messagessBindingNavigator.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) (_messagesBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (_dgvMessages)).EndInit();
            splitContainerRelatedDetails.Panel1.ResumeLayout(false);
            splitContainerRelatedDetails.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize) (splitContainerRelatedDetails)).EndInit();
            splitContainerRelatedDetails.ResumeLayout(false);
            grpBoxConversation.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize) (_dgvRelatedMessages)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (_relatedMessagesBindingSource)).EndInit();
            grpBoxAttachments.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize) (_dgvMessageAttachments)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (_messageAttachmentBindingSource)).EndInit();
            tabPageDocumentation.ResumeLayout(false);
            grpBoxStatus.ResumeLayout(false);
            grpBoxStatus.PerformLayout();
            _statusArchiveClientForm.ResumeLayout(false);
            _statusArchiveClientForm.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) (_errProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (indexLayoutMessagesCSVBindingSource)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
