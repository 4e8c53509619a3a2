/*
 * Editor panel for MeetingGeneral devices that adds an interface-name combo to the base
 * configuration form. InitData fills the combo from the row's InterfaceName column. CheckData
 * validates the map, coordinates, size, name and address in that order and stops at the first
 * failure with a message. btnSave_Click validates, then either creates a new row or edits the
 * existing device, keeps the result in rowDevice, and closes the parent form with OK.
 */
using System;
using System.Windows.Forms;
using System.Data;
using DORTATEC;
using DORTATEC.Integration.Properties;

namespace DORTATEC.Integration
{
    public partial class MeetingGeneralConfig : DeviceBaseConfig
    {
        public MeetingGeneralConfig()
        {
            InitializeComponent();
        }

        public MeetingGeneralConfig(string xml, DeviceBase db)
            : base(xml, db)
        {
            InitializeComponent();
        }

        public override void Initialize()
        {
            try
            {
                base.Initialize();
            }
            catch (Exception e)
            {
                ErrorsAccess.Write(e);
            }
        }

        protected override void InitData()
        {
            try
            {
                base.InitData();

                // Runs after base.InitData, so the base fields are filled before the combo is set.
                cmbInterfaceName.Text = deviceBase.dataRow["InterfaceName"].ToString();
            }
            catch (Exception e)
            {
                ErrorsAccess.Write(e);
            }
        }

        public override bool CheckData()
        {
            try
            {
                if (!base.CheckData())
                {
                    return false;
                }

                // The map's Tag must also hold a non-empty value; a null Tag throws, is logged,
                // and CheckData returns false.
                if (txtMap.Text.Trim() == string.Empty || txtMap.Tag.ToString().Trim() == string.Empty)
                {
                    MessageBox.Show("所属地图不能为空！");
                    return false;
                }

                // Both coordinate boxes must be non-empty and pass CommonTools.IsNum; the width
                // and height boxes below follow the same rule.
                if (txtX.Text == string.Empty || CommonTools.IsNum(txtX.Text) == false || txtY.Text == string.Empty || CommonTools.IsNum(txtY.Text) == false)
                {
                    MessageBox.Show("设备信息点坐标不合法！");
                    return false;
                }

                if (txtW.Text == string.Empty || CommonTools.IsNum(txtW.Text) == false || txtH.Text == string.Empty || CommonTools.IsNum(txtH.Text) == false)
                {
                    MessageBox.Show("设备信息点大小不合法！");
                    return false;
                }

                if (txtDeviceName.Text.Trim() == string.Empty)
                {
                    MessageBox.Show("设备信息点名称不能为空！");
                    return false;
                }

                if (txtAddress.Text.Trim() == string.Empty)
                {
                    MessageBox.Show("设备信息点地址码不能为空！");
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                ErrorsAccess.Write(e);
                return false;
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                if (!CheckData())
                {
                    return;
                }

                // A device with no dataRow is treated as new; otherwise its existing row is edited
                // in place.
                if (deviceBase.dataRow == null)
                {
                    // CreateNewDeviceRow returns null on failure, and the dialog still closes with
                    // OK and a null rowDevice.
                    rowDevice = CreateNewDeviceRow();
                }

                else
                {
                    // If EditDevice returns null, reading .dataRow throws, the error is logged,
                    // and the form stays open.
                    rowDevice = EditDevice().dataRow;
                }

                ParentForm.DialogResult = DialogResult.OK;
                ParentForm.Close();

            }
            catch (Exception ex)
            {
                ErrorsAccess.Write(ex);
            }
        }

        /// <summary>
        /// 创建新行数据
        /// </summary>
        /// <returns></returns>
        public override DataRow CreateNewDeviceRow()
        {
            try
            {
                DataRow row = base.CreateNewDeviceRow();
                // tag1 is set only when a row is created; EditDevice leaves it unchanged.
                row["tag1"] = "LB";
                row["InterfaceName"] = cmbInterfaceName.Text;
                return row;
            }
            catch (Exception e)
            {
                ErrorsAccess.Write(e);
                return null;
            }
        }

        /// <summary>
        /// 编辑设备信息点
        /// </summary>
        /// <returns></returns>
        public override DeviceBase EditDevice()
        {
            try
            {
                // The base result is ignored; InterfaceName is written onto deviceBase.dataRow
                // after the base update.
                base.EditDevice();

                deviceBase.dataRow["InterfaceName"] = cmbInterfaceName.Text;

                return deviceBase;
            }
            catch (Exception e)
            {
                ErrorsAccess.Write(e);
                return null;
            }
        }
    }
}
