/*
 * Models a meeting seat drawn on a map: InitData turns an empty or "正常" state into "空", picks the
 * seat icon, reads the KW column as the room number drawn over the icon, and builds the SeatsState
 * XML command. ProcessEvent updates state2 from "状态" events and re-picks the icon through
 * ChangeImage. Double-clicking a seat whose state is "忙" sends the prepared command through
 * PublicMessage.CallClientMain. GetColoneInfo derives the row for a copied device by advancing the
 * number in the address code.
 */
using System;
using DORTATEC;
using System.Xml;
using System.Data;
using System.Drawing;

namespace DORTATEC.Integration
{
    public class MeetingGeneral : DeviceBase
    {
        /// <summary>
        /// Built in InitData and stays null until InitData reaches the assignment below.
        /// </summary>
        private XmlNode m_xmlNodeCommandNode;
        /// <summary>
        /// Room number text from the KW column, drawn centred over the device in Draw; empty until
        /// InitData runs.
        /// </summary>
        private string m_strFangHao = "";

        public MeetingGeneral()
        {

        }

        public MeetingGeneral(DataRow row):
            base(row)
        {
            
        }

        public override bool Initialize()
        {
            base.Initialize();
            return true;
        }

         /// <summary>
        /// 鼠标双击操作
        /// </summary>
        /// <param name="e"></param>
        public override void OnDoubleClick(EventArgs e)
        {
            try
            {
                // Exact match only, while ChangeImage uses Contains, so a state that merely
                // contains "忙" shows the busy icon but does not send the command.
                if (state2 == "忙")
                {
                    PublicMessage.CallClientMain(m_xmlNodeCommandNode);
                }
            }
            catch (Exception ex)
            {
                ErrorsAccess.Write(ex);
            }
        }

