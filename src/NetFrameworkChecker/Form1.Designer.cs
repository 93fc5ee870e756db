namespace NetFrameworkChecker
{
   partial class Form1
   {
      /// <summary>
      ///  Required designer variable.
      /// </summary>
      private System.Windows.Forms.Button _btnExit;
      private System.Windows.Forms.TextBox _txtBoxLog;
      private System.Windows.Forms.PictureBox _pictureBox;
      private System.Windows.Forms.Label _lblScanResult;
      private System.Windows.Forms.Button _btnCopyTextToClipboard;

      private System.ComponentModel.IContainer components = null;

      /// <summary>
      ///  Clean up any resources being used.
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
      ///  Required method for Designer support - do not modify
      ///  the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this._btnExit = new System.Windows.Forms.Button();
         this._txtBoxLog = new System.Windows.Forms.TextBox();
         this._pictureBox = new System.Windows.Forms.PictureBox();
         this._lblScanResult = new System.Windows.Forms.Label();
         this._btnCopyTextToClipboard = new System.Windows.Forms.Button();
         ((System.ComponentModel.ISupportInitialize)(this._pictureBox)).BeginInit();
         this.SuspendLayout();
         // 
         // _btnExit
         // 
         this._btnExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this._btnExit.Location = new System.Drawing.Point(406, 313);
         this._btnExit.Name = "_btnExit";
         this._btnExit.Size = new System.Drawing.Size(117, 30);
         this._btnExit.TabIndex = 1;
         this._btnExit.Text = "E&xit";
         this._btnExit.UseVisualStyleBackColor = true;
         this._btnExit.Click += new System.EventHandler(this.OnBtnExit_Click);
         // 
         // _txtBoxLog
         // 
         this._txtBoxLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this._txtBoxLog.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this._txtBoxLog.Location = new System.Drawing.Point(13, 13);
         this._txtBoxLog.Multiline = true;
         this._txtBoxLog.Name = "_txtBoxLog";
         this._txtBoxLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
         this._txtBoxLog.Size = new System.Drawing.Size(510, 249);
         this._txtBoxLog.TabIndex = 2;
         // 
         // _pictureBox
         // 
         this._pictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this._pictureBox.Image = Properties.Resources.QuestionMark;
         this._pictureBox.InitialImage = Properties.Resources.QuestionMark;
         this._pictureBox.Location = new System.Drawing.Point(13, 284);
         this._pictureBox.Name = "_pictureBox";
         this._pictureBox.Size = new System.Drawing.Size(26, 30);
         this._pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
         this._pictureBox.TabIndex = 3;
         this._pictureBox.TabStop = false;
         // 
         // _lblScanResult
         // 
         this._lblScanResult.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this._lblScanResult.AutoSize = true;
         this._lblScanResult.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this._lblScanResult.Location = new System.Drawing.Point(46, 291);
         this._lblScanResult.Name = "_lblScanResult";
         this._lblScanResult.Size = new System.Drawing.Size(29, 16);
         this._lblScanResult.TabIndex = 4;
         this._lblScanResult.Text = "xxx";
         // 
         // _btnCopyTextToClipboard
         // 
         this._btnCopyTextToClipboard.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this._btnCopyTextToClipboard.Location = new System.Drawing.Point(406, 276);
         this._btnCopyTextToClipboard.Name = "_btnCopyTextToClipboard";
         this._btnCopyTextToClipboard.Size = new System.Drawing.Size(117, 30);
         this._btnCopyTextToClipboard.TabIndex = 5;
         this._btnCopyTextToClipboard.Text = "&Copy text to clipboard";
         this._btnCopyTextToClipboard.UseVisualStyleBackColor = true;
         this._btnCopyTextToClipboard.Click += new System.EventHandler(this.OnBtnCopyTextToClipboard_Click);
         // 
         // Form1
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size(539, 354);
         this.Controls.Add(this._btnCopyTextToClipboard);
         this.Controls.Add(this._lblScanResult);
         this.Controls.Add(this._pictureBox);
         this.Controls.Add(this._txtBoxLog);
         this.Controls.Add(this._btnExit);
         this.Name = "Form1";
         this.Text = "Do you have 4.6 .NET Framework installed?";
         ((System.ComponentModel.ISupportInitialize)(this._pictureBox)).EndInit();
         this.ResumeLayout(false);
         this.PerformLayout();
      }
      #endregion

   }
}
