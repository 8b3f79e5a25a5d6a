namespace NoahPatientExists
{
    partial class ServiceOptions
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServiceOptions));
            this.btOk = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.tbConnectionString = new System.Windows.Forms.TextBox();
            this.radioLocal = new System.Windows.Forms.RadioButton();
            this.radioRemote = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.tbServer = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbPort = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioFull = new System.Windows.Forms.RadioButton();
            this.radioCompact = new System.Windows.Forms.RadioButton();
            this.btTestLocal = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.testRemote = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btServiceSet = new System.Windows.Forms.Button();
            this.btNavody = new System.Windows.Forms.Button();
            this.btNoahTest = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btOk
            // 
            this.btOk.Location = new System.Drawing.Point(87, 409);
            this.btOk.Name = "btOk";
            this.btOk.Size = new System.Drawing.Size(75, 23);
            this.btOk.TabIndex = 7;
            this.btOk.Text = "OK";
            this.btOk.UseVisualStyleBackColor = true;
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(89, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Connection string";
            // 
            // tbConnectionString
            // 
            this.tbConnectionString.Location = new System.Drawing.Point(6, 34);
            this.tbConnectionString.Name = "tbConnectionString";
            this.tbConnectionString.Size = new System.Drawing.Size(276, 20);
            this.tbConnectionString.TabIndex = 2;
            // 
            // radioLocal
            // 
            this.radioLocal.AutoSize = true;
            this.radioLocal.Location = new System.Drawing.Point(16, 12);
            this.radioLocal.Name = "radioLocal";
            this.radioLocal.Size = new System.Drawing.Size(232, 17);
            this.radioLocal.TabIndex = 0;
            this.radioLocal.TabStop = true;
            this.radioLocal.Text = "NOAH4 server je umístěn na tomto počítači";
            this.radioLocal.UseVisualStyleBackColor = true;
            this.radioLocal.CheckedChanged += new System.EventHandler(this.radioLocal_CheckedChanged);
            // 
            // radioRemote
            // 
            this.radioRemote.AutoSize = true;
            this.radioRemote.Location = new System.Drawing.Point(16, 190);
            this.radioRemote.Name = "radioRemote";
            this.radioRemote.Size = new System.Drawing.Size(189, 17);
            this.radioRemote.TabIndex = 2;
            this.radioRemote.TabStop = true;
            this.radioRemote.Text = "NOAH4 server je na jiném počítači";
            this.radioRemote.UseVisualStyleBackColor = true;
            this.radioRemote.CheckedChanged += new System.EventHandler(this.radioRemote_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 10);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(48, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Počítač:";
            // 
            // tbServer
            // 
            this.tbServer.Location = new System.Drawing.Point(66, 10);
            this.tbServer.Name = "tbServer";
            this.tbServer.Size = new System.Drawing.Size(179, 20);
            this.tbServer.TabIndex = 4;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 32);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(59, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Port (TCP):";
            // 
            // tbPort
            // 
            this.tbPort.Location = new System.Drawing.Point(66, 31);
            this.tbPort.MaxLength = 5;
            this.tbPort.Name = "tbPort";
            this.tbPort.Size = new System.Drawing.Size(66, 20);
            this.tbPort.TabIndex = 6;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioFull);
            this.groupBox1.Controls.Add(this.radioCompact);
            this.groupBox1.Controls.Add(this.btTestLocal);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.tbConnectionString);
            this.groupBox1.Location = new System.Drawing.Point(31, 35);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(288, 137);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "NOAH SQL server";
            // 
            // radioFull
            // 
            this.radioFull.AutoSize = true;
            this.radioFull.Location = new System.Drawing.Point(7, 79);
            this.radioFull.Name = "radioFull";
            this.radioFull.Size = new System.Drawing.Size(41, 17);
            this.radioFull.TabIndex = 1;
            this.radioFull.TabStop = true;
            this.radioFull.Text = "Full";
            this.radioFull.UseVisualStyleBackColor = true;
            // 
            // radioCompact
            // 
            this.radioCompact.AutoSize = true;
            this.radioCompact.Location = new System.Drawing.Point(7, 57);
            this.radioCompact.Name = "radioCompact";
            this.radioCompact.Size = new System.Drawing.Size(67, 17);
            this.radioCompact.TabIndex = 0;
            this.radioCompact.TabStop = true;
            this.radioCompact.Text = "Compact";
            this.radioCompact.UseVisualStyleBackColor = true;
            // 
            // btTestLocal
            // 
            this.btTestLocal.Location = new System.Drawing.Point(6, 107);
            this.btTestLocal.Name = "btTestLocal";
            this.btTestLocal.Size = new System.Drawing.Size(276, 23);
            this.btTestLocal.TabIndex = 7;
            this.btTestLocal.Text = "Test přístupu k databázi Noah4";
            this.btTestLocal.UseVisualStyleBackColor = true;
            this.btTestLocal.Click += new System.EventHandler(this.btTestLocal_Click);
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(168, 409);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 8;
            this.btCancel.Text = "Storno";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // testRemote
            // 
            this.testRemote.Location = new System.Drawing.Point(6, 60);
            this.testRemote.Name = "testRemote";
            this.testRemote.Size = new System.Drawing.Size(276, 23);
            this.testRemote.TabIndex = 8;
            this.testRemote.Text = "Test přístupu k servisu Fowler";
            this.testRemote.UseVisualStyleBackColor = true;
            this.testRemote.Click += new System.EventHandler(this.testRemote_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.testRemote);
            this.panel1.Controls.Add(this.tbServer);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.tbPort);
            this.panel1.Location = new System.Drawing.Point(31, 213);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(288, 99);
            this.panel1.TabIndex = 3;
            // 
            // btServiceSet
            // 
            this.btServiceSet.Location = new System.Drawing.Point(16, 373);
            this.btServiceSet.Name = "btServiceSet";
            this.btServiceSet.Size = new System.Drawing.Size(303, 23);
            this.btServiceSet.TabIndex = 6;
            this.btServiceSet.Text = "Nastavení servisu Fowler...";
            this.btServiceSet.UseVisualStyleBackColor = true;
            this.btServiceSet.Click += new System.EventHandler(this.btServiceSet_Click);
            // 
            // btNavody
            // 
            this.btNavody.Location = new System.Drawing.Point(16, 323);
            this.btNavody.Name = "btNavody";
            this.btNavody.Size = new System.Drawing.Size(303, 23);
            this.btNavody.TabIndex = 4;
            this.btNavody.Text = "Návody...";
            this.btNavody.UseVisualStyleBackColor = true;
            this.btNavody.Click += new System.EventHandler(this.btNavody_Click);
            // 
            // btNoahTest
            // 
            this.btNoahTest.Location = new System.Drawing.Point(16, 348);
            this.btNoahTest.Name = "btNoahTest";
            this.btNoahTest.Size = new System.Drawing.Size(303, 23);
            this.btNoahTest.TabIndex = 5;
            this.btNoahTest.Text = "Zkontrolovat pacienty v Noah4 databázi...";
            this.btNoahTest.UseVisualStyleBackColor = true;
            this.btNoahTest.Click += new System.EventHandler(this.btNoahTest_Click);
            // 
            // ServiceOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(331, 440);
            this.Controls.Add(this.btNoahTest);
            this.Controls.Add(this.btNavody);
            this.Controls.Add(this.btServiceSet);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.radioRemote);
            this.Controls.Add(this.radioLocal);
            this.Controls.Add(this.btOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "ServiceOptions";
            this.Text = "Nastavení Fowler klient pro Noah4";
            this.Load += new System.EventHandler(this.ServiceOptions_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btOk;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbConnectionString;
        private System.Windows.Forms.RadioButton radioLocal;
        private System.Windows.Forms.RadioButton radioRemote;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbServer;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbPort;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioFull;
        private System.Windows.Forms.RadioButton radioCompact;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Button btTestLocal;
        private System.Windows.Forms.Button testRemote;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btServiceSet;
        private System.Windows.Forms.Button btNavody;
        private System.Windows.Forms.Button btNoahTest;
    }
}
