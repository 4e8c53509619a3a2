// Stand-in for the map program (GisMap) that loads the plug-in: a device drawn on its map, made
// from a row of the device table. Only the members the plug-in and the example host use.
using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace DORTATEC
{
    /// <summary>
    /// The device table: the columns the plug-in reads and writes, and those DeviceBase needs.
    /// Every column holds text.
    /// </summary>
    public static class DeviceTable
    {
        public static DataTable Create()
        {
            DataTable table = new DataTable("Device");
            foreach (string strColumn in "DeviceGuid,DeviceName,KW,State2,ImagePath,MapID,MapName,X,Y,Width,Height,tag1,tag10,InterfaceName".Split(','))
            {
                table.Columns.Add(strColumn);
            }
            return table;
        }
    }

    public class DeviceBase
    {
        public DataRow dataRow;
        public string deviceGuid = "";
        public string deviceName = "";
        public string addressCode = "";
        public string state2 = "";
        public string m_strState2LastTime = "";
        public string imagePath = "";
        public string imageURL = "";
        public bool visible = true;
        public Rectangle currentRectangle;
        /// <summary>The map control the device is shown on, set by the host.</summary>
        public Control mapControl;
        protected Image image;

        public DeviceBase()
        {
        }

        public DeviceBase(DataRow row)
        {
            dataRow = row;
        }

        public virtual bool Initialize()
        {
            return InitData();
        }

        protected virtual bool InitData()
        {
            if (dataRow == null) return false;
            deviceGuid = dataRow["DeviceGuid"].ToString();
            deviceName = dataRow["DeviceName"].ToString();
            addressCode = dataRow["KW"].ToString();
            state2 = dataRow["State2"].ToString();
            imagePath = dataRow["ImagePath"].ToString();
            imageURL = imagePath;
            return true;
        }

        /// <summary>
        /// Loads the icon named by imagePath; a missing file leaves the device without one.
        /// </summary>
        public void InitResurce()
        {
            image = File.Exists(imagePath) ? Image.FromFile(imagePath) : null;
        }

        public void UpdateDisplay()
        {
            if (mapControl != null) mapControl.Invalidate();
        }

        public virtual void Draw(Graphics graphicToDraw, double dDrawRatio)
        {
            currentRectangle = new Rectangle((int)(Number("X") * dDrawRatio), (int)(Number("Y") * dDrawRatio),
                (int)(Number("Width") * dDrawRatio), (int)(Number("Height") * dDrawRatio));
            if (image != null) graphicToDraw.DrawImage(image, currentRectangle);
        }

        public virtual void OnDoubleClick(EventArgs e)
        {
        }

        public virtual bool ProcessEvent(XmlNode xmlNodeEvent)
        {
            return true;
        }

        /// <summary>
        /// A copy of the row with a new guid, placed just right of this device; it is not yet in the table.
        /// </summary>
        public virtual DataRow GetColoneInfo()
        {
            DataRow row = dataRow.Table.NewRow();
            row.ItemArray = dataRow.ItemArray;
            row["DeviceGuid"] = Guid.NewGuid().ToString();
            row["X"] = (Number("X") + Number("Width")).ToString(CultureInfo.InvariantCulture);
            return row;
        }

        private double Number(string strColumn)
        {
            return Convert.ToDouble(dataRow[strColumn], CultureInfo.InvariantCulture);
        }
    }
}
