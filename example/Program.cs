// Example host: plays the part of the map program (GisMap) that loads the plug-in. It shows the
// seats of a device table in a map window and hands them the user's clicks and the events read
// from standard input.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace DORTATEC.Integration.Example
{
    /// <summary>
    /// The table, the seat list and the map form are shared by every handler; the seat list is only
    /// changed or read on the form's thread, because the input reader passes its work over with
    /// BeginInvoke.
    /// </summary>
    static class Program
    {
        /// <summary>The map being edited, as the settings panel reads it.</summary>
        const string MapXml = "<map id=\"1\" name=\"会见室\"/>";
        static DataTable table = DeviceTable.Create();
        static List<MeetingGeneral> seats = new List<MeetingGeneral>();
        static Form map = new Form { Text = "GisMap", ClientSize = new Size(640, 400), BackColor = Color.White };

        [STAThread]
        static void Main(string[] args)
        {
            // The table must be in the DataSet before ReadXml so the file's rows land in this same
            // table, which the menus later add rows to.
            DataSet ds = new DataSet("Devices");
            ds.Tables.Add(table);
            ds.ReadXml(args[0]);
            // Icons are named relative to the device table's folder.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Path.GetFullPath(args[0])));
            // Each loaded row becomes one seat, in table order, and seats are painted in that
            // order.
            foreach (DataRow row in table.Rows.Cast<DataRow>().ToList()) AddSeat(row);
            // At ratio 1.0, DeviceBase.Draw sets each seat's currentRectangle in form pixels, the
            // same space as the mouse points that SeatAt tests.
            map.Paint += (s, e) => seats.ForEach(seat => seat.Draw(e.Graphics, 1.0));
            map.MouseDoubleClick += (s, e) => { MeetingGeneral seat = SeatAt(e.Location); if (seat != null) seat.OnDoubleClick(e); };
            map.MouseUp += (s, e) => { if (e.Button == MouseButtons.Right) ShowMenu(e.Location); };
            // The reader thread starts only once the handle exists, since BeginInvoke on the form
            // needs one; as a background thread it doesn't keep the process alive after the window
            // closes.
            map.HandleCreated += (s, e) => new Thread(ReadEvents) { IsBackground = true }.Start();
            Application.Run(map);
        }

        static void AddSeat(DataRow row)
        {
            MeetingGeneral seat = new MeetingGeneral(row);
            seat.mapControl = map;
            // mapControl is set before Initialize runs, and the map is repainted once the seat is
            // listed.
            seat.Initialize();
            seats.Add(seat);
            map.Invalidate();
        }

        static MeetingGeneral SeatAt(Point point)
        {
            // Where rectangles overlap, the last seat wins, which is the one painted on top; empty
            // map gives null.
            return seats.LastOrDefault(seat => seat.currentRectangle.Contains(point));
        }

        static void ShowMenu(Point point)
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            MeetingGeneral seat = SeatAt(point);
            if (seat == null)
            {
                MeetingGeneralConfig panel = new MeetingGeneralConfig(MapXml, new MeetingGeneral());
                // CreateNewDeviceRow builds its row in a separate table, so only its values are
                // copied into the shared table with ItemArray.
                menu.Items.Add("新增", null, (s, e) => { if (Edit(panel)) AddSeat(table.Rows.Add(panel.rowDevice.ItemArray)); });
            }
            else
            {
                menu.Items.Add("编辑", null, (s, e) => { if (Edit(new MeetingGeneralConfig(MapXml, seat))) seat.Initialize(); });
                // With the base GetColoneInfo, the copy gets a new guid and sits beside the
                // original: X 100 and Width 40 give X 140.
                menu.Items.Add("复制", null, (s, e) => AddSeat(table.Rows.Add(seat.GetColoneInfo().ItemArray)));
            }
            menu.Show(map, point);
        }

        static bool Edit(MeetingGeneralConfig panel)
        {
            panel.Initialize();
            using (Form form = new Form { Text = "设备信息点", ClientSize = panel.Size, FormBorderStyle = FormBorderStyle.FixedDialog })
            {
                form.Controls.Add(panel);
                // True only when the dialog closes with OK; the dialog form is disposed on return.
                return form.ShowDialog(map) == DialogResult.OK;
            }
        }

        /// <summary>
        /// Each line is an event such as &lt;message id="GUID" command="状态" para="忙"/&gt; for the seat with that guid.
        /// </summary>
        static void ReadEvents()
        {
            string strLine;
            while ((strLine = Console.ReadLine()) != null)
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // A line that isn't well-formed XML throws here and is logged, and reading
                    // goes on; end of input ends the thread.
                    doc.LoadXml(strLine);
                    map.BeginInvoke((Action)(() =>
                    {
                        // Every seat whose guid matches the event's id gets the event, then the
                        // whole map repaints.
                        foreach (MeetingGeneral seat in seats.Where(seat => seat.deviceGuid == doc.DocumentElement.GetAttribute("id")))
                            seat.ProcessEvent(doc.DocumentElement);
                        map.Invalidate();
                    }));
                }
                catch (Exception ex)
                {
                    ErrorsAccess.Write(ex);
                }
            }
        }
    }
}
