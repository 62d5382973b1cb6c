using System.ComponentModel;
using System.Windows.Forms;
using AxMSTSCLib;

namespace RdpTest_Net8
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;
        private Label lblDestination;
        private TextBox txtDestination;
        private Button btnConnect;
        private Panel panelRdpContainer;
        private TextBox txtLog;
        private Label lblStatus;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblDestination = new System.Windows.Forms.Label();
            this.txtDestination = new System.Windows.Forms.TextBox();
            this.btnConnect = new System.Windows.Forms.Button();
            this.panelRdpContainer = new System.Windows.Forms.Panel();
            this.txtLog = new System.Windows.Forms.TextBox();
            this.lblStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblDestination
            // 
            this.lblDestination.AutoSize = true;
            this.lblDestination.Location = new System.Drawing.Point(12, 18);
            this.lblDestination.Name = "lblDestination";
            this.lblDestination.Size = new System.Drawing.Size(111, 20);
            this.lblDestination.TabIndex = 0;
            this.lblDestination.Text = "Server / Address:";
            // 
            // txtDestination
            // 
            this.txtDestination.Location = new System.Drawing.Point(130, 15);
            this.txtDestination.Name = "txtDestination";
            this.txtDestination.Size = new System.Drawing.Size(300, 27);
            this.txtDestination.TabIndex = 1;
            // 
            // btnConnect
            // 
            this.btnConnect.Location = new System.Drawing.Point(440, 13);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(120, 32);
            this.btnConnect.TabIndex = 2;
            this.btnConnect.Text = "Connect";
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // panelRdpContainer
            // 
            this.panelRdpContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelRdpContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelRdpContainer.Location = new System.Drawing.Point(12, 55);
            this.panelRdpContainer.Name = "panelRdpContainer";
            this.panelRdpContainer.Size = new System.Drawing.Size(976, 320);
            this.panelRdpContainer.TabIndex = 3;
            // 
            // txtLog
            // 
            this.txtLog.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLog.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.txtLog.Location = new System.Drawing.Point(12, 385);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtLog.Size = new System.Drawing.Size(976, 190);
            this.txtLog.TabIndex = 4;
            this.txtLog.WordWrap = false;
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(570, 18);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(98, 20);
            this.lblStatus.TabIndex = 5;
            this.lblStatus.Text = "Initializing...";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 587);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.txtLog);
            this.Controls.Add(this.panelRdpContainer);
            this.Controls.Add(this.btnConnect);
            this.Controls.Add(this.txtDestination);
            this.Controls.Add(this.lblDestination);
            this.MinimumSize = new System.Drawing.Size(800, 600);
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "RDP Test Application - .NET 8";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

namespace RdpTest_Net8
{
    /// <summary>
    /// RDP client control derived from AxMsRdpClient9NotSafeForScripting
    /// </summary>
    public partial class MyAxMsRdpClient9NotSafeForScripting : AxMSTSCLib.AxMsRdpClient9NotSafeForScripting
    {
    }

    /// <summary>
    /// RDP client control derived from AxMsRdpClient10NotSafeForScripting
    /// </summary>
    public partial class MyAxMsRdpClient10NotSafeForScripting : AxMSTSCLib.AxMsRdpClient10NotSafeForScripting
    {
    }

    /// <summary>
    /// RDP client control derived from AxMsRdpClient11NotSafeForScripting
    /// Recommended for Windows 10/11
    /// </summary>
    public partial class MyAxMsRdpClient11NotSafeForScripting : AxMSTSCLib.AxMsRdpClient11NotSafeForScripting
    {
    }
}
