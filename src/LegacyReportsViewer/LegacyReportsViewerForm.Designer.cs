namespace LegacyReportsViewer
{
    partial class LegacyReportsViewerForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LegacyReportsViewerForm));
            this.reportViewer1 = new Microsoft.Reporting.WinForms.ReportViewer();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.fileDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.pageSetupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.emailThisReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setCurrentReportAsDefaultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.newReportTemplateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editReportTemplateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.updateReportTemplatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.editOrCreateExcelTemplateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.listExcelTokensToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rDLCEditorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rebuildReportsListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripLabel3 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripComboZoom = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.reportComboBox = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // reportViewer1
            // 
            this.reportViewer1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.reportViewer1.LocalReport.EnableExternalImages = true;
            this.reportViewer1.LocalReport.EnableHyperlinks = true;
            this.reportViewer1.Location = new System.Drawing.Point(12, 38);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.ShowZoomControl = false;
            this.reportViewer1.Size = new System.Drawing.Size(600, 400);
            this.reportViewer1.TabIndex = 0;
            this.reportViewer1.ZoomChange += new Microsoft.Reporting.WinForms.ZoomChangedEventHandler(this.reportViewer1_ZoomChange);
            this.reportViewer1.ReportExport += new Microsoft.Reporting.WinForms.ExportEventHandler(this.reportViewer1_ReportExport);
            this.reportViewer1.RenderingComplete += new Microsoft.Reporting.WinForms.RenderingCompleteEventHandler(this.reportViewer1_RenderingComplete);
            this.reportViewer1.Print += new System.ComponentModel.CancelEventHandler(this.reportViewer1_Print);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileDropDownButton,
            this.toolStripSeparator1,
            this.toolStripLabel2,
            this.reportComboBox,
            this.toolStripSeparator2,
            this.toolStripLabel3,
            this.toolStripComboZoom});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(997, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // fileDropDownButton
            // 
            this.fileDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.fileDropDownButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.pageSetupToolStripMenuItem,
            this.printToolStripMenuItem,
            this.toolStripMenuItem1,
            this.emailThisReportToolStripMenuItem,
            this.setCurrentReportAsDefaultToolStripMenuItem,
            this.toolStripMenuItem2,
            this.newReportTemplateToolStripMenuItem,
            this.editReportTemplateToolStripMenuItem,
            this.updateReportTemplatesToolStripMenuItem,
            this.toolStripMenuItem5,
            this.editOrCreateExcelTemplateToolStripMenuItem,
            this.listExcelTokensToolStripMenuItem,
            this.toolStripMenuItem3,
            this.optionsToolStripMenuItem,
            this.toolStripMenuItem4,
            this.exitToolStripMenuItem});
            this.fileDropDownButton.Name = "fileDropDownButton";
            this.fileDropDownButton.Size = new System.Drawing.Size(38, 22);
            this.fileDropDownButton.Text = "&File";
            // 
            // pageSetupToolStripMenuItem
            // 
            this.pageSetupToolStripMenuItem.Enabled = false;
            this.pageSetupToolStripMenuItem.Name = "pageSetupToolStripMenuItem";
            this.pageSetupToolStripMenuItem.Size = new System.Drawing.Size(227, 22);
            this.pageSetupToolStripMenuItem.Text = "Page &Setup";
            this.pageSetupToolStripMenuItem.Click += new System.EventHandler(this.pageSetupToolStripMenuItem_Click);
            // 
            // printToolStripMenuItem
            // 
            this.printToolStripMenuItem.Enabled = false;
            this.printToolStripMenuItem.Name = "printToolStripMenuItem";
            this.printToolStripMenuItem.Size = new System.Drawing.Size(227, 22);
            this.printToolStripMenuItem.Text = "&Print Report";
            this.printToolStripMenuItem.Click += new System.EventHandler(this.printToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(224, 6);
            // 
            // emailThisReportToolStripMenuItem
            // 
            this.emailThisReportToolStripMenuItem.Enabled = false;
            this.emailThisReportToolStripMenuItem.Name = "emailThisReportToolStripMenuItem";
            this.emailThisReportToolStripMenuItem.Size = new System.Drawing.Size(227, 22);
            this.emailThisReportToolStripMenuItem.Text = "E-&Mail Current Report...";
            this.emailThisReportToolStripMenuItem.Click += new System.EventHandler(this.emailThisReportToolStripMenuItem_Click);
            // 
            // setCurrentReportAsDefaultToolStripMenuItem
            // 
            this.setCurrentReportAsDefaultToolStripMenuItem.Name = "setCurrentReportAsDefaultToolStripMenuItem";
            this.setCurrentReportAsDefaultToolStripMenuItem.Size = new System.Drawing.Size(227, 22);
            this.setCurrentReportAsDefaultToolStripMenuItem.Text = "Set Current Report as &Default";
            this.setCurrentReportAsDefaultToolStripMenuItem.Click += new System.EventHandler(this.setCurrentReportAsDefaultToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(224, 6);
            // 
            // newReportTemplateToolStripMenuItem
            // 
            this.newReportTemplateToolStripMenuItem.Name = "newReportTemplateToolStripMenuItem";
            this.newReportTemplateToolStripMenuItem.Size = new System.Drawing.Size(227, 22);
            this.newReportTemplateToolStripMenuItem.Text = "&New Report Template";
            this.newReportTemplateToolStripMenuItem.Click += new System.EventHandler(this.newReportTemplateToolStripMenuItem_Click);
            // 
            // editReportTemplateToolStripMenuItem
            // 
            this.editReportTemplateToolStripMenuItem.Name = "editReportTemplateToolStripMenuItem";
            this.editReportTemplateToolStripMenuItem.Size = new System.Drawing.Size(227, 22);
            this.editReportTemplateToolStripMenuItem.Text = "&Edit Report Template";
            this.editReportTemplateToolStripMenuItem.Click += new System.EventHandler(this.editReportTemplateToolStripMenuItem_Click);
            // 
            // updateReportTemplatesToolStripMenuItem
            // 
            this.updateReportTemplatesToolStripMenuItem.Name = "updateReportTemplatesToolStripMenuItem";
            this.updateReportTemplatesToolStripMenuItem.Size = new System.Drawing.Size(227, 22);
            this.updateReportTemplatesToolStripMenuItem.Text = "&Update Report Templates";
            this.updateReportTemplatesToolStripMenuItem.Click += new System.EventHandler(this.updateReportTemplatesToolStripMenuItem_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(224, 6);
            // 
            // editOrCreateExcelTemplateToolStripMenuItem
            // 
            this.editOrCreateExcelTemplateToolStripMenuItem.Name = "editOrCreateExcelTemplateToolStripMenuItem";
            this.editOrCreateExcelTemplateToolStripMenuItem.Size = new System.Drawing.Size(227, 22);
            this.editOrCreateExcelTemplateToolStripMenuItem.Text = "Edit or Create E&xcel Template";
            this.editOrCreateExcelTemplateToolStripMenuItem.Click += new System.EventHandler(this.editOrCreateExcelTemplateToolStripMenuItem_Click);
            // 
            // listExcelTokensToolStripMenuItem
            // 
            this.listExcelTokensToolStripMenuItem.Name = "listExcelTokensToolStripMenuItem";
            this.listExcelTokensToolStripMenuItem.Size = new System.Drawing.Size(227, 22);
            this.listExcelTokensToolStripMenuItem.Text = "List Excel &Tokens";
            this.listExcelTokensToolStripMenuItem.Click += new System.EventHandler(this.listExcelTokensToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(224, 6);
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.rDLCEditorToolStripMenuItem,
            this.rebuildReportsListToolStripMenuItem});
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.Size = new System.Drawing.Size(227, 22);
            this.optionsToolStripMenuItem.Text = "&Options";
            // 
            // rDLCEditorToolStripMenuItem
            // 
            this.rDLCEditorToolStripMenuItem.Name = "rDLCEditorToolStripMenuItem";
            this.rDLCEditorToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.rDLCEditorToolStripMenuItem.Text = "Select &RDLC Editor...";
            this.rDLCEditorToolStripMenuItem.Click += new System.EventHandler(this.rDLCEditorToolStripMenuItem_Click);
            // 
            // rebuildReportsListToolStripMenuItem
            // 
            this.rebuildReportsListToolStripMenuItem.Name = "rebuildReportsListToolStripMenuItem";
            this.rebuildReportsListToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.rebuildReportsListToolStripMenuItem.Text = "Rebuild Reports &List";
            this.rebuildReportsListToolStripMenuItem.Click += new System.EventHandler(this.rebuildReportsListToolStripMenuItem_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(224, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(227, 22);
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // toolStripLabel3
            // 
            this.toolStripLabel3.Name = "toolStripLabel3";
            this.toolStripLabel3.Size = new System.Drawing.Size(51, 22);
            this.toolStripLabel3.Text = "   Zoom:";
            // 
            // toolStripComboZoom
            // 
            this.toolStripComboZoom.DropDownHeight = 220;
            this.toolStripComboZoom.IntegralHeight = false;
            this.toolStripComboZoom.Name = "toolStripComboZoom";
            this.toolStripComboZoom.Size = new System.Drawing.Size(75, 25);
            this.toolStripComboZoom.Text = "100";
            this.toolStripComboZoom.TextChanged += new System.EventHandler(this.toolStripComboZoom_TextChanged);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size(45, 22);
            this.toolStripLabel2.Text = "Report:";
            // 
            // reportComboBox
            // 
            this.reportComboBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.reportComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.reportComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.reportComboBox.Name = "reportComboBox";
            this.reportComboBox.Size = new System.Drawing.Size(250, 25);
            this.reportComboBox.SelectedIndexChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // LegacyReportsViewerForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(997, 659);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.reportViewer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(640, 480);
            this.Name = "LegacyReportsViewerForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Legacy Reports";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PPLReportsForm_FormClosing);
            this.Load += new System.EventHandler(this.PPLReportsForm_Load);
            this.SizeChanged += new System.EventHandler(this.PPLReportsForm_SizeChanged);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Microsoft.Reporting.WinForms.ReportViewer reportViewer1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripLabel toolStripLabel2;
        private System.Windows.Forms.ToolStripComboBox reportComboBox;
        private System.Windows.Forms.ToolStripDropDownButton fileDropDownButton;
        private System.Windows.Forms.ToolStripMenuItem newReportTemplateToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editReportTemplateToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rDLCEditorToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem updateReportTemplatesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripLabel toolStripLabel3;
        private System.Windows.Forms.ToolStripComboBox toolStripComboZoom;
        private System.Windows.Forms.ToolStripMenuItem emailThisReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rebuildReportsListToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem printToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pageSetupToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem setCurrentReportAsDefaultToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editOrCreateExcelTemplateToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem listExcelTokensToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    }
}
