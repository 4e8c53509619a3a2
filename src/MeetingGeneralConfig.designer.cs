namespace DORTATEC.Integration
{
    partial class MeetingGeneralConfig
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnSave = new DORTATEC.DORTATECControls.DORTATECTableControlItem();
            this.SuspendLayout();
            // 
            // labelkuan
            // 
            this.labelkuan.Location = new System.Drawing.Point(159, 163);
            // 
            // labelgao
            // 
            this.labelgao.Location = new System.Drawing.Point(94, 163);
            // 
            // labelhengzuobiao
            // 
            this.labelhengzuobiao.Location = new System.Drawing.Point(94, 132);
            // 
            // labelzhuang
            // 
            this.labelzhuang.Location = new System.Drawing.Point(222, 132);
            // 
            // labelzerenminjing
            // 
            this.labelzerenminjing.Location = new System.Drawing.Point(27, 101);
            // 
            // labelmap
            // 
            this.labelmap.Location = new System.Drawing.Point(27, 41);
            // 
            // txtAddress
            // 
            this.txtAddress.Location = new System.Drawing.Point(94, 221);
            // 
            // labelzongzuobiao
            // 
            this.labelzongzuobiao.Location = new System.Drawing.Point(159, 132);
            // 
            // txtDeviceName
            // 
            this.txtDeviceName.Location = new System.Drawing.Point(94, 190);
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(285, 194);
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(285, 226);
            // 
            // textBoxVRatio
            // 
            this.textBoxVRatio.Location = new System.Drawing.Point(245, 128);
            // 
            // button3DInfoPoint
            // 
            this.button3DInfoPoint.Location = new System.Drawing.Point(225, 6);
            // 
            // txtH
            // 
            this.txtH.Location = new System.Drawing.Point(108, 159);
            // 
            // labelDaxiao
            // 
            this.labelDaxiao.Location = new System.Drawing.Point(51, 163);
            // 
            // labelDeviceN
            // 
            this.labelDeviceN.Location = new System.Drawing.Point(27, 193);
            // 
            // labelJiGou
            // 
            this.labelJiGou.Location = new System.Drawing.Point(27, 71);
            // 
            // labelAddressCode
            // 
            this.labelAddressCode.Location = new System.Drawing.Point(39, 224);
            // 
            // labelZuoBiao
            // 
            this.labelZuoBiao.Location = new System.Drawing.Point(51, 132);
            // 
            // labelinterfaceName
            // 
            this.labelinterfaceName.Location = new System.Drawing.Point(27, 254);
            // 
            // txtW
            // 
            this.txtW.Location = new System.Drawing.Point(175, 159);
            // 
            // txtY
            // 
            this.txtY.Location = new System.Drawing.Point(175, 128);
            // 
            // txtX
            // 
            this.txtX.Location = new System.Drawing.Point(108, 128);
            // 
            // cmbDept
            // 
            this.cmbDept.Location = new System.Drawing.Point(94, 98);
            // 
            // cmbInterfaceName
            // 
            this.cmbInterfaceName.Location = new System.Drawing.Point(94, 251);
            // 
            // txtMap
            // 
            this.txtMap.Location = new System.Drawing.Point(94, 36);
            // 
            // txtOrg
            // 
            this.txtOrg.Location = new System.Drawing.Point(94, 67);
            // 
            // btnSave
            // 
            this.btnSave.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(160)))), ((int)(((byte)(220)))));
            this.btnSave.ColorMouseOver = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(146)))), ((int)(((byte)(255)))));
            this.btnSave.ColorNormal = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(160)))), ((int)(((byte)(220)))));
            this.btnSave.ColorSelect = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(118)))), ((int)(((byte)(193)))));
            this.btnSave.DisplayText = "保存";
            this.btnSave.Font = new System.Drawing.Font("黑体", 9F);
            this.btnSave.Index = -1;
            this.btnSave.Location = new System.Drawing.Point(135, 283);
            this.btnSave.Margin = new System.Windows.Forms.Padding(0);
            this.btnSave.Name = "btnSave";
            this.btnSave.Selected = false;
            this.btnSave.Size = new System.Drawing.Size(61, 24);
            this.btnSave.TabControl = null;
            this.btnSave.TabIndex = 114;
            this.btnSave.TabPanel = null;
            this.btnSave.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnSave.TextColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(237)))), ((int)(((byte)(247)))));
            this.btnSave.TextFont = new System.Drawing.Font("黑体", 10.5F);
            this.btnSave.TextLeft = 14;
            this.btnSave.TextTop = 6;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // MeetingGeneralConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnSave);
            this.Name = "MeetingGeneralConfig";
            this.Size = new System.Drawing.Size(309, 317);
            this.Controls.SetChildIndex(this.txtMap, 0);
            this.Controls.SetChildIndex(this.txtOrg, 0);
            this.Controls.SetChildIndex(this.labelZuoBiao, 0);
            this.Controls.SetChildIndex(this.labelhengzuobiao, 0);
            this.Controls.SetChildIndex(this.labelgao, 0);
            this.Controls.SetChildIndex(this.labelkuan, 0);
            this.Controls.SetChildIndex(this.labelDaxiao, 0);
            this.Controls.SetChildIndex(this.label10, 0);
            this.Controls.SetChildIndex(this.label11, 0);
            this.Controls.SetChildIndex(this.labelzongzuobiao, 0);
            this.Controls.SetChildIndex(this.labelzhuang, 0);
            this.Controls.SetChildIndex(this.labelAddressCode, 0);
            this.Controls.SetChildIndex(this.labelzerenminjing, 0);
            this.Controls.SetChildIndex(this.labelJiGou, 0);
            this.Controls.SetChildIndex(this.button3DInfoPoint, 0);
            this.Controls.SetChildIndex(this.labelDeviceN, 0);
            this.Controls.SetChildIndex(this.labelinterfaceName, 0);
            this.Controls.SetChildIndex(this.labelmap, 0);
            this.Controls.SetChildIndex(this.cmbDept, 0);
            this.Controls.SetChildIndex(this.txtX, 0);
            this.Controls.SetChildIndex(this.txtY, 0);
            this.Controls.SetChildIndex(this.txtH, 0);
            this.Controls.SetChildIndex(this.txtW, 0);
            this.Controls.SetChildIndex(this.textBoxVRatio, 0);
            this.Controls.SetChildIndex(this.txtDeviceName, 0);
            this.Controls.SetChildIndex(this.txtAddress, 0);
            this.Controls.SetChildIndex(this.cmbInterfaceName, 0);
            this.Controls.SetChildIndex(this.btnSave, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        protected DORTATEC.DORTATECControls.DORTATECTableControlItem btnSave;
    }
}
