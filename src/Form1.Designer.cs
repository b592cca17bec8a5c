namespace PlayersRunner
{
    partial class Form1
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
            this.btnStart = new System.Windows.Forms.Button();
            this.txbTeammates = new System.Windows.Forms.TextBox();
            this.txbOpponents = new System.Windows.Forms.TextBox();
            this.btnStop = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnStart
            // 
            this.btnStart.Location = new System.Drawing.Point(12, 12);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(75, 23);
            this.btnStart.TabIndex = 0;
            this.btnStart.Text = "Start";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // txbTeammates
            // 
            this.txbTeammates.Location = new System.Drawing.Point(13, 42);
            this.txbTeammates.Name = "txbTeammates";
            this.txbTeammates.Size = new System.Drawing.Size(100, 20);
            this.txbTeammates.TabIndex = 1;
            this.txbTeammates.Text = "data\\team.ini";
            // 
            // txbOpponents
            // 
            this.txbOpponents.Location = new System.Drawing.Point(13, 69);
            this.txbOpponents.Name = "txbOpponents";
            this.txbOpponents.Size = new System.Drawing.Size(100, 20);
            this.txbOpponents.TabIndex = 2;
            this.txbOpponents.Text = "data\\oppo.ini";
            // 
            // btnStop
            // 
            this.btnStop.Location = new System.Drawing.Point(94, 11);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(75, 23);
            this.btnStop.TabIndex = 3;
            this.btnStop.Text = "Stop";
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(181, 98);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.txbOpponents);
            this.Controls.Add(this.txbTeammates);
            this.Controls.Add(this.btnStart);
            this.Name = "Form1";
            this.Text = "Form1";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.TextBox txbTeammates;
        private System.Windows.Forms.TextBox txbOpponents;
        private System.Windows.Forms.Button btnStop;
    }
}
