using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BarcodePrinter_API.Comm;
using Xunit;

namespace BarcodePrinter_API.Tests
{
    /// <summary>
    /// Drives the real dialogs as a user would. Needs an X display (the suite runs under
    /// xvfb-run). In the stand-in device collection so no other WinForms or WINAPI_STUB_DIR test
    /// runs at the same time, and so the USB dialog lists the stand-in printer.
    /// </summary>
    [Collection(StandInDevicesCollection.Name)]
    public class DialogTests
    {
        private const int TickMs = 100;
        private const int MaxTicks = 50;

        public DialogTests(StandInDevices devices)
        {
        }

        // Job 13: address and port typed and confirmed; later typing then Cancel keeps them. A
        // repeated pair in the given list is shown once; a digit typed after pasted letters in
        // the port box is refused.
        [Fact]
        public void TcpDialog_OkReturnsTypedValues_CancelKeepsThem()
        {
            var dialog = new TCPDialog();
            dialog.AddressList = new[] { "10.0.0.1", "10.0.0.1", "10.0.0.2" }
                .Select(a => new TCPDialog.TCPListItem { Address = a, Port = 9100, Checked = true }).ToArray();

            DialogResult result = ShowAndDrive(dialog, form =>
            {
                Find<MaskedTextBox>(form, "ipAddressControl").Text = "127.0.0.1";
                ComboBox port = Find<ComboBox>(form, "comboBox_Port");
                port.Text = "port";
                port.SelectionStart = port.Text.Length;
                var key = new KeyPressEventArgs('1');
                typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(port, new object[] { key });
                Assert.True(key.Handled, "the digit was let through");
                port.Text = "6101";
                Find<Button>(form, "button_OK").PerformClick();
            });
            Assert.Equal(DialogResult.OK, result);
            Assert.Equal("127.0.0.1", dialog.Address);
            Assert.Equal(6101, dialog.Port);
            Assert.Equal(new[] { "10.0.0.1:9100", "10.0.0.2:9100" }, dialog.AddressList.Select(a => a.Address + ":" + a.Port));

            result = ShowAndDrive(dialog, form =>
            {
                Find<MaskedTextBox>(form, "ipAddressControl").Text = "127.0.0.9";
                Find<ComboBox>(form, "comboBox_Port").Text = "9100";
                Find<Button>(form, "button_Cancel").PerformClick();
            });
            Assert.Equal(DialogResult.Cancel, result);
            Assert.Equal("127.0.0.1", dialog.Address);
            Assert.Equal(6101, dialog.Port);
        }

        // Job 14: the stand-in USB printer is listed and OK returns its path, ID and model.
        [Fact]
        public void UsbDialog_ListsStandInPrinter_OkReturnsIt()
        {
            var dialog = new USBDialog();

            DialogResult result = ShowAndDrive(dialog, form =>
            {
                ListView list = Find<ListView>(form, "listView_DeviceInfo");
                ListViewItem item = Assert.Single(list.Items.Cast<ListViewItem>());
                Assert.Equal(StandInDevices.UsbModel, item.Text);
                Assert.Equal(StandInDevices.UsbHardwareId, item.SubItems[1].Text);
                item.Selected = true;
                Find<Button>(form, "button_OK").PerformClick();
            });

            Assert.Equal(DialogResult.OK, result);
            Assert.Equal(StandInDevices.UsbPath, dialog.DevicePath);
            Assert.Equal(StandInDevices.UsbHardwareId, dialog.HardwareID);
            Assert.Equal(StandInDevices.UsbModel, dialog.ModelName);
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            Control[] found = form.Controls.Find(name, true);
            Assert.True(found.Length == 1, $"control '{name}' not found on {form.Name}");
            return Assert.IsType<T>(found[0]);
        }

        /// <summary>
        /// Shows the dialog on its own STA thread. A WinForms timer on that thread waits for the
        /// dialog's form to be visible and runs <paramref name="user"/> on it once. If the form is
        /// still open after MaxTicks, or <paramref name="user"/> throws, the timer closes it so
        /// ShowDialog returns; the thread join has its own limit as a last resort.
        /// </summary>
        private static DialogResult ShowAndDrive(CommonDialog dialog, Action<Form> user)
        {
            DialogResult result = DialogResult.None;
            Exception failure = null;
            bool timedOut = false;

            var thread = new Thread(() =>
            {
                try
                {
                    using (var timer = new System.Windows.Forms.Timer { Interval = TickMs })
                    {
                        int ticks = 0;
                        bool acted = false;
                        timer.Tick += (s, e) =>
                        {
                            ticks++;
                            Form[] open = Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToArray();
                            Form form = open.FirstOrDefault(f => f.Controls.Find("button_OK", true).Length != 0);
                            if (form != null && !acted)
                            {
                                acted = true;
                                try
                                {
                                    user(form);
                                }
                                catch (Exception ex)
                                {
                                    failure = ex;
                                    form.Close();
                                }
                            }
                            else if (ticks > MaxTicks)
                            {
                                timedOut = true;
                                timer.Stop();
                                foreach (Form f in open)
                                    f.Close();
                            }
                        };
                        timer.Start();
                        result = dialog.ShowDialog();
                        timer.Stop();
                    }
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            Assert.True(thread.Join(TimeSpan.FromMilliseconds(TickMs * MaxTicks * 4)), "the dialog thread is stuck");
            if (failure != null)
                throw new Xunit.Sdk.XunitException("driving the dialog failed: " + failure);
            Assert.False(timedOut, $"the dialog was still open after {MaxTicks} ticks and was closed by the test");
            return result;
        }
    }
}