        /// <summary>
        /// 根据当前设备信息值，得到一个新值
        /// </summary>
        /// <returns></returns>
        public override DataRow GetColoneInfo()
        {
            DataRow newRow = base.GetColoneInfo();
            try
            {
                string strNewKW = null;
                string strDeviceName = deviceName;
                // IndexOf greater than zero requires a colon that is not the first character. For
                // example, address "A:7" and name "Seat7" give KW "A:8" and name "Seat8". A
                // non-numeric part after the colon throws, and the base row is returned unchanged.
                if (addressCode.IndexOf(":") > 0)
                {
                    string strNumber = addressCode.Split(':')[1];
                    int iNextNumber = Convert.ToInt32(strNumber) + 1;
                    strNewKW = string.Format("{0}:{1}",addressCode.Split(':')[0],iNextNumber.ToString());
                    // Replace changes every occurrence of the number text, so the name "Room1-1"
                    // with number "1" becomes "Room2-2".
                    strDeviceName = strDeviceName.Replace(strNumber, iNextNumber.ToString());
                }
                else
                {
                    // Without a usable colon, a "0" is appended, so address "101" becomes "1010".
                    strNewKW = addressCode + "0";
                }
                newRow["KW"] = strNewKW;
                newRow["DeviceName"] = strDeviceName;
                return newRow;
            }
            catch (Exception ex)
            {
                ErrorsAccess.Write(ex);
                return newRow;
            }
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        protected override bool InitData()
        {
            try
            {
                if (!base.InitData()) return false;

                // Normalising to "空" makes ChangeImage select the _Normal icon for new or plain
                // seats.
                if (state2 == "" || state2 == "正常")
                {
                    state2 = "空";
                }

                // The argument is ignored; ChangeImage always decides from state2.
                ChangeImage(state2);

                m_strFangHao = dataRow["KW"].ToString();

                XmlDocument doc = new XmlDocument();
                // SecurityElement.Escape escapes XML special characters in the id and para values
                // so they cannot break the attribute markup.
                doc.LoadXml("<message from = \"GisMap\" to = \"DORTATECMeettingSystem\" command = \"SeatsState\" id = \"" + System.Security.SecurityElement.Escape(deviceGuid) + "\" para = \"" + System.Security.SecurityElement.Escape(dataRow["tag10"].ToString()) + "\"></message>");
                m_xmlNodeCommandNode= doc.DocumentElement;
                UpdateDisplay();
                return true;
            }
            catch (Exception ex)
            {
                ErrorsAccess.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// 更改图标
        /// </summary>
        public void ChangeImage(string strCommand)
        {
            try
            {
                // The parameter is overwritten, so callers only trigger a refresh and state2 alone
                // picks the icon.
                strCommand = state2;
                if (strCommand.Contains("忙"))
                {
                    // Keeps the text before the first underscore, so "Seat_Normal.gif" becomes
                    // "Seat_Fix.gif". "忙" is tested first, so a state containing both words counts
                    // as busy.
                    imagePath = imagePath.Split('_')[0] + "_Fix.gif";
                    imageURL = imageURL.Split('_')[0] + "_Fix.gif";
                }
                else if (strCommand.Contains("空"))
                {
                    imagePath = imagePath.Split('_')[0] + "_Normal.gif";
                    imageURL = imageURL.Split('_')[0] + "_Normal.gif";
                }
                InitResurce();
                UpdateDisplay();
            }
            catch (Exception e)
            {
                ErrorsAccess.Write(e);
            }
        }

        /// <summary>
        /// 绘制设备及房号
        /// </summary>
        /// <param name="graphicToDraw"></param>
        /// <param name="dDrawRatio"></param>
        public override void Draw(Graphics graphicToDraw, double dDrawRatio)
        {
            try
            {
                if (!visible)
                    return;
                base.Draw(graphicToDraw, dDrawRatio);

                FontFamily asFontFamily = new FontFamily("Arial");
                Font asFont = new Font(asFontFamily, 12);
                SolidBrush asBrush = new SolidBrush(Color.Black);

                int border = 3;
                StringFormat asStringFormat = new StringFormat();
                asStringFormat.LineAlignment = StringAlignment.Center;
                asStringFormat.Alignment = StringAlignment.Center;
                // The rectangle grows by 3 on the left and top but only by 4 in width and height.
                // For X=10 and W=20 this gives X=7 and W=24, so the text centre moves slightly
                // left and up.
                Rectangle rec = new Rectangle(currentRectangle.X - border,
                       currentRectangle.Y - border, currentRectangle.Width + border + 1,
                       currentRectangle.Height + border + 1);
                graphicToDraw.DrawString(m_strFangHao, asFont, asBrush, rec, asStringFormat);
                asStringFormat.Dispose();
                asBrush.Dispose();
                asFont.Dispose();
                asFontFamily.Dispose();
            }
            catch (Exception e)
            {
                ErrorsAccess.Write(e);
            }
        }

        #region 客户端接收的信息
        /// <summary>
        /// 客户端接收的信息
        /// </summary>
        /// <param name="xmlNodeEvent"></param>
        /// <returns></returns>
        public override bool ProcessEvent(XmlNode xmlNodeEvent)
        {
            // The base class must accept the event first; if it does not, the state is left
            // untouched and the method returns false.
            if (!base.ProcessEvent(xmlNodeEvent)) return false;
            try
            {
                ErrorsAccess.WriteStr("ProcessEvent:" + xmlNodeEvent.OuterXml);

                // A missing command or para attribute throws, is logged below, and the method
                // still returns true.
                string strCommand = xmlNodeEvent.Attributes["command"].Value.Trim();
                if (strCommand == "状态")
                {
                    state2 = xmlNodeEvent.Attributes["para"].Value.Trim();
                    // Records when state2 last changed, formatted like "2000-01-31 13:05:09".
                    m_strState2LastTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                }
                
                // Runs for every command, not only "状态"; because ChangeImage reads state2, other
                // commands just redraw the current icon.
                ChangeImage(strCommand);
            }

            catch (Exception e)
            {
                ErrorsAccess.Write(e);
            }

            return true;
        }
        #endregion
    }
}
