// Stand-in for the map program (GisMap) that loads the plug-in: the settings panel that a device
// type's own panel extends. It creates the controls the derived designer positions.
using System.Data;
using System.Windows.Forms;
using System.Xml;

namespace DORTATEC
{
    public class DeviceBaseConfig : UserControl
    {
        protected Label labelmap = NewLabel("所属地图");
        protected Label labelJiGou = NewLabel("所属机构");
        protected Label labelzerenminjing = NewLabel("责任民警");
        protected Label labelZuoBiao = NewLabel("坐标");
        protected Label labelhengzuobiao = NewLabel("X");
        protected Label labelzongzuobiao = NewLabel("Y");
        protected Label labelzhuang = NewLabel("比例");
        protected Label labelDaxiao = NewLabel("大小");
        protected Label labelgao = NewLabel("高");
        protected Label labelkuan = NewLabel("宽");
        protected Label labelDeviceN = NewLabel("设备名称");
        protected Label labelAddressCode = NewLabel("地址码");
        protected Label labelinterfaceName = NewLabel("接口名称");
        protected Label label10 = NewLabel("*");
        protected Label label11 = NewLabel("*");
        protected TextBox txtMap = new TextBox { Width = 185, ReadOnly = true };
        protected TextBox txtOrg = new TextBox { Width = 185 };
        protected ComboBox cmbDept = new ComboBox { Width = 185 };
        protected TextBox txtX = new TextBox { Width = 45 };
        protected TextBox txtY = new TextBox { Width = 45 };
        protected TextBox txtW = new TextBox { Width = 45 };
        protected TextBox txtH = new TextBox { Width = 45 };
        protected TextBox textBoxVRatio = new TextBox { Width = 45 };
        protected TextBox txtDeviceName = new TextBox { Width = 185 };
        protected TextBox txtAddress = new TextBox { Width = 185 };
        protected ComboBox cmbInterfaceName = new ComboBox { Width = 185 };
        protected Button button3DInfoPoint = new Button { Text = "3D信息点", Width = 75 };

        /// <summary>The device being edited; one with no row is a new device.</summary>
        public DeviceBase deviceBase;
        /// <summary>The row that Save made or edited.</summary>
        public DataRow rowDevice;
        /// <summary>The host's description of the map being edited, as &lt;map id="…" name="…"/&gt;.</summary>
        protected string m_strXml;

        public DeviceBaseConfig()
        {
            Controls.AddRange(new Control[] { labelmap, labelJiGou, labelzerenminjing, labelZuoBiao, labelhengzuobiao,
                labelzongzuobiao, labelzhuang, labelDaxiao, labelgao, labelkuan, labelDeviceN, labelAddressCode,
                labelinterfaceName, label10, label11, txtMap, txtOrg, cmbDept, txtX, txtY, txtW, txtH, textBoxVRatio,
                txtDeviceName, txtAddress, cmbInterfaceName, button3DInfoPoint });
        }

        public DeviceBaseConfig(string xml, DeviceBase db)
            : this()
        {
            m_strXml = xml;
            deviceBase = db;
        }

        private static Label NewLabel(string strText)
        {
            return new Label { Text = strText, AutoSize = true };
        }

        public virtual void Initialize()
        {
            InitData();
        }

        /// <summary>
        /// Fills the fields from the device's row; a new device only gets the map being edited.
        /// </summary>
        protected virtual void InitData()
        {
            DataRow row = deviceBase.dataRow;
            if (row == null)
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(m_strXml);
                txtMap.Text = doc.DocumentElement.GetAttribute("name");
                txtMap.Tag = doc.DocumentElement.GetAttribute("id");
                return;
            }
            txtMap.Text = row["MapName"].ToString();
            txtMap.Tag = row["MapID"].ToString();
            txtX.Text = row["X"].ToString();
            txtY.Text = row["Y"].ToString();
            txtW.Text = row["Width"].ToString();
            txtH.Text = row["Height"].ToString();
            txtDeviceName.Text = row["DeviceName"].ToString();
            txtAddress.Text = row["KW"].ToString();
        }

        public virtual bool CheckData()
        {
            return true;
        }

        /// <summary>
        /// A new row of the device table from the fields: a new guid, the map, a free seat icon.
        /// </summary>
        public virtual DataRow CreateNewDeviceRow()
        {
            DataRow row = DeviceTable.Create().NewRow();
            row["DeviceGuid"] = System.Guid.NewGuid().ToString();
            row["State2"] = "";
            row["ImagePath"] = "images/Seat_Normal.gif";
            WriteFields(row);
            return row;
        }

        public virtual DeviceBase EditDevice()
        {
            WriteFields(deviceBase.dataRow);
            return deviceBase;
        }

        private void WriteFields(DataRow row)
        {
            row["MapName"] = txtMap.Text;
            row["MapID"] = txtMap.Tag;
            row["X"] = txtX.Text;
            row["Y"] = txtY.Text;
            row["Width"] = txtW.Text;
            row["Height"] = txtH.Text;
            row["DeviceName"] = txtDeviceName.Text;
            row["KW"] = txtAddress.Text;
        }
    }
}
