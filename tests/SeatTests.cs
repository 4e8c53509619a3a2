/*
 * Builds MeetingGeneral seats from rows of a DeviceTable and checks their state, icon, drawing,
 * event handling, double-click message and copy, then drives MeetingGeneralConfig through its Save
 * button. Row adds a row to the per-test table, and Seat wraps that row after Initialize. Capture
 * swaps the console so a test can read what the code prints or logs. Private controls are reached
 * by reflection. Save clicks the button while a WinForms timer closes the message box it raises,
 * so one settings test can read every validation message in turn.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Xunit;

// The tests swap the console and open message boxes, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DORTATEC.Integration.Tests
{
    public class SeatTests
    {
        /// <summary>
        /// Private instance members, used to reach controls and the message-box text by reflection.
        /// </summary>
        const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// One table per test: rows added through Row share its columns, and a copy's values can be
        /// added back to it.
        /// </summary>
        readonly DataTable table = DeviceTable.Create();

        /// <summary>
        /// The values follow the table's column order; the four numbers are X 100, Y 50, width 40
        /// and height 20, as the settings panel shows them, and strTag10 is what a double-click
        /// sends as para.
        /// </summary>
        DataRow Row(string strState, string strKW = "A:12", string strTag10 = "T10")
        {
            return table.Rows.Add(Guid.NewGuid().ToString(), "座位12", strKW, strState, "images/Seat_Normal.gif",
                "1", "会见室", "100", "50", "40", "20", "LB", strTag10, "Meeting");
        }

        static MeetingGeneral Seat(DataRow row)
        {
            MeetingGeneral seat = new MeetingGeneral(row);
            // A seat that fails Initialize stops the test here instead of in a later assert.
            Assert.True(seat.Initialize());
            return seat;
        }

        /// <summary>What the action writes to standard output, or to standard error (the log).</summary>
        internal static string Capture(Action action, bool bError = false)
        {
            StringWriter writer = new StringWriter();
            TextWriter old = bError ? Console.Error : Console.Out;
            // Failures are logged to Console.Error, so bError selects the log.
            if (bError) Console.SetError(writer); else Console.SetOut(writer);
            try { action(); }
            finally { if (bError) Console.SetError(old); else Console.SetOut(old); }
            return writer.ToString();
        }

        [Fact]
        public void StateChoosesFreeOrBusyIconAndRoomNumberIsCentred()
        {
            // An empty state reads as free, the same as 正常.
            Assert.Equal("空", Seat(Row("")).state2);
            MeetingGeneral free = Seat(Row("正常"));
            Assert.Equal("空", free.state2);
            Assert.Equal("images/Seat_Normal.gif", free.imagePath);
            MeetingGeneral busy = Seat(Row("忙"));
            Assert.Equal("忙", busy.state2);
            // A busy seat switches to the Seat_Fix icon in both imagePath and imageURL.
            Assert.Equal("images/Seat_Fix.gif", busy.imagePath);
            Assert.Equal("images/Seat_Fix.gif", busy.imageURL);

            // No icon file is found here, so the only dark pixels are the room number's.
            using (Bitmap bitmap = new Bitmap(240, 120))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    free.Draw(graphics, 1.0);
                }
                // Collects every pixel below half brightness to find the bounding box of the drawn
                // number.
                var dark = (from x in Enumerable.Range(0, 240) from y in Enumerable.Range(0, 120)
                            where bitmap.GetPixel(x, y).GetBrightness() < 0.5f select new Point(x, y)).ToList();
                Assert.NotEmpty(dark);
                // The box centre must sit near the seat centre: x is 100 + 40/2 = 120 and y is 50
                // + 20/2 = 60, with a few pixels allowed for glyph shape.
                Assert.InRange((dark.Min(p => p.X) + dark.Max(p => p.X)) / 2.0, 116, 122);
                Assert.InRange((dark.Min(p => p.Y) + dark.Max(p => p.Y)) / 2.0, 56, 62);
            }
        }

        [Fact]
        public void StatusEventChangesStateTimeAndIcon()
        {
            MeetingGeneral seat = Seat(Row(""));
            XmlDocument doc = new XmlDocument();
            // Spaces around the command and para are trimmed before matching; the second message
            // has a different command and the third has none.
            doc.LoadXml("<m><message command=\" 状态 \" para=\" 忙 \"/><message command=\"其他\" para=\"空\"/><message para=\"空\"/></m>");
            Assert.True(seat.ProcessEvent(doc.DocumentElement.ChildNodes[0]));
            Assert.Equal("忙", seat.state2);
            Assert.Equal("images/Seat_Fix.gif", seat.imagePath);
            // The state change stamps m_strState2LastTime with the current time as a parseable
            // string.
            Assert.True((DateTime.Now - DateTime.Parse(seat.m_strState2LastTime)).TotalSeconds < 5);

            Assert.True(seat.ProcessEvent(doc.DocumentElement.ChildNodes[1]));
            // An event with a different command is accepted but leaves the state busy.
            Assert.Equal("忙", seat.state2);
            // Without a command the event is logged and still taken.
            Assert.Contains("NullReferenceException", Capture(() => Assert.True(seat.ProcessEvent(doc.DocumentElement.ChildNodes[2])), true));
            Assert.Equal("images/Seat_Fix.gif", seat.imagePath);
        }

        [Fact]
        public void DoubleClickOnBusySeatSendsSeatsState()
        {
            // The para holds a quote and a less-than sign, so parsing the output shows that both
            // were escaped in the XML.
            MeetingGeneral busy = Seat(Row("忙", "A:12", "a\"b<c"));
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Capture(() => busy.OnDoubleClick(EventArgs.Empty)));
            XmlElement message = doc.DocumentElement;
            // The five attributes are read in order: the message goes from GisMap to
            // DORTATECMeettingSystem, with the seat's guid as id.
            Assert.Equal("GisMap|DORTATECMeettingSystem|SeatsState|" + busy.deviceGuid + "|a\"b<c",
                string.Join("|", new[] { "from", "to", "command", "id", "para" }.Select(message.GetAttribute)));

            // A free seat prints nothing on double-click.
            Assert.Equal("", Capture(() => Seat(Row("")).OnDoubleClick(EventArgs.Empty)));
        }

        [Fact]
        public void CopyRaisesTheRoomNumber()
        {
            MeetingGeneral seat = Seat(Row("", "A:12"));
            // The copy raises the number after the last colon by one, so A:12 becomes A:13, and
            // the number in the name follows it.
            DataRow copy = seat.GetColoneInfo();
            Assert.Equal("A:13", copy["KW"]);
            Assert.Equal("座位13", copy["DeviceName"]);
            Assert.NotEqual(seat.deviceGuid, copy["DeviceGuid"]);
            // The seat's own row is left unchanged.
            Assert.Equal("A:12", seat.dataRow["KW"]);

            Assert.Equal("1010", Seat(Row("", "101")).GetColoneInfo()["KW"]);
            Assert.Equal("A:2", Seat(Row("", "A:1:2")).GetColoneInfo()["KW"]);
            // A part that is no number is logged, and the copy keeps the room number.
            MeetingGeneral odd = Seat(Row("", "A:x"));
            Assert.Contains("FormatException", Capture(() => Assert.Equal("A:x", odd.GetColoneInfo()["KW"]), true));
        }

        static Control Field(object panel, string strName)
        {
            // The controls are private fields of the base class DeviceBaseConfig, so they are
            // looked up there and not on the panel type.
            return (Control)typeof(DeviceBaseConfig).GetField(strName, Hidden).GetValue(panel);
        }

        /// <summary>
        /// Clicks the panel's Save button and returns the message it showed, closing that message box.
        /// </summary>
        static string Save(MeetingGeneralConfig panel)
        {
            string strMessage = null;
            // A WinForms timer ticks on the UI thread, so it fires while the click is still inside
            // showing the box; closing the box lets OnClick return.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    // The text is read before the box is closed; if no box appears, the result
                    // stays null.
                    strMessage = (string)box.GetType().GetField("msgbox_text", Hidden).GetValue(box);
                    box.Close();
                }
            };
            timer.Start();
            object button = typeof(MeetingGeneralConfig).GetField("btnSave", Hidden).GetValue(panel);
            // OnClick is protected, so it is invoked by reflection, and the call returns only
            // after the box has closed.
            typeof(Control).GetMethod("OnClick", Hidden).Invoke(button, new object[] { EventArgs.Empty });
            // The timer is disposed after the click, so its tick can't close boxes in later saves.
            timer.Dispose();
            return strMessage;
        }

        [Fact]
        public void SettingsPanelLoadsChecksInOrderAndSavesAnExistingSeat()
        {
            DataRow row = Row("");
            // The map XML supplies the map name, and the seat brings its row, which Initialize
            // copies into the fields.
            MeetingGeneralConfig panel = new MeetingGeneralConfig("<map id=\"1\" name=\"会见室\"/>", new MeetingGeneral(row));
            Form form = new Form();
            form.Controls.Add(panel);
            panel.Initialize();
            // The field values in screen order, taken from the row built by Row.
            Assert.Equal("会见室|100|50|40|20|座位12|A:12|Meeting", string.Join("|", new[] { "txtMap", "txtX", "txtY", "txtW", "txtH",
                "txtDeviceName", "txtAddress", "cmbInterfaceName" }.Select(name => Field(panel, name).Text)));

            // Every field is made wrong, then mended one at a time in screen order.
            var checks = new[] { Tuple.Create("txtMap", "会见室", "所属地图不能为空！"), Tuple.Create("txtY", "50", "设备信息点坐标不合法！"),
                Tuple.Create("txtH", "20", "设备信息点大小不合法！"), Tuple.Create("txtDeviceName", "新座位", "设备信息点名称不能为空！"),
                Tuple.Create("txtAddress", "B:7", "设备信息点地址码不能为空！") };
            // Whitespace counts as empty, and 5x is not a number.
            Field(panel, "txtMap").Text = " ";
            Field(panel, "txtY").Text = "5x";
            Field(panel, "txtH").Text = "";
            Field(panel, "txtDeviceName").Text = " ";
            Field(panel, "txtAddress").Text = "";
            foreach (var check in checks)
            {
                // Save reports only the first failing field, so mending each field in turn brings
                // up the next message, and the form's result stays None.
                Assert.Equal(check.Item3, Save(panel));
                Assert.Equal(DialogResult.None, form.DialogResult);
                Field(panel, check.Item1).Text = check.Item2;
            }
            Field(panel, "cmbInterfaceName").Text = "Other";
            // Once every field is valid, no message is shown and the parent form gets OK.
            Assert.Null(Save(panel));
            Assert.Equal(DialogResult.OK, form.DialogResult);
            // An existing seat is saved into its own row, not into a new one.
            Assert.Same(row, panel.rowDevice);
            Assert.Equal("新座位|B:7|Other", row["DeviceName"] + "|" + row["KW"] + "|" + row["InterfaceName"]);
        }

        [Fact]
        public void SettingsPanelSavesANewSeat()
        {
            // A seat built without a row makes Save create one; map id 7 and the map name come
            // from the XML.
            MeetingGeneralConfig panel = new MeetingGeneralConfig("<map id=\"7\" name=\"二楼\"/>", new MeetingGeneral());
            Form form = new Form();
            form.Controls.Add(panel);
            panel.Initialize();
            Assert.Equal("二楼", Field(panel, "txtMap").Text);
            foreach (var field in new[] { "txtX:10", "txtY:20", "txtW:40", "txtH:30", "txtDeviceName:座位5", "txtAddress:B:5", "cmbInterfaceName:Meeting" })
            {
                // Splits at the first colon only, so txtAddress:B:5 sets B:5.
                Field(panel, field.Substring(0, field.IndexOf(':'))).Text = field.Substring(field.IndexOf(':') + 1);
            }
            Assert.Null(Save(panel));
            Assert.Equal(DialogResult.OK, form.DialogResult);
            DataRow row = panel.rowDevice;
            // The new row gets tag1 LB, MapID 7 from the map XML, and the address that was typed
            // in.
            Assert.Equal("LB|Meeting|7|B:5", row["tag1"] + "|" + row["InterfaceName"] + "|" + row["MapID"] + "|" + row["KW"]);
            // The new row has no state, so a seat made from it reads as free.
            Assert.Equal("空", Seat(table.Rows.Add(row.ItemArray)).state2);
        }
    }
}
